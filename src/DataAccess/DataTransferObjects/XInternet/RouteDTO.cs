using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet
{
    #region "RouteDTO Class"
    /// <summary>
    /// RouteDTO encapsulates a route.
    /// </summary>
    [DataContract]
    [Description("Class that encapsulates a route")]
    public class RouteDTO
    {
        /// <summary>
        /// RouteID is a string here, while DriverID and FleetID are nullable ints.
        /// </summary>
        [DataMember]
        [Description("Identification number of the route")]
        public string RouteID { get; set; }

        [DataMember]
        [Description("Description of the route")]
        public string Description { get; set; }

        [DataMember]
        [Description("Identification number of the driver")]
        public int? DriverID { get; set; }

        [DataMember]
        [Description("Identification number of the fleet")]
        public int? FleetID { get; set; }

        [DataMember]
        [Description("Name of the fleet")]
        public string FleetName { get; set; }

        /// <summary>
        /// StartTime and EndTime are not nullable, so a missing value arrives as DateTime.MinValue.
        /// </summary>
        [DataMember]
        [Description("Start time of the route")]
        public DateTime StartTime { get; set; }

        [DataMember]
        [Description("End time of the route")]
        public DateTime EndTime { get; set; }

        [DataMember]
        [Description("Number of stops on the route")]
        public int? Stops { get; set; }

        [DataMember]
        [Description("Number of completed stops")]
        public int? Completed { get; set; }

        [DataMember]
        [Description("Status of the route")]
        public int? Status { get; set; }

        [DataMember]
        [Description("Status of the route against the preferred times")]
        public int? StatusPreferred { get; set; }

        /// <summary>
        /// The parcel and exception counts are strings, not numbers. Parse them before doing
        /// arithmetic.
        /// </summary>
        [DataMember]
        [Description("Total parcels on the route")]
        public string TotalParcels { get; set; }

        [DataMember]
        [Description("Parcels over the expected count")]
        public string OverParcels { get; set; }

        [DataMember]
        [Description("Parcels short of the expected count")]
        public string Short { get; set; }

        [DataMember]
        [Description("Exceptions on the route")]
        public string Exceptions { get; set; }

        [DataMember]
        [Description("Stop level exceptions on the route")]
        public string StopLevelExceptions { get; set; }

        [DataMember]
        [Description("Parcels picked up on the route")]
        public string PickedUpParcels { get; set; }

        [DataMember]
        [Description("Parcels delivered on the route")]
        public string DeliveredParcels { get; set; }
    }
    #endregion
}
