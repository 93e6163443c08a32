/*
 * Holds message data. Email is one message with sender, recipient, cc, subject, body, an id and an
 * optional read time. Emails is a SyradexList of them, and InetEmail pairs one subject and body
 * with a list of recipient addresses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using DataAnnotationsValidator;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class Emails : SyradexList<Email>
    {
        public Emails() : base() { }
        public Emails(IEnumerable<Email> emails) : base(emails) { }
    }

    public class Email : SyradexBase
    {
        public Email() { }

        public string returnAddress { get; set; }
        public string returnName { get; set; }
        public string sendToAddress { get; set; }
        public string subject { get; set; }
        public string body { get; set; }
        public string ccAddress { get; set; }
        public int emailId { get; set; }
        public DateTime? readTime { get; set; }
    }

    public class InetEmail : SyradexBase
    {
        public InetEmail() { }

        public string subject { get; set; }
        public string body { get; set; }
        /// <summary>
        /// The list is null until assigned; the constructor does not create it.
        /// </summary>
        public List<string> emails { get; set; }
    }
}
