/*
 * Carries one exception recorded against a route stop: keys, who created and last updated it and
 * when, a status code and comment, a description and a delivery time zone. As a data contract it
 * is serialized member by member under the exact property names, including the lower-camel ones,
 * and this is the item shape of RouteStopDTO.Exceptions.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet
{
    #region "RouteStopExceptionDTO Class"
    /// <summary>
    /// RouteStopExceptionDTO encapsulates a route stop exception.
    /// </summary>
    [DataContract]
    [Description("Class that encapsulates a route stop exception")]
    public class RouteStopExceptionDTO
    {
        [DataMember]
        [Description("primary key of the exception")]
        public int PKID { get; set; }

        [DataMember]
        [Description("Identification number of the order route stop")]
        public int ORSID { get; set; }

        /// <summary>
        /// updatedWhen and createdWhen are non-nullable, so an unset value serializes as
        /// DateTime.MinValue; PKID and ORSID likewise default to 0.
        /// </summary>
        [DataMember]
        [Description("Date that the exception was updated")]
        public DateTime updatedWhen { get; set; }

        [DataMember]
        [Description("Name of the person who updated the exception")]
        public string updatedBy { get; set; }

        [DataMember]
        [Description("Date that the exception was created")]
        public DateTime createdWhen { get; set; }

        [DataMember]
        [Description("Name of the person who created the exception")]
        public string createdBy { get; set; }

        [DataMember]
        [Description("Status code of the exception")]
        public string statusCode { get; set; }

        [DataMember]
        [Description("Status commnet of the exception")]
        public string statusComment { get; set; }

        [DataMember]
        [Description("Description of the exception")]
        public string ExceptionDesc { get; set; }

        [DataMember]
        [Description("The time zone of the delivery")]
        public string DeliveryTimezone { get; set; }
    }
    #endregion
}
