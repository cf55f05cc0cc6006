/*
 * Sends one HTML e-mail per call over SMTP using the injected mail settings. SendEmail takes the
 * sender from config, adds each address in the request's EmailTo list, and sets the subject and a
 * UTF-8 HTML body. It then configures a new SmtpClient with the configured host, port, credentials
 * and SSL flag and sends synchronously. Both the message and the client are disposed when the call
 * ends.
 */
using PelnoVex.EmailServer.Configs;
using PelnoVex.EmailServer.Models;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace PelnoVex.EmailServer.Services
{

    public class EmailService
    {
        private readonly MailConfig _mailConfig;

        public EmailService(MailConfig mailConfig)
        {
            _mailConfig = mailConfig;
        }

        /// <summary>
        /// 寄送電子郵件
        /// </summary>
        /// <param name="data">資料</param>
        public void SendEmail(EmailSendRequest data)
        {
            using MailMessage mailMsg = new MailMessage();

            /* 收件與寄件資訊 */
            if (_mailConfig.MailFrom == null)
            {
                // When no sender address is configured, nothing is sent and the caller gets no
                // error.
                return;
            }
            mailMsg.From = new MailAddress(_mailConfig.MailFrom, _mailConfig.MailFromDisplay);

            foreach (var item in data.EmailTo)
            {
                // Each entry must be a valid address; otherwise MailAddress throws FormatException
                // and the whole send stops.
                mailMsg.To.Add(new MailAddress(item));
            }

            /* 郵件訊息 */
            mailMsg.Subject = data.Subject;
            mailMsg.Body = data.Body;
            mailMsg.IsBodyHtml = true;
            mailMsg.BodyEncoding = Encoding.UTF8;

            using SmtpClient client = new SmtpClient();

            /* SMTP Server設定 */
            client.Host = _mailConfig.MailServer;
            client.Port = _mailConfig.MailPort;

            client.DeliveryMethod = SmtpDeliveryMethod.Network;
            client.UseDefaultCredentials = false;
            client.Credentials = new NetworkCredential(_mailConfig.MailCredentialName , _mailConfig.MailCredentialPwd);
            client.EnableSsl = _mailConfig.EnableSsl;

            // Send blocks until the server accepts the message and throws on failure, including
            // when EmailTo was empty and the message has no recipients.
            client.Send(mailMsg);
        }
    }
}
