public partial class Pictures
{
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_error;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_default;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_files;
    protected global::System.Web.UI.WebControls.FileUpload Fileupload_Picture;
    protected global::System.Web.UI.WebControls.TextBox TextBox_Comment;
    protected global::System.Web.UI.WebControls.Button Button_Upload;
    protected global::System.Web.UI.WebControls.HiddenField HiddenField_pic_seq_no;
    protected global::System.Web.UI.WebControls.HiddenField HiddenField_file_name;
    protected global::System.Web.UI.WebControls.Button Button_DownloadFile;
}
