/*
 * Shows an error page whose main div displays the message passed in the "text" query-string
 * parameter.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class Error : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected HtmlGenericControl div_main;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // InnerText HTML-encodes its value, so markup in the message appears as literal
        // characters; a missing parameter yields null and an empty div.
        div_main.InnerText = Request.QueryString["text"];
    }
}
