using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using DataAnnotationsValidator;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class AdditionalData : SyradexBase
    {
        /// <summary>
        /// A new instance points at nothing: id 0, type OnDemand, and both dictionaries null.
        /// </summary>
        public AdditionalData() { id = 0; type = Type.OnDemand; miscData = null; miscDataEditable = null; }
        /// <summary>
        /// The PK of either the ShipmentId/RouteStopId/ParcelId the "additionalData" is intended to be attached to, or 0.0 if additionalData is not connected to anything.
        /// </summary>
        public decimal id { get; set; }
        /// <summary>
        /// This describes which PK will be referred to by id towards the table in which "additionalData" is to be staged to.  This should be a value that is not null
        /// (if id is not 0) to prevent the insert from erroring out on the backend.
        /// </summary>
        [Enum]
        public Type type { get; set; }
        /// <summary>
        /// The key value pairs containing the appropriate data.
        /// </summary>
        public Dictionary<string, string> miscData { get; set; }

        /// <summary>
        /// The key value pairs for editable types.
        /// </summary>
        public Dictionary<string, string> miscDataEditable { get; set; }

        /// <summary>
        /// This stays null unless set. The upsert factory is what passes it through.
        /// </summary>
        public byte[] rowVersion { get; set; }

        /// <summary>
        /// The numbers are fixed explicitly. Renumbering a member changes what existing numeric
        /// values mean.
        /// </summary>
        public enum Type
        {
            OnDemand = 0,
            RouteStop = 1,
            Parcel = 2
        }
    }
}
