using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet
{
    #region "QueueDTO Class"
    /// <summary>
    /// QueueDTO encapsulates a queue entry.
    /// </summary>
    [DataContract]
    [Description("Class that encapsulates a queue entry")]
    public class QueueDTO
    {
        [DataMember]
        [Description("Primary key of the queue entry")]
        public int QueueID { get; set; }

        /// <summary>
        /// OrderID is a nullable decimal, unlike the int keys on the other DTOs. Compare it as a
        /// decimal.
        /// </summary>
        [DataMember]
        [Description("Identification number of the order route stop")]
        public decimal? OrderID { get; set; }

        [DataMember]
        [Description("Type of action to perform")]
        public int? ActionType { get; set; }

        [DataMember]
        [Description("When the entry was added to the queue")]
        public DateTime? AddedToQueueTime { get; set; }

        /// <summary>
        /// Both queue times are nullable. Null means not set, which is not the same as
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        [Description("When processing of the entry may begin")]
        public DateTime? BeginProcessingTime { get; set; }

        [DataMember]
        [Description("Configuration type of the entry")]
        public string ConfigType { get; set; }

        [DataMember]
        [Description("Data to send")]
        public string Data { get; set; }

        [DataMember]
        [Description("Content type of the data")]
        public string ContentType { get; set; }

        [DataMember]
        [Description("Address the data is sent to")]
        public string URL { get; set; }

        [DataMember]
        [Description("SOAP action of the request")]
        public string SOAPAction { get; set; }

        /// <summary>
        /// Null means not recorded, which differs from 0 attempts.
        /// </summary>
        [DataMember]
        [Description("Number of attempts made")]
        public int? NumAttempts { get; set; }

        [DataMember]
        [Description("Result of the last attempt")]
        public string LastResult { get; set; }

        [DataMember]
        [Description("User name on the remote system")]
        public string RemoteUsername { get; set; }

        [DataMember]
        [Description("Password on the remote system")]
        public string RemotePassword { get; set; }

        [DataMember]
        [Description("Directory on the remote system")]
        public string RemoteDirectory { get; set; }

        [DataMember]
        [Description("File name on the remote system")]
        public string RemoteFilename { get; set; }

        [DataMember]
        [Description("Temporary directory on the remote system")]
        public string RemoteTempDirectory { get; set; }

        /// <summary>
        /// Three states: null means no outcome is recorded yet, false means a failure.
        /// </summary>
        [DataMember]
        [Description("Whether the entry was processed successfully")]
        public bool? Success { get; set; }

        [DataMember]
        [Description("Whether the entry is processed in debug mode")]
        public bool? Debug { get; set; }
    }
    #endregion
}
