using System;
using System.Security.Cryptography;
using System.IO;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Drawing;
using System.Configuration;
using WebReference;

public partial class Pictures : System.Web.UI.Page
{
    // Web Service handles
    private Service_GeoEnvironWse webService = new Service_GeoEnvironWse();
    private WsGESubstitute.Service_Substitute wsSubstitute = new WsGESubstitute.Service_Substitute();

    private string[] cssClass = {"record1", "record2"};

    // Secret, appendet to strings before encryption, making hash more resistant to brute force
    private static string secret = "YOUR_SHARED_SECRET";

    private bool useWsSubstitude = false;


    // Page load method
    protected void Page_Load(object sender, System.EventArgs e)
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

        if (!Page.IsPostBack)
        {
            try
            {
                // Check for session variable
                if (Session["tank_seq_no"] == null)
                {
                    throw new Exception("ERROR: tank_seq_no not specified.");
                }

                // Get pictures in tank
                div_files.InnerHtml = GetFiles();
            }
            catch (Exception ex)
            {
                div_error.InnerText = ex.Message;
                div_error.Attributes.Add("style", "display:block; color:red");
                div_default.Attributes.Add("style", "display:none;");
            }
        }

    }

    #region Helper functions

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

    // Get multiple seq_no from web service
    private string[] GetMultipleSeqNoFromService(string[] tableName, string hash)
    {
        try
        {
            if (useWsSubstitude)
            {
                return wsSubstitute.GetMultipleSeq_no(tableName, hash);
            }
            else
            {
                return webService.GetMultipleSeq_no(tableName, hash);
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

    // Save file in database using web service
    private bool SaveFileToDB(string sql, byte[] filebinaryarray, string hash)
    {
        try
        {
            if (useWsSubstitude)
            {
                return wsSubstitute.SaveFileToDB(sql, filebinaryarray, hash);
            }
            else
            {
                return webService.SaveFileToDB(sql, filebinaryarray, hash);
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

    // Keep letters, numbers, white space and punctuation, but remove apostrophes
    private string CleanString(string input)
    {
        string result = "";

        for (int i = 0; i < input.Length; i++)
        {
            if (Char.IsLetter(input[i]) || Char.IsNumber(input[i]) || Char.IsWhiteSpace(input[i]) || Char.IsPunctuation(input[i]))
            { 
                if(input[i] != '\'') // Apostrophes cause errors when text is inserted in the data base, thus they are removed
                {
                    result += input[i];
                }
            }
        }

        return result;
    }

    private string RemoveApostrophes(string input)
    {
        char quote = '\'';
        string result = "";

        for (int i = 0; i < input.Length; i++)
        {
            if (input[i] != quote)
            {
                result += input[i];
            }
        }

        return result;
    }

    // Code from http://support.microsoft.com/kb/812406/en-us
    private void StreamFileToClient(byte[] file, string filename)
    {
        Stream stream = null;
        // Buffer to read 10K bytes in chunk:
        byte[] buffer = new Byte[10240];

        // Open the file and reat file length
        try
        { 
                // Use binary
                stream = new MemoryStream(file);
                int length;
                long dataToRead = stream.Length;

                // Clear initialize http response
                Response.Clear();

                long startPos = 0;
                // If by a chance browser is actually send header with information 
                // that it can resume the download process, than first 
                // identify the header.
                if (Request.Headers["Range"] != null)
                {
                    // Update status code to Partial Content
                    Response.StatusCode = 206;

                    // Now read the Range header and split it value using '-' and '=' 
                    // and read the first bit of the value.
                    // If for example the original value is "bytes=S234VV-", 
                    // after first split operation it will be sub divides in two 
                    // string values. 
                    // S234VV
                    // Now second split operation will convert it to "S234VV"
                    // And it will try to convert it to long, which will sucess fully do 
                    // because digit 234 will convert to 234 long data type.
                    // Use long for large file support
                    startPos = Int64.Parse(Request.Headers["Range"].Replace("bytes=", "").Split('-')[0]);
                }

                // If start position is not equal to zero, it means we need to seek the offset
                if (startPos != 0)
                {
                    Response.AddHeader("Content-Range", "bytes " + startPos + "-"
                               + (dataToRead - 1).ToString() + "/" + dataToRead);
                }

                // Set the fileinfo length as content length (originally total length):
                Response.AddHeader("Content-Length", (dataToRead - startPos).ToString());
                // Inform client that, it can resume and download process(Important)
                Response.ContentType = "application/octet-stream";

                // Specify fileheader with proper file name to send to client
                Response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(Request.ContentEncoding.GetBytes(filename)));

                // Set file position from where it should start reading.
                stream.Position = startPos;
                // Correct data length as per start position:
                dataToRead = dataToRead - startPos;

                // Download the file in 10240 bytes chunk at a time
                while (dataToRead > 0)
                {
                    // Verify whether client still connect and download 
                    // operation is in progress:
                    if (Response.IsClientConnected)
                    {
                        // If yes, than go and read the file else break the loop
                        length = stream.Read(buffer, 0, 10240);
                        // If response stream is not null
                        Response.OutputStream.Write(buffer, 0, length);
                        // Now flush bytes to client
                        Response.Flush();
                        // Empty bufer   
                        buffer = new Byte[10240];
                        dataToRead = dataToRead - length;
                    }
                    else
                    {
                        // If client connection is broken than it it may happen because of 
                        // network or user or proxy or server is unstable etc. So don't update
                        // download counter.
                        // Or in otherwords, break the loop
                        dataToRead = -1;
                        break;
                    }
                }         
        }
        catch (Exception ex)
        {
            // If any exception occurs, display the message
            Response.Write("Error : " + ex.Message);
        }
        finally
        {
            // Close the stream and End HTTP response  
            if (stream != null)
            {
                stream.Close();
            }
            Response.End();
        }
    }

    // Read file to byte array
    private static byte[] ReadStreamToByteArray(Stream input)
    {
        // Read the stream in 16 kb chunks
        byte[] buffer = new byte[16 * 1024];
        using (MemoryStream ms = new MemoryStream())
        {

            // Stream input into memory stream
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                ms.Write(buffer, 0, read);
            }

            // Return input as bite array
            return ms.ToArray();
        }
    }
    #endregion

    // Get pictures linked to the tank in session
    private string GetFiles()
    {
        // Check for valid session variables
        try
        {
            if (Session["tank_seq_no"] == null)
            {
                throw new Exception("ERROR: tank_seq_no not specified.");
            }
        }
        catch (Exception e)
        {
            return e.Message;
        }

        // Get pictures matching current tank
        DataTable dt_picture_info = Get_opc_tank_pictures(Session["tank_seq_no"].ToString());
        string result = "";

        // Create table for pic info
        for (int i = 0; i < dt_picture_info.Rows.Count; i++)
        {
             object[] obj = dt_picture_info.Rows[i].ItemArray;

             result += CreatePictureRecord(
                 obj[0].ToString(),
                 obj[1].ToString().Substring(0,10),
                 obj[2].ToString(),
                 obj[3].ToString(),
                 cssClass[i % 2]
                 );
        }


        return result;
    }

    // Create HTML code
    private string CreatePictureRecord(string pic_seq_no, string date, string name, string comment, string cssClass)
    {
        return 
            "<div class=\"" + cssClass 
                + "\" style=\"cursor:pointer;\" onmouseover=\"OnMouseOver(this)\" onmouseout=\"OnMouseOut(this, '" 
                + cssClass + "')\" onclick=\"DownloadFile('" 
                    + pic_seq_no + "', '" 
                    + HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(name)) 
                    + "')\">" 
            + "<div class=\"recordCell\" style=\"width:80px;\">"
                + date 
            + "</div>"
            + "<div class=\"recordCell\" style=\"width:200px; overflow:hidden; \">"
                + HttpUtility.HtmlEncode(name) 
            + "</div>"
            + "<div class=\"recordCell\" style=\"width:520px;\">"
                + HttpUtility.HtmlEncode(comment) 
            + "</div>"
            + "<br style=\"clear:both;\" />"
            + "</div>";
    }



    protected void Button_Upload_Click(object sender, EventArgs e)
    {
        // Check file
        if (FileOK())
        {
            try
            {
                // Check for valid session variables
                if (Session["tank_seq_no"] == null)
                {
                    // This should redirect to login page
                    throw new Exception("ERROR: Sessionen er udløbet." + "<br />" + "Siden har ikke været benyttet i en længere tidsperiode og af sikkerhedsmæssige årsager kan den derfor ikke benyttes!" + "<br />" + "Gå til login siden og log på igen.");
                }

                // Write picture info to database
                if (!(Insert_opc_tank_picture_Record()))
                {
                    throw new Exception("ERROR: Det mislykkedes at uploade filen." + "<br />" + "Er ws den seneste version og kan den acceptere filer af denne størrelse?");
                }

                // Clear comment
                TextBox_Comment.Text = "";

                // Create document list
                div_files.InnerHtml = GetFiles();

            }
            catch (Exception ex)
            {
                // Display error message
                div_error.InnerHtml = ex.Message;
                div_error.Attributes.Add("style", "display:block; color:red");
                div_default.Attributes.Add("style", "display:none;");
            }
        }

    }

    // Check file size, format and name length to avoid problem with web service
    private bool FileOK()
    {
        CheckFile checkFile = new CheckFile();
        CheckFileResponse response = checkFile.FileOK(Fileupload_Picture.PostedFile.ContentLength, Fileupload_Picture.FileBytes, Path.GetExtension(Fileupload_Picture.FileName).ToLower(), Path.GetFileName(Fileupload_Picture.PostedFile.FileName).Length);

        if (!response.FileOK)
        {
            // Show error page with reason
            Response.Redirect("Error.aspx?text=" + HttpUtility.UrlEncode(response.ErrorText));
            return false;
        }

        return true;
    }

    // Get opc_tank_picture records that matches input parameters
    private string Sql_Select_opc_tank_picture_Records(string tank_seq_no)
    {
        return
            "SELECT pic.pic_seq_no, pic.pic_date, pic.file_name, pic.comments " +
            "FROM opc_tank_picture pic " +
            "WHERE pic.file_name is not null " +
            "AND pic.picture is not null " +
            "AND pic.tank_seq_no = " + tank_seq_no + " " +
            "ORDER BY pic.pic_seq_no desc"
            ;
    }

    // Get opc_tank_picture records that matches input parameters
    private DataTable Get_opc_tank_pictures(string tank_seq_no)
    {
        try
        {
            string sql = Sql_Select_opc_tank_picture_Records(tank_seq_no);
            DataSet response = GetDataFromService(sql, GetMd5Hash(sql));

            return response.Tables[0];
        }
        catch (Exception ex)
        {
            throw new ArgumentException("Error in Get_opc_tank_pictures: " + ex.Message);
        }
    }

    // Insert record in opc_tank_picture
    private bool Insert_opc_tank_picture_Record()
    {
        try
        {
            // Get seq numbers
            string[] getSeqTables = {"opc_tank_picture"};
            string newPicSeq = GetMultipleSeqNoFromService(getSeqTables, GetMd5Hash("opc_tank_picture"))[0];

            // Set values
            string tank_seq_no = Session["tank_seq_no"].ToString();
            string file_name = "'" + Path.GetFileName(Fileupload_Picture.FileName).Replace("'", "''") + "'";
            string width = "0";
            string height = "0";
            string pic_date = "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm") + "'";
            string comment = "'" + RemoveApostrophes(TextBox_Comment.Text) + "'";
            string created = "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm") + "'";
            string created_by = "'WEB'";

            // Read file to mem
            Fileupload_Picture.PostedFile.InputStream.Position = 0;
            byte[] file = ReadStreamToByteArray(Fileupload_Picture.PostedFile.InputStream);

            // Read file yo measure size
            using (System.Drawing.Image img = System.Drawing.Image.FromStream(new MemoryStream(file)))
            {
                width = img.Width.ToString();
                height = img.Height.ToString();
            }

            // Create sql 
            string sql = "INSERT INTO " +
                         "opc_tank_picture " +
                         "(pic_seq_no, tank_seq_no, file_name, picture, width, height, pic_date, comments, created, created_by) " +
                         "values" +
                         "(" +
                         newPicSeq + ", " +
                         tank_seq_no + ", " +
                         file_name + ", " +
                         "?, " +    // SQL for blob data
                         width + ", " +
                         height + ", " +
                         pic_date + ", " +
                         comment + ", " +
                         created + ", " +
                         created_by +
                         ")";

            // Create hash
            string hash = GetMd5Hash(sql + Encoding.ASCII.GetString(file));

            if (SaveFileToDB(sql, file, hash))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        catch (Exception e)
        {
            throw new ArgumentException("Error in Insert_opc_tank_picture_Record: " + e.Message);
        }
    }



    // Download file
    protected void Button_DownloadFile_Click(object sender, EventArgs e)
    {
        // Get selected picture
        long picSeqNo;
        long.TryParse(HiddenField_pic_seq_no.Value, out picSeqNo);
        string pic_seq_no = picSeqNo.ToString();
        string file_name = HiddenField_file_name.Value;

        // Create sql to get picture
        string sql = "SELECT opc_tank_picture.picture " +
                     "FROM opc_tank_picture " +
                     "WHERE opc_tank_picture.pic_seq_no = " + pic_seq_no;


        // Get file from database
        byte[] file = (byte[])GetDataFromService(sql, GetMd5Hash(sql)).Tables[0].Rows[0].ItemArray[0];

        // "Download" picture
        StreamFileToClient(file, file_name);
    }



}
