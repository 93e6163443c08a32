/*
 * Carries one parcel at a route stop as a data contract: its keys, references, scan and creation
 * times, counts, barcodes, descriptive strings, an exception id and description, and remote keys.
 * Instances fill RouteStopDTO.Parcels; each property is serialized under its own name, and the
 * class has no behaviour beyond get and set.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet
{
    #region "RouteStopParcelDTO Class"
    /// <summary>
    /// RouteStopParcelDTO encapsulates a route stop parcel
    /// </summary>
    [DataContract]
    [Description("Class that encapsulates a route stop exception")]
    public class RouteStopParcelDTO
    {
        [DataMember]
        [Description("Primary key of the route stop parcel")]
        public int PKID { get; set; }

        /// <summary>
        /// ORSID and RouteStopID are decimal? here, while RouteStopExceptionDTO.ORSID is int, so
        /// matching a parcel to an exception needs a numeric conversion and a null check.
        /// </summary>
        [DataMember]
        [Description("The identification number of the order route stop")]
        public decimal? ORSID { get; set; }

        [DataMember]
        [Description("The identification number of the route stop")]
        public decimal? RouteStopID { get; set; }

        [DataMember]
        [Description("The identification number of the parcel")]
        public int? ParcelID { get; set; }

        [DataMember]
        [Description("Reference information on the parcel")]
        public string Reference { get; set; }

        [DataMember]
        [Description("Reference2 information on the parcel")]
        public string Reference2 { get; set; }

        /// <summary>
        /// ScannedWhen and CreatedWhen are nullable, so an unscanned parcel can carry null;
        /// PostDate below is not nullable and holds DateTime.MinValue when unset.
        /// </summary>
        [DataMember]
        [Description("When the parcel was scanned")]
        public DateTime? ScannedWhen { get; set; }

        [DataMember]
        [Description("The date the parcel was created")]
        public DateTime? CreatedWhen { get; set; }

        [DataMember]
        [Description("Parcel comment")]
        public string Comment { get; set; }

        /// <summary>
        /// Pieces and Weight are int? per parcel, whereas RouteStopDTO carries its Pieces and
        /// Weight as strings.
        /// </summary>
        [DataMember]
        [Description("Total pieces for the parcel")]
        public int? Pieces { get; set; }

        [DataMember]
        [Description("Weight of the parcel")]
        public int? Weight { get; set; }

        [DataMember]
        [Description("Barcode for the parcel")]
        public string Barcode { get; set; }

        [DataMember]
        [Description("Master barcode for the parcel")]
        public string MasterBarcode { get; set; }

        [DataMember]
        [Description("Description for the parcel")]
        public string Description { get; set; }

        [DataMember]
        [Description("Type of parcel")]
        public string ParcelType { get; set; }

        [DataMember]
        [Description("Parcel creation type")]
        public string CreationType { get; set; }

        /// <summary>
        /// ManualScan is a string, not a bool, so it holds whatever text the producer writes; this
        /// class checks no values.
        /// </summary>
        [DataMember]
        [Description("Value indicating whether or not the scan was manual")]
        public string ManualScan { get; set; }

        /// <summary>
        /// ExceptionID is a string here, unlike the int PKID of RouteStopExceptionDTO.
        /// </summary>
        [DataMember]
        [Description("Identification number for the exception")]
        public string ExceptionID { get; set; }

        [DataMember]
        [Description("Description of the exception")]
        public string ExceptionDesc { get; set; }

        [DataMember]
        [Description("Stop information")]
        public string Stop { get; set; }

        [DataMember]
        [Description("Time zone of the parcel")]
        public string TimeZone { get; set; }

        [DataMember]
        [Description("Date that the parcel was posted")]
        public DateTime PostDate { get; set; }

        /// <summary>
        /// The three remote keys are nullable, so a parcel with no remote counterpart carries null
        /// rather than 0.
        /// </summary>
        [DataMember]
        [Description("Primary key for the remote P")]
        public int? RemotePPKID { get; set; }

        [DataMember]
        [Description("Primary key for the remote PAP")]
        public int? RemotePAPKID { get; set; }

        [DataMember]
        [Description("Primary key for the remote O")]
        public int? RemoteOPKID { get; set; }
    }
    #endregion
}
