using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Web;
using SELMELIN.Data.Services.Users;

namespace SELMELIN.Data.Messaging
{
    /// <summary>Sends mail through System.Net.Mail as Web.config's mailSettings say (sender, server or pickup folder).</summary>
    /// <remarks>Mono's SmtpClient ignores the configured delivery method, and .NET's refuses a relative pickup folder: Client applies both, the folder under the application's root.</remarks>
    public static class OldMessenger
    {
        /// <summary>Mails the person with that username the link to choose a new password; mailType 1 is that mail, the only kind.</summary>
        public static void ForgetPasswordLinkMails(string username, int mailType, string link)
        {
            var connString = ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString();
            var user = new UsersService(connString, "Npgsql", connString, "Npgsql").Forgotpassword(username);
            using (var mail = new MailMessage())
            using (var smtp = Client())
            {
                mail.To.Add(user.email);
                mail.Subject = "Reset your password";
                mail.Body = "Hello " + user.first_name + ",\n\nto choose a new password, open this link:\n" + link + "\n";
                smtp.Send(mail);
            }
        }

        private static SmtpClient Client()
        {
            var smtp = new SmtpClient();
            var settings = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
            if (settings != null && settings.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
            {
                smtp.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                smtp.PickupDirectoryLocation = Path.Combine(HttpRuntime.AppDomainAppPath, settings.SpecifiedPickupDirectory.PickupDirectoryLocation);
            }
            return smtp;
        }
    }
}
