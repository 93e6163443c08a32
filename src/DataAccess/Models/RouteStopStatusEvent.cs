/*
 * Records one status change on a route stop: when it occurred, which event it was, an optional
 * proof-of-delivery string, and a rowVersion byte array.
 */
using System;
using System.ComponentModel.DataAnnotations;
using DataAnnotationsValidator;
using System.Security.Principal;
using System.Transactions;
using System.ServiceModel.Web;
using LordeVan.MiddleTier.DataAccess.Config;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RouteStopStatusEvent : SyradexBase
    {
        public RouteStopStatusEvent() { }

        /// <summary>
        /// occurredAt is not nullable, so if it is never set it reads as DateTime.MinValue.
        /// </summary>
        public DateTime occurredAt { get; set; }

        [Enum]
        public RouteStopEnums.STATUS_EVENT statusEvent { get; set; }

        public string pod { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
