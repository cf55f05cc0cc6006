/*
 * Sends mail through EmailService to a local netDumbster SMTP server, then inspects what the
 * server received. Each test instance starts its own server, and Dispose stops it. Service points
 * the mail settings at that server's port and lets each test choose the sender. This way the same
 * request can be checked for a normal send, an invalid recipient and a missing sender.
 */
using Microsoft.Extensions.DependencyInjection;
using netDumbster.smtp;
using PelnoVex.EmailServer.Models;
using PelnoVex.EmailServer.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PelnoVex.Tests
{
    public class MailTests : IDisposable
    {
        private readonly SimpleSmtpServer _server = SimpleSmtpServer.Start();

        public void Dispose()
        {
            _server.Stop();
        }

        private EmailService Service(string? mailFrom)
        {
            // The port is read back from the started server rather than fixed, and SSL is off for
            // this local test server.
            var settings = new Dictionary<string, string?>
            {
                ["MailConfig:MailServer"] = "127.0.0.1",
                ["MailConfig:MailPort"] = _server.Configuration.Port.ToString(),
                ["MailConfig:MailFrom"] = mailFrom,
                ["MailConfig:MailFromDisplay"] = "PelnoVex 通知",
                ["MailConfig:MailCredentialName"] = "user",
                ["MailConfig:MailCredentialPwd"] = "password",
                ["MailConfig:EnableSsl"] = "false"
            };
            return TestServices.Build(settings).GetRequiredService<EmailService>();
        }

        private static EmailSendRequest Request()
        {
            // Two recipients let the test check that both land on a single message.
            var request = new EmailSendRequest("驗證碼通知", "<p>您的驗證碼為 <b>123456</b></p>");
            request.EmailTo.Add("first@example.org");
            request.EmailTo.Add("second@example.org");
            return request;
        }

        [Fact]
        public void SendEmail_SendsOneHtmlMessageToEveryRecipient()
        {
            Service("noreply@example.org").SendEmail(Request());

            Assert.Equal(1, _server.ReceivedEmailCount);
            var mail = _server.ReceivedEmail[0];
            // Sorting makes the check independent of the order in which the server reports
            // addresses.
            Assert.Equal(new[] { "first@example.org", "second@example.org" }, mail.ToAddresses.Select(a => a.Address).OrderBy(a => a));
            Assert.Equal("驗證碼通知", mail.Subject);
            Assert.Contains("<p>您的驗證碼為 <b>123456</b></p>", mail.MessageParts[0].BodyData);
            Assert.Contains("noreply@example.org", mail.Headers["From"]);
            Assert.Contains("PelnoVex 通知", mail.Headers["From"]);
        }

        [Fact]
        public void SendEmail_ToInvalidAddress_Throws()
        {
            var request = Request();
            // One bad address among valid ones stops the whole send: a FormatException is thrown
            // and nothing is received.
            request.EmailTo.Add("not an address");

            Assert.Throws<FormatException>(() => Service("noreply@example.org").SendEmail(request));
            Assert.Equal(0, _server.ReceivedEmailCount);
        }

        [Fact]
        public void SendEmail_WithoutMailFrom_SendsNothing()
        {
            // A null sender makes SendEmail return without sending and without throwing.
            Service(null).SendEmail(Request());

            Assert.Equal(0, _server.ReceivedEmailCount);
        }
    }
}
