/*
 * Settings for the SMTP connection and sender address, bound from the "MailConfig" configuration
 * section and read by the e-mail sender on each send.
 */
using System;

namespace PelnoVex.EmailServer.Configs
{
    public class MailConfig
    {
        public string MailServer { get; set; } 
        public int MailPort { get; set; } 
        public string MailCredentialName { get; set; } 
        public string MailCredentialPwd { get; set; } 
        public string MailFrom { get; set; } 
        public string MailFromDisplay { get; set; } 
        public Boolean EnableSsl { get; set; }
    }
}
