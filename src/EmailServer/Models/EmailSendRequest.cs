/*
 * Carries one message to send: a recipient list, a subject and a body. Every part can be changed
 * after construction.
 */
using System;
using System.Collections.Generic;

namespace PelnoVex.EmailServer.Models
{
    public class EmailSendRequest
    {
        public EmailSendRequest(string emailsubject, string emailbody)
        {
            // Recipients start as an empty list, so callers can add addresses to EmailTo without
            // assigning a list first.
            _emailTo = new List<string>();
            _emailSubject = emailsubject;
            _emailBody = emailbody;
        }

        List<String> _emailTo { get; set; }

        public List<String> EmailTo { get => _emailTo; set => _emailTo = value; }

        String _emailSubject { get; set; }

        public String Subject { get => _emailSubject; set => _emailSubject = value; }

        String _emailBody { get; set; }
        public String Body { get => _emailBody; set => _emailBody = value; }
    }
}
