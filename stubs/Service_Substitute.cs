// Stand-in for the substitute web service (WsGESubstitute), an outside server that cannot be had here.
// It runs the pages' SQL against the project's MariaDB database (connection string "Septic" in Web.config)
// and sends each mail through System.Net.Mail to the pickup folder that Web.config names, inside the
// Config folder the page hands in. The hash argument is taken and not checked.
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Text;
using MySqlConnector;

namespace WsGESubstitute
{
    public class Service_Substitute
    {
        private static MySqlConnection Open()
        {
            MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["Septic"].ConnectionString);
            connection.Open();
            return connection;
        }

        public string ConnectedToDB()
        {
            using (MySqlConnection connection = Open())
            {
                return connection.DataSource + "/" + new MySqlCommand("SELECT DATABASE()", connection).ExecuteScalar();
            }
        }

        public DataSet Get(string sql, string hash)
        {
            DataSet ds = new DataSet();
            using (MySqlConnection connection = Open())
            {
                new MySqlDataAdapter(sql, connection).Fill(ds);
            }
            return ds;
        }

        public int Set(string sql, string hash)
        {
            using (MySqlConnection connection = Open())
            {
                return new MySqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        // The file is bound to the one unnamed ? marker of the INSERT
        public bool SaveFileToDB(string sql, byte[] file, string hash)
        {
            using (MySqlConnection connection = Open())
            {
                MySqlCommand command = new MySqlCommand(sql, connection);
                command.Parameters.Add(new MySqlParameter(null, file));
                return command.ExecuteNonQuery() == 1;
            }
        }

        // Each table's last number is kept in seq_no and raised by one for every number handed out
        public string[] GetMultipleSeq_no(string[] tableNames, string hash)
        {
            string[] seqNos = new string[tableNames.Length];
            using (MySqlConnection connection = Open())
            {
                for (int i = 0; i < tableNames.Length; i++)
                {
                    MySqlCommand command = new MySqlCommand(
                        "INSERT INTO seq_no (table_name, last_seq_no) VALUES (@table, LAST_INSERT_ID(1)) " +
                        "ON DUPLICATE KEY UPDATE last_seq_no = LAST_INSERT_ID(last_seq_no + 1); SELECT LAST_INSERT_ID()", connection);
                    command.Parameters.AddWithValue("@table", tableNames[i]);
                    seqNos[i] = command.ExecuteScalar().ToString();
                }
            }
            return seqNos;
        }

        // A mail that cannot be sent, as to an empty or malformed address, gives false
        public bool SendMail(string from, string to, string subject, byte[] body, string hash, string configFolder)
        {
            try
            {
                using (MailMessage message = new MailMessage(from, to, subject, Encoding.ASCII.GetString(body)))
                {
                    message.IsBodyHtml = true;
                    // Mono's SmtpClient reads neither the delivery method nor the pickup folder itself
                    SmtpSection settings = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                    SmtpClient client = new SmtpClient();
                    client.DeliveryMethod = settings.DeliveryMethod;
                    client.PickupDirectoryLocation = Path.Combine(configFolder, settings.SpecifiedPickupDirectory.PickupDirectoryLocation);
                    Directory.CreateDirectory(client.PickupDirectoryLocation);
                    client.Send(message);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
