using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet
{
    #region "SignatureDTO Class"
    /// <summary>
    /// SignatureDTO encapsulates a signature.
    /// </summary>
    [DataContract]
    [Description("Class that encapsulates a signature")]
    public class SignatureDTO
    {
        /// <summary>
        /// PKID is not nullable, so a missing value arrives as 0.
        /// </summary>
        [DataMember]
        [Description("Identification number of the signed order route stop")]
        public int PKID { get; set; }

        /// <summary>
        /// Type is a short, so it holds values from -32768 to 32767.
        /// </summary>
        [DataMember]
        [Description("Type of the signature")]
        public short Type { get; set; }

        [DataMember]
        [Description("The signature")]
        public string Signature { get; set; }
    }
    #endregion
}
