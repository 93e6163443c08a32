/*
 * Carries one route stop across a data-contract boundary: customer, route and stop keys, address
 * fields, delivery outcome (proof-of-delivery strings, signature bytes, completion and arrival
 * times), driver position, and the stop's parcel and exception lists. Every property is a
 * [DataMember], so DataContractSerializer writes and reads each one under its property name, and
 * renaming one changes the wire contract. The class holds no logic; other code fills and reads it,
 * and its two child lists hold RouteStopParcelDTO and RouteStopExceptionDTO items.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data.Linq;
using System.Runtime.Serialization;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet
{
    #region "RouteStopDTO Class"
    /// <summary>
    /// RouteStopDTO encapsulates a route stop.
    /// </summary>
    [DataContract]
    [Description("Class that encapsulates a route stop")]
    public class RouteStopDTO
    {
        /// <summary>
        /// CustID, PKID and StopID are plain ints, so an unset value serializes as 0 rather than
        /// being absent; RouteID, by contrast, is a string.
        /// </summary>
        [DataMember]
        [Description("Identification number for the customer")]
        public int CustID { get; set; }

        [DataMember]
        [Description("Primary key for the route stop")]
        public int PKID { get; set; }

        [DataMember]
        [Description("Identification number for the route")]
        public string RouteID { get; set; }

        [DataMember]
        [Description("Identification number for the stop")]
        public int StopID { get; set; }

        /// <summary>
        /// Nullable, so a stop with no sequence serializes as null instead of 0.
        /// </summary>
        [DataMember]
        [Description("Sequence for the route stop")]
        public int? Sequence { get; set; }

        [DataMember]
        [Description("Stop address of the route stop")]
        public string StopAddress { get; set; }

        [DataMember]
        [Description("Identification number for the customer")]
        public string Type { get; set; }

        [DataMember]
        [Description("Name of the route stop")]
        public string Name { get; set; }

        [DataMember]
        [Description("Street address of the route stop")]
        public string Address { get; set; }

        [DataMember]
        [Description("City of the route stop")]
        public string City { get; set; }

        [DataMember]
        [Description("State of the route stop")]
        public string State { get; set; }

        [DataMember]
        [Description("Zip code of the route stop")]
        public string Zip { get; set; }

        [DataMember]
        [Description("Proof of delivery name")]
        public string PODName { get; set; }

        [DataMember]
        [Description("Proof of delivery time")]
        public string PODTime { get; set; }

        /// <summary>
        /// Pieces and Weight are strings here, while RouteStopParcelDTO holds its Pieces and Weight
        /// as int?, so comparing stop values with parcel values needs a parse.
        /// </summary>
        [DataMember]
        [Description("Number of pieces on the route stop")]
        public string Pieces { get; set; }

        [DataMember]
        [Description("Total weight on the route stop")]
        public string Weight { get; set; }

        /// <summary>
        /// Raw bytes; DataContractSerializer writes a byte array as base64 text in XML.
        /// </summary>
        [DataMember]
        [Description("Signature obtained from the route stop")]
        public byte[] Signature { get; set; }

        [DataMember]
        [Description("Brief remarks about the route stop")]
        public string ShortRemarks { get; set; }

        /// <summary>
        /// Time is held as text next to a separate TimeZone string; nothing in this class converts
        /// it to a DateTime.
        /// </summary>
        [DataMember]
        [Description("Time of the route stop")]
        public string Time { get; set; }

        [DataMember]
        [Description("Time zone of the route stop")]
        public string TimeZone { get; set; }

        /// <summary>
        /// CompletedTime and ArrivedTime are nullable, so a stop not yet reached or completed can
        /// carry null instead of DateTime.MinValue.
        /// </summary>
        [DataMember]
        [Description("Signature obtained from the route stop")]
        public DateTime? CompletedTime { get; set; }

        [DataMember]
        [Description("Arrival time for the route stop")]
        public DateTime? ArrivedTime { get; set; }

        [DataMember]
        [Description("Status of the route stop")]
        public string StopStatus { get; set; }

        [DataMember]
        [Description("The type of route stop")]
        public byte? StopType { get; set; }

        [DataMember]
        [Description("Identification number for the contract of the route stop")]
        public int? ContractStopID { get; set; }

        [DataMember]
        [Description("Reference1 value the route stop")]
        public string Reference1 { get; set; }

        [DataMember]
        [Description("Reference2 value the route stop")]
        public string Reference2 { get; set; }

        /// <summary>
        /// System.Data.Linq.Binary is the LINQ to SQL wrapper for binary columns such as row
        /// versions; it is immutable, so a new value means assigning a new Binary.
        /// </summary>
        [DataMember]
        [Description("Time stamp of the route stop")]
        public Binary Timestamp { get; set; }

        /// <summary>
        /// PostDate and PreferredTime are non-nullable, so if never set they hold DateTime.MinValue
        /// and are serialized as that.
        /// </summary>
        [DataMember]
        [Description("Date the route stop was posted")]
        public DateTime PostDate { get; set; }

        [DataMember]
        [Description("The preferred time of the route stop")]
        public DateTime PreferredTime { get; set; }

        /// <summary>
        /// Parcels and Exceptions start as null; a list must be assigned before items are added,
        /// and a null list serializes as null rather than as an empty list.
        /// </summary>
        [DataMember]
        [Description("List of route stop parcels")]
        public List<RouteStopParcelDTO> Parcels { get; set; }

        [DataMember]
        [Description("List of route stop exceptions")]
        public List<RouteStopExceptionDTO> Exceptions { get; set; }

        [DataMember]
        [Description("Completion type for the route stop")]
        public byte? CompletionType { get; set; }

        [DataMember]
        [Description("Remote primary key")]
        public int? RemoteOPKID { get; set; }

        /// <summary>
        /// Stop and driver coordinates are nullable doubles, so a missing position is null rather
        /// than 0,0.
        /// </summary>
        [DataMember]
        [Description("Lattitude that the stop occurred")]
        public double? StopLat { get; set; }

        [DataMember]
        [Description("Longitude that the stop occurred")]
        public double? StopLon { get; set; }

        [DataMember]
        [Description("Lattitude of the driver")]
        public double? DriverLat { get; set; }

        [DataMember]
        [Description("Longitude of the driver")]
        public double? DriverLon { get; set; }

        [DataMember]
        [Description("Last time the driver checked in")]
        public DateTime? DriverLastCheckin { get; set; }

        [DataMember]
        [Description("The direction heading of the driver")]
        public string DriverHeading { get; set; }

        [DataMember]
        [Description("The estimated time of the driver's arrival")]
        public string DriverETA { get; set; }
    }
    #endregion
}
