using System;
using System.Configuration;

public partial class _Default : System.Web.UI.Page
{
    // Store the site and tank numbers in the session that Message.aspx and Pictures.aspx read
    protected void Button_Start_Click(object sender, EventArgs e)
    {
        long siteSeqNo;
        long tankSeqNo;

        if (!long.TryParse(TextBox_SiteSeqNo.Text, out siteSeqNo) || !long.TryParse(TextBox_TankSeqNo.Text, out tankSeqNo))
        {
            div_message.InnerText = "Angiv anlægsnummer og tanknummer som tal.";
            return;
        }

        Session["site_seq_no"] = siteSeqNo;
        Session["tank_seq_no"] = tankSeqNo;
        Session["MapSheetTypeOfProjection"] = ConfigurationManager.AppSettings["MapSheetTypeOfProjection"];
        div_message.InnerText = "Anlæg " + siteSeqNo + " og tank " + tankSeqNo + " er valgt.";
    }
}
