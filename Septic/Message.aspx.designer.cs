public partial class Message
{
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_image;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_progVers;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_error;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_main;
    protected global::System.Web.UI.WebControls.HiddenField HiddenField_SiteName;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_contactAddress;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_contactZip;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_contactTown;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_connectedTo;
}
