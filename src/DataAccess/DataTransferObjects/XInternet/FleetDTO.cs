using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet
{
    #region "FleetDTO Class"
    /// <summary>
    /// FleetDTO encapsulates a fleet.
    /// </summary>
    [DataContract]
    [Description("Class that encapsulates a fleet")]
    public class FleetDTO
    {
        /// <summary>
        /// FleetID is not nullable, so a missing value arrives as 0 rather than null.
        /// </summary>
        [DataMember]
        [Description("Primary key of the fleet")]
        public int FleetID { get; set; }

        [DataMember]
        [Description("Description of the fleet")]
        public string Description { get; set; }
    }
    #endregion
}
