using System;
using System.Security.Cryptography;
using System.Collections;
using System.IO;
using System.Text;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using WebReference;
using System.Web.UI;
using System.Configuration;
using System.Web.UI.HtmlControls;


public partial class Message : System.Web.UI.Page, ICallbackEventHandler
{
    // Web Service handles
    private Service_GeoEnvironWse webService = new Service_GeoEnvironWse();
    private WsGESubstitute.Service_Substitute wsSubstitute = new WsGESubstitute.Service_Substitute();

    // Wait for input
    protected string _eventArgument = "";

    // Callback string
    protected string _callbackstr;

    // Secret, appendet to strings before encryption, making hash more resistant to brute force
    private static string secret = "YOUR_SHARED_SECRET";

    // Determines whether the substitute web service is used
    private bool useWsSubstitude = false;

    // Callback method
    void ICallbackEventHandler.RaiseCallbackEvent(String eventArgument)
    {
        _eventArgument = eventArgument;
    }

    // Callback switch statement (Return value is received by JavaScript call back function)
    string ICallbackEventHandler.GetCallbackResult()
    {
        // Test for error
        if (_eventArgument.StartsWith("GetCallBackTest:"))
        {
            return GetCallBackTest();
        }
        else if (_eventArgument.StartsWith("GetReport:"))
        {
            return GetReport(_eventArgument.Substring("GetReport:".Length));
        }

        return "Error in callback";
    }

    // Test for and error in callback method. Works when request is send to web server (ws)
    private string GetCallBackTest()
    {
        return "Succes";
    }

    // Save data in DB
    private bool UpdateDB(string arguments)
    {
        string sql = "";
        string[] splittedArguments = arguments.Split('\t');

        try
        {
            // Set values
            string site_seq_no = Session["site_seq_no"].ToString();
            string phone = "'" + splittedArguments[4].Replace("'", "''") + "'";
            string email = "'" + splittedArguments[5].Replace("'", "''") + "'";
            string emailReceipt = "'" + splittedArguments[6].Replace("'", "''") + "'";
            string changed = "'" + DateTime.Now.ToString("yyyy-MM-dd") + "'";
            string changedBy = "'WEB'";

            // Create two sql strings, since one will be used if emailReceipt is part of the callback call "GetReport"
            if (splittedArguments[6].Equals("null"))
            {
                sql = "UPDATE opc_status SET ref_phone = " + phone + ", ref_email = " + email + ", changed = " + changed + ", changed_by = " + changedBy + " WHERE site_seq_no = " + site_seq_no;
            }
            else
            {
                sql = "UPDATE opc_status SET ref_phone = " + phone + ", ref_email = " + email + ", ref_email_receipt = " + emailReceipt + ", changed = " + changed + ", changed_by = " + changedBy + " WHERE site_seq_no = " + site_seq_no;
            }

            // Execute sql
            if (SetDataToService(sql, GetMd5Hash(sql)) >= 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        catch
        {
            return false;
        }
    }

    // Get email info
    private string GetReport(string arguments)
    {
        // Split arguments (Javascript call use tab as seperater)
        string[] splittedArguments = arguments.Split('\t');
        string email = splittedArguments[5];
        string emailReceipt = splittedArguments[6];
        string error = "Der opstod en fejl i forbindelse med afsendelsen af beskeden!<br />Prøv venligst igen senere.";

        // Save information in data base
        if (!(UpdateDB(arguments)))
        {
            return error;
        }

        // Create report for email
        string reportBody = CreateReportMail(arguments);

        // Send email to tank responsible
        if (!SendOfficerMail(reportBody))
        {
            return error;
        }

        // Create answer
        string retVal;

        if (emailReceipt.Equals("1"))
        {
            retVal = "Tak for din tilmelding.<br />Du er nu tilmeldt e-mailservice, hvor du vil modtage en kvitteringsmail efter t&oslash;mning af tanken.";
        }
        else if (emailReceipt.Equals("0"))
        {
            retVal = "Tak for din framelding.<br />Du er nu frameldt e-mailservice, hvor du modtager en kvitteringsmail efter t&oslash;mning af tanken.";
        }
        else
        {
            retVal = "Tak for din besked.<br />Beskeden vil blive behandlet hurtigst muligt.";
        }

        // Send receipt to citizen
        SendCitizenMail(email, retVal);

        // Retrun answer
        return retVal;
    }

    // Get hash from input and secret word
    private static string GetMd5Hash(string input)
    {
        // Create is a member of MD5CryptoServiceProvider
        MD5 md5 = MD5.Create();

        // Convert the input string to a byte array and compute the hash.
        byte[] data = md5.ComputeHash(Encoding.ASCII.GetBytes(input + secret));

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            sBuilder.Append(data[i].ToString("x2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();
    }

    // Set version
    private void SetProgVers()
    {
        // Create read formLines operator
        TextFromToFile.TextFromFile textFromFile = new TextFromToFile.TextFromFile(Page, "");
        ArrayList varList = textFromFile.GetTextFromFileAsArray("Version.txt", false);

        // Set values
        div_progVers.InnerText = varList[0].ToString();
    }

    // Check connection to data base
    // In order to check connection to data base service must be queried for data
    private string ConnectedToDB()
    {
        try
        {
            if (useWsSubstitude)
            {
                return wsSubstitute.ConnectedToDB();
            }
            else
            {
                return webService.ConnectedToDB();
            }
        }
        catch
        {
            if (!Page.IsCallback)
            {
                Response.Redirect("~/ServiceNotAvailable.aspx");
            }

            throw new ArgumentException("Servicen er ikke tilgængelig i øjeblikket.\nPrøv venligst igen senere.");
        }

    }

    // Get dataset from web service
    private DataSet GetDataFromService(string sql, string hash)
    {
        try
        {
            if (useWsSubstitude)
            {
                return wsSubstitute.Get(sql, hash);
            }
            else
            {
                return webService.Get(sql, hash);
            }
        }
        catch
        {
            if (!Page.IsCallback)
            {
                Response.Redirect("~/ServiceNotAvailable.aspx");
            }

            throw new ArgumentException("Servicen er ikke tilgængelig i øjeblikket.\nPrøv venligst igen senere.");
        }

    }

    // Set data to web service
    private int SetDataToService(string sql, string hash)
    {
        try
        {
            if (useWsSubstitude)
            {
                return wsSubstitute.Set(sql, hash);
            }
            else
            {
                return webService.Set(sql, hash);
            }

        }
        catch
        {
            if (!Page.IsCallback)
            {
                Response.Redirect("~/ServiceNotAvailable.aspx");
            }

            throw new ArgumentException("Servicen er ikke tilgængelig i øjeblikket.\nPrøv venligst igen senere.");
        }

    }

    // Set contact info for the site
    private void SetContactInfo()
    {
        // Get address params
        string typeOfProjection = Session["MapSheetTypeOfProjection"].ToString();

        // Get info
        string sql = "SELECT s.site_name, s.site_address, s.postal_codes_id, (SELECT postal_codes_name FROM postal_codes WHERE postal_codes_id = s.postal_codes_id), m.x_coor, m.y_coor " +
                     "FROM site s " +
                     "JOIN x_site_mapsheet m ON s.site_seq_no = m.site_seq_no AND m.coor_no = 0 " +
                     "JOIN mapsheet maps ON maps.mapsheet_id = m.mapsheet_id AND maps.type_of_projection = '" + typeOfProjection + "' " +
                     "WHERE s.site_seq_no = " + Session["site_seq_no"].ToString();

        DataSet ds = GetDataFromService(sql, GetMd5Hash(sql));

        // Set values
        object[] obj = ds.Tables[0].Rows[0].ItemArray;
        HiddenField_SiteName.Value = obj[0].ToString();
        div_contactAddress.InnerText = obj[1].ToString();
        div_contactZip.InnerText = obj[2].ToString();
        div_contactTown.InnerText = obj[3].ToString();
    }

    // Set top image for billing type
    private void SetTopImage()
    {
        // Get website billing type
        string webSiteBillingType = GetWebSetting("14");

        // Set page title and div image based on billing type
        if (webSiteBillingType == "b")
        {
            this.Title = "GeoEnviron WEB - Tømning af bundfældningstanke";
            div_image.Attributes.Add("style", "width:742px; height:96px; font-family:Verdana; font-size:8pt; background-image:url(Septic_bf.jpg);");
        }

    }

    // Get web setting from db
    private string GetWebSetting(string settings_code)
    {
        // Create sql from input parameter
        string sql = "SELECT settings_value FROM web_settings WHERE module_code = 'SEPTIK' AND settings_code = '" + settings_code + "'";
        DataSet ds = GetDataFromService(sql, GetMd5Hash(sql));

        return ds.Tables[0].Rows[0].ItemArray[0].ToString();
    }

    // Replace Danish letters, since they cause problems when sending email
    private string ReplaceDanishLetters(string input)
    {
        input = input.Replace("Æ", "AE");
        input = input.Replace("æ", "ae");
        input = input.Replace("Ø", "OE");
        input = input.Replace("ø", "oe");
        input = input.Replace("Å", "AA");
        input = input.Replace("å", "aa");

        return input;
    }

    // Ændrer specielle tegn til koder
    private string ChangeSpecialCharToCode(string input)
    {
        input = input.Replace("Æ", "&AElig;");
        input = input.Replace("æ", "&aelig;");
        input = input.Replace("Ø", "&Oslash;");
        input = input.Replace("ø", "&oslash;");
        input = input.Replace("Å", "&Aring;");
        input = input.Replace("å", "&aring;");

        return input;
    }

    // Create report
    private string CreateReportMail(string arguments)
    {
        // Get fields from argument
        string[] splittedArguments = arguments.Split('\t');

        // Get report template
        string mailReport = GetWebSetting("06");

        // Nej 0, ja 1, ikke ændret null, boks til at melde fra
        if (splittedArguments[6] == "0")
        {
            splittedArguments[6] = "Nej";
        }
        else if (splittedArguments[6] == "1")
        {
            splittedArguments[6] = "Ja";
        }
        else
        {
            splittedArguments[6] = "Ikke ændret";
        }

        // Default message if message is empty
        if (splittedArguments[7].Length == 0)
        {
            splittedArguments[7] = "(ingen besked)";
        }

        // Insert values
        mailReport = mailReport.Replace("#name;", splittedArguments[0]);
        mailReport = mailReport.Replace("#address;", splittedArguments[1]);
        mailReport = mailReport.Replace("#zipTown;", splittedArguments[2] + " " + splittedArguments[3]);
        mailReport = mailReport.Replace("#phone;", splittedArguments[4]);
        mailReport = mailReport.Replace("#email;", splittedArguments[5]);
        mailReport = mailReport.Replace("#emailReceipt;", splittedArguments[6]);
        mailReport = mailReport.Replace("#message;", splittedArguments[7]);

        return ChangeSpecialCharToCode(mailReport);
    }

    // Send mail using web service
    private bool SendMail(string from, string to, string subject, string body)
    {
        byte[] bodyBytes = Encoding.ASCII.GetBytes(body);
        string bodyString = Encoding.ASCII.GetString(bodyBytes);

        string hash = GetMd5Hash(from + to + subject + bodyString);

        if (useWsSubstitude)
        {
            if (wsSubstitute.SendMail(from, to, subject, bodyBytes, hash, Server.MapPath("Config")))
            {
                return true;
            }
        }
        else
        {
            if (webService.SendMail(from, to, subject, bodyBytes, hash))
            {
                return true;
            }
        }



        return false;
    }

    // Send mail to Officer in charge of tank cleaning
    private bool SendOfficerMail(string body)
    {
        // Get values
        string from = GetWebSetting("01");
        string subject = ReplaceDanishLetters(GetWebSetting("05"));
        string to = GetWebSetting("02").Replace(" ", "");

        // Split comma separated list of receivers
        string[] toArr = to.Split(',');

        bool noError = true;

        // Loop through emails and send mail to each email
        for (int i = 0; i < toArr.Length; i++)
        {
            noError = SendMail(from, toArr[i], subject, body) && noError;
        }

        return noError;
    }

    // Send receipt mail to citizen
    private bool SendCitizenMail(string to, string body)
    {
        // Get values
        string from = GetWebSetting("01");
        string subject = ReplaceDanishLetters(GetWebSetting("05"));

        // Send email
        return SendMail(from, to, subject, body);
    }



    // Page load method
    protected void Page_Load(object sender, EventArgs e)
    {
        // Check param
        if (ConfigurationManager.AppSettings["UseWsSubstitude"] == "true")
        {
            useWsSubstitude = true;
        }
        else
        {
            webService.SetPolicy("Signing");
        }

        // Set callback string
        _callbackstr = ClientScript.GetCallbackEventReference(this, "Command", "CallBackHandler", "context", "OnError", false);

        if (!Page.IsPostBack && !Page.IsCallback)
        {
            // Check for session variable
            if (Session["site_seq_no"] == null)
            {
                div_error.Attributes.Add("style", "display:block; color:red");
                div_main.Attributes.Add("style", "display:none;");
                return;
            }

            // Set top image based on web site billing type
            SetTopImage();

            // Call Set methods
            SetProgVers();
            div_connectedTo.InnerText = ConnectedToDB();
            SetContactInfo();
        }
    }
}
