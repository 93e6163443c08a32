/*
 * Defines two flat types that carry the same thirteen driver fields, one used as the update
 * request and one as the response. They share nothing beyond SyradexBase, so keeping them matching
 * means editing both, and any copying between them has to name each property.
 */
using System;
using System.Security.Principal;
using System.Transactions;
using System.ServiceModel.Web;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System.ComponentModel.DataAnnotations;
using DataAnnotationsValidator;
using LordeVan.Utilities.General.Extensions;
using System.ServiceModel.Web;
using System.Linq.Expressions;
using System.Runtime.Caching;
using LordeVan.MiddleTier.Utilities.Cache;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using LordeVan.Utilities.General.Extensions;
using DataAnnotationsValidator;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class DriverUpdateRequest : SyradexBase
    {
        public DriverUpdateRequest() { }

        /// <summary>
        /// driverId and workerId are separate ints, and each reads 0 when it is not set.
        /// </summary>
        public Int32 driverId { get; set; }
        public Int32 workerId { get; set; }
        public String email { get; set; }
        public String comments { get; set; }
        /// <summary>
        /// The three access flags are non-nullable booleans, so an omitted flag reads as false
        /// rather than as unknown.
        /// </summary>
        public Boolean webAccessAllowed { get; set; }
        public Boolean allowRemoteCheckin { get; set; }
        public Boolean allowRemoteCheckOut { get; set; }
        /// <summary>
        /// status is a raw Int32 rather than an enum, so any integer is accepted here.
        /// </summary>
        public Int32 status { get; set; }
        public String firstName { get; set; }
        public String lastName { get; set; }
        public String licenseNumber { get; set; }
        public String dba { get; set; }
        public Int32 businessUnitID { get; set; }
    }

    /// <summary>
    /// Mirrors the request field for field, including its names and casing.
    /// </summary>
    public class DriverRequestResponse : SyradexBase
    {
        public DriverRequestResponse() { }

        public Int32 driverId { get; set; }
        public Int32 workerId { get; set; }
        public String email { get; set; }
        public String comments { get; set; }
        public Boolean webAccessAllowed { get; set; }
        public Boolean allowRemoteCheckin { get; set; }
        public Boolean allowRemoteCheckOut { get; set; }
        public Int32 status { get; set; }
        public String firstName { get; set; }
        public String lastName { get; set; }
        public String licenseNumber { get; set; }
        public String dba { get; set; }
        public Int32 businessUnitID { get; set; }
    }
}
