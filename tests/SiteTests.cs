using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using Xunit;

// Each job through the running site, as a browser uses it; scripts/start.sh starts the site and MariaDB
public class SiteTests
{
    static readonly string SiteUrl = (Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080") + "/";
    static readonly string MailFolder = Path.Combine(AppContext.BaseDirectory, "../../../../Septic/Config/Mail");
    static readonly byte[] Png = CheckFileTests.Png;

    // One user's session: a cookie jar, and posts that carry the page's hidden fields as the browser does
    class Browser
    {
        readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri(SiteUrl) };

        public string Get(string page) => client.GetStringAsync(page).Result;

        public HttpResponseMessage Post(string page, string[] fields, byte[] file = null, string fileName = null, long? rangeFrom = null)
        {
            var all = Regex.Matches(Get(page), "<input type=\"hidden\" name=\"(__\\w+)\" id=\"__\\w+\" value=\"([^\"]*)\"")
                .Select(m => KeyValuePair.Create(m.Groups[1].Value, m.Groups[2].Value)).ToList();
            for (int i = 0; i < fields.Length; i += 2) all.Add(KeyValuePair.Create(fields[i], fields[i + 1]));
            var request = new HttpRequestMessage(HttpMethod.Post, page);
            if (file == null)
            {
                request.Content = new FormUrlEncodedContent(all);
            }
            else
            {
                var form = new MultipartFormDataContent();
                foreach (var field in all) form.Add(new StringContent(field.Value), field.Key);
                form.Add(new ByteArrayContent(file), "Fileupload_Picture", fileName);
                request.Content = form;
            }
            if (rangeFrom != null) request.Headers.Range = new RangeHeaderValue(rangeFrom, null);
            return client.Send(request);
        }

        public string Callback(string argument) =>
            Post("Message.aspx", new[] { "__CALLBACKID", "__Page", "__CALLBACKPARAM", argument }).Content.ReadAsStringAsync().Result;

        public string LogIn(string site, string tank) =>
            Text(Post("Default.aspx", new[] { "TextBox_SiteSeqNo", site, "TextBox_TankSeqNo", tank, "Button_Start", "Vælg" }));
    }

    static string Text(HttpResponseMessage response) => WebUtility.HtmlDecode(response.Content.ReadAsStringAsync().Result);

    static Browser LoggedIn(string site, string tank)
    {
        var browser = new Browser();
        browser.LogIn(site, tank);
        return browser;
    }

    static string Sql(string sql)
    {
        var process = Process.Start(new ProcessStartInfo("mariadb", new[] { "-N", "-B", "septic", "-e", sql }) { RedirectStandardOutput = true });
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output.Trim();
    }

    static string[] Mails() => Directory.Exists(MailFolder) ? Directory.GetFiles(MailFolder) : new string[0];

    static (string Id, string Name)[] ListedPictures(Browser browser) =>
        Regex.Matches(browser.Get("Pictures.aspx"), @"DownloadFile\('(\d+)', '([^']*)'\)").Select(m => (m.Groups[1].Value, Regex.Unescape(WebUtility.HtmlDecode(m.Groups[2].Value)))).ToArray();

    [Fact]
    public void StartPageStoresSessionAndRefusesEmptyField()
    {
        var browser = new Browser();
        Assert.Contains("Angiv anlægsnummer og tanknummer som tal.", browser.LogIn("", "2"));
        Assert.Contains("display:block; color:red", browser.Get("Message.aspx"));
        Assert.Contains("Anlæg 2 og tank 2 er valgt.", browser.LogIn("2", "2"));
        Assert.DoesNotContain("display:block; color:red", browser.Get("Message.aspx"));
    }

    [Fact]
    public void MessagePageShowsContactInfoVersionAndConnectionAndErrorWithoutSession()
    {
        string page = WebUtility.HtmlDecode(LoggedIn("2", "2").Get("Message.aspx"));
        foreach (string shown in new[] { "value=\"Mette Sørensen\"", ">Åbrinken 3<", ">8240<", ">Risskov<", ">Version 1.0.0<", "/septic<", "url(Septic_bf.jpg)" })
            Assert.Contains(shown, page);
        page = new Browser().Get("Message.aspx");
        Assert.Contains("id=\"div_error\" style=\"display:block; color:red\"", page);
        Assert.Contains("id=\"div_main\" style=\"display:none;\"", page);
    }

    [Fact]
    public void CallbackTestAnswersSucces()
    {
        var browser = LoggedIn("1", "1");
        Assert.Equal("0|Succes", browser.Callback("GetCallBackTest:"));
        Assert.Equal("0|Error in callback", browser.Callback("Unknown:"));
    }

    [Fact]
    public void ReportUpdatesStatusMailsOfficersAndCitizenAndAnswers()
    {
        var browser = LoggedIn("1", "1");
        string phone = DateTime.Now.ToString("HHmmssff");
        string[] before = Mails();
        Assert.Equal("0|Tak for din tilmelding.<br />Du er nu tilmeldt e-mailservice, hvor du vil modtage en kvitteringsmail efter t&oslash;mning af tanken.",
            browser.Callback("GetReport:Jens Hansen\tSkovvej 12\t8000\tAarhus C\t" + phone + "\tborger@example.org\t1\t"));
        Assert.Equal(phone + "\tborger@example.org\t1", Sql("SELECT ref_phone, ref_email, ref_email_receipt FROM opc_status WHERE site_seq_no = 1"));
        string[] mails = Mails().Except(before).Select(File.ReadAllText).ToArray();
        Assert.Equal(3, mails.Length);
        foreach (string officer in new[] { "tankansvarlig1", "tankansvarlig2" })
            Assert.Contains(mails, mail => mail.Contains("To: " + officer + "@kommune.example.org") && mail.Contains(
                "Navn: Jens Hansen<br />Adresse: Skovvej 12<br />Postnr. og by: 8000 Aarhus C<br />Telefon: " + phone + "<br />E-mail: borger@example.org<br />Kvitteringsmail: Ja</p><p>Besked:<br />(ingen besked)</p>"));
        Assert.Contains(mails, mail => mail.Contains("To: borger@example.org") && mail.Contains("Tak for din tilmelding."));

        // "null" leaves the receipt choice as it was
        before = Mails();
        Assert.Equal("0|Tak for din besked.<br />Beskeden vil blive behandlet hurtigst muligt.",
            browser.Callback("GetReport:Jens Hansen\tSkovvej 12\t8000\tAarhus C\t" + phone + "\tborger@example.org\tnull\tTøm tanken"));
        Assert.Equal("1", Sql("SELECT ref_email_receipt FROM opc_status WHERE site_seq_no = 1"));
        Assert.Contains(Mails().Except(before).Select(File.ReadAllText), mail => mail.Contains("Kvitteringsmail: Ikke &aelig;ndret</p><p>Besked:<br />T&oslash;m tanken"));
    }

    [Fact]
    public void PicturesPageShowsErrorWithoutSession()
    {
        Assert.Contains("<div id=\"div_error\" style=\"display:block; color:red\">ERROR: tank_seq_no not specified.</div>", new Browser().Get("Pictures.aspx"));
    }

    [Fact]
    public void UploadStoresPictureAndListsNewestFirstAndRefusesOtherFiles()
    {
        var browser = LoggedIn("2", "2");
        string first = Guid.NewGuid().ToString("N") + " & Co's.png", second = Guid.NewGuid().ToString("N") + ".png";
        browser.Post("Pictures.aspx", new[] { "TextBox_Comment", "Tom & Jerry", "Button_Upload", "Upload" }, Png, first);
        browser.Post("Pictures.aspx", new[] { "TextBox_Comment", "Anden", "Button_Upload", "Upload" }, Png, second);
        var listed = ListedPictures(browser);
        Assert.Equal(second, listed[0].Name);
        Assert.Equal(first, listed[1].Name);
        Assert.Contains(">Tom &amp; Jerry<", browser.Get("Pictures.aspx"));
        Assert.Equal("2\t149\t3\t2\tAnden", Sql("SELECT tank_seq_no, LENGTH(picture), width, height, comments FROM opc_tank_picture WHERE pic_seq_no = " + listed[0].Id));
        Assert.DoesNotContain(ListedPictures(LoggedIn("1", "1")), picture => picture.Name == second);

        var refused = browser.Post("Pictures.aspx", new[] { "TextBox_Comment", "", "Button_Upload", "Upload" }, new byte[] { 104, 101, 106 }, "note.txt");
        Assert.Equal(HttpStatusCode.Found, refused.StatusCode);
        Assert.Contains(">Den fil du forsøger at uploades extension er ikke tilladt! Tilladte fil extensions: .jpg .jpeg .gif .png<",
            WebUtility.HtmlDecode(browser.Get(refused.Headers.Location.OriginalString)));
    }

    [Fact]
    public void DownloadReturnsStoredBytesAndHonoursRange()
    {
        var browser = LoggedIn("2", "2");
        string name = Guid.NewGuid().ToString("N") + ".png";
        browser.Post("Pictures.aspx", new[] { "TextBox_Comment", "", "Button_Upload", "Upload" }, Png, name);
        var picture = ListedPictures(browser)[0];
        Assert.Equal(name, picture.Name);
        string[] download = { "HiddenField_pic_seq_no", picture.Id, "HiddenField_file_name", name, "Button_DownloadFile", "Hent" };
        var response = browser.Post("Pictures.aspx", download);
        Assert.Equal("attachment; filename=" + name, response.Content.Headers.ContentDisposition.ToString());
        Assert.Equal(Png, response.Content.ReadAsByteArrayAsync().Result);
        response = browser.Post("Pictures.aspx", download, rangeFrom: 100);
        Assert.Equal(HttpStatusCode.PartialContent, response.StatusCode);
        Assert.Equal(Png.Skip(100), response.Content.ReadAsByteArrayAsync().Result);
    }

    [Fact]
    public void ErrorPageShowsItsTextEncoded()
    {
        Assert.Contains(">Tom &amp; &quot;Jerry&quot;<", new Browser().Get("Error.aspx?text=Tom+%26+%22Jerry%22"));
    }
}
