using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet
{
    #region "InternetUserDTO Class"
    /// <summary>
    /// InternetUserDTO encapsulates an internet user.
    /// </summary>
    [DataContract]
    [Description("Class that encapsulates an internet user")]
    public class InternetUserDTO
    {
        [DataMember]
        [Description("Identification of the internet user")]
        public string UserID { get; set; }

        /// <summary>
        /// Both permission flags are plain bools, so a missing value arrives as false and the
        /// permission is denied.
        /// </summary>
        [DataMember]
        [Description("Whether the user may view route stops")]
        public bool CanViewRoutes { get; set; }

        [DataMember]
        [Description("Whether the user may modify route stops")]
        public bool CanModifyRouteStops { get; set; }
    }
    #endregion
}
