public partial class _Default
{
    protected global::System.Web.UI.WebControls.TextBox TextBox_SiteSeqNo;
    protected global::System.Web.UI.WebControls.TextBox TextBox_TankSeqNo;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_message;
}
