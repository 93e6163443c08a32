using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet
{
    #region "ErrorDTO Class"
    /// <summary>
    /// ErrorDTO encapsulates the result of a database check.
    /// </summary>
    [DataContract]
    [Description("Class that encapsulates the result of a database check")]
    public class ErrorDTO
    {
        /// <summary>
        /// No DataMember here sets a Name, so renaming a property changes its serialized member
        /// name.
        /// </summary>
        [DataMember]
        [Description("Result of the check: 1 when it passed, 0 when it failed")]
        public int Result { get; set; }

        [DataMember]
        [Description("Error message returned by the check")]
        public string ErrMsg { get; set; }

        [DataMember]
        [Description("Additional response returned by the check")]
        public string Response1 { get; set; }
    }
    #endregion
}
