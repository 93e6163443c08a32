/*
 * Describes a message for one or more drivers and the per-driver results that come back.
 * DriverEmail carries phone number, subject, body and reply-to fields with length limits and
 * column names, plus a list of driver ids tagged against the drivers table. DriverEmailResponse
 * pairs one driver id with a message string, and DriverEmailResponses holds them in a plain List
 * rather than a SyradexList.
 */
using LordeVan.MiddleTier.Utilities;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class DriverEmails : SyradexList<DriverEmail> {
        public DriverEmails() {
        }

        public DriverEmails(System.Collections.Generic.IEnumerable<DriverEmail> driverEmails) : base(driverEmails) {}
    }

    public class DriverEmail : SyradexBase {
        public DriverEmail() {}

        [Metadata(columnName = "PhoneNumber")]
        [StringLength(50)]
        [Required]
        public string phoneNumber { get; set; }

        [Metadata(columnName = "Subject")]
        [StringLength(200)]
        [Required]
        public string subject { get; set; }

        /// <summary>
        /// Body has no Required attribute, so a null or empty body passes validation; when present
        /// it may run to 8000 characters.
        /// </summary>
        [Metadata(columnName = "Body")]
        [StringLength(8000)]
        public string body { get; set; }

        [Metadata(columnName = "ReplyTo")]
        [StringLength(200)]
        public string replyTo { get; set; }
        
        /// <summary>
        /// The list has no initializer, so it is null until assigned; callers have to treat a null
        /// list and an empty list as separate cases.
        /// </summary>
        [Metadata(columnName = "DriverID", fkTableName = "tblDrivers", fkColumnName = "DriverID")]
        public List<int> driverIds { get; set; }
    }

    public class DriverEmailResponses : List<DriverEmailResponse> {
        public DriverEmailResponses() {
        }

        public DriverEmailResponses(System.Collections.Generic.IEnumerable<DriverEmailResponse> emails) : base(emails) {
        }
    }

    [Description("Class that encapsulates an email")]
    public class DriverEmailResponse {
        public DriverEmailResponse() {
        }

        [Description("Ids of drivers who receive emails")]
        public int driverId { get; set; }

        [Description("Error message")]
        public string message { get; set; }
    }
}
