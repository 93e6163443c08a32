using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    /// <summary>
    /// Everything needed to email one invoice to a customer. Nothing is initialized here, so
    /// emailAddresses stays null until a caller sets it. Each list entry holds one address.
    /// </summary>
    public class EmailInvoice: SyradexBase
    {
        #region Constructors
        public EmailInvoice():base()
        { }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Is the comma separated email addresses
        /// </summary>
        public List<string> emailAddresses { get; set; }
        /// <summary>
        /// The invoice number for this invoice.
        /// </summary>
        public int invoiceNumber { get; set; }
        /// <summary>
        /// The customer id that this invoice is for.
        /// </summary>
        public int customerId { get; set; }
        /// <summary>
        /// The subject header for this email
        /// </summary>
        public string subject { get; set; }
        /// <summary>
        /// The body content of the email.
        /// </summary>
        public string body { get; set; }
        #endregion Properties
    }
}
