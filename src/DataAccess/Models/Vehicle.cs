/*
 * Models fleet vehicles. A Vehicle holds its class, weight limits, capacity, parking and relative
 * speed values, and hazmat classes. It also carries license, registration and insurance details
 * with expiry dates, four free user data fields, an owner type, critical date enforcement levels
 * and audit fields. Vehicles is a SyradexList of them, and PaginatedVehicles pairs such a list
 * with a totalCount. DataAnnotations cap the strings at 20 to 150 characters, and several enum
 * properties are marked with Enum.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using Enums;
    using Utilities;
    using Utilities.Attributes;

    public class Vehicles : SyradexList<Vehicle>
    {
        public Vehicles() : base() { }

        public Vehicles(IEnumerable<Vehicle> vehicles) : base(vehicles) { }

    }

    /// <summary>
    /// totalCount is a separate value, not computed from vehicles, and vehicles is null until
    /// assigned.
    /// </summary>
    public class PaginatedVehicles
    {
        public Vehicles vehicles { get; set; }

        public int totalCount { get; set; }
    }

    /// <summary>
    /// vehicleClass, vehicleOwner and the two critical date enforcement properties are non-nullable
    /// enums, so a new Vehicle holds each enum's 0 value until set. minWeight and maxWeight are
    /// independent nullable ints; no attribute here compares them, so a minimum of 5000 with a
    /// maximum of 1000 passes. parking and relativeSpeed are bytes, so each holds 0 to 255 or null.
    /// </summary>
    public class Vehicle : SyradexBase
    {
        public Vehicle() : base() { }

        /// <summary>tblVehicles => VehicleId</summary>        
        [Metadata(columnName = "VehicleID", tableName = "tblVehicles")]
        [Required]
        public int id { get; set; }

        /// <summary>tblVehicles => Description</summary>
        [Metadata(columnName = "Description")]
        [StringLength(50)]
        public string description { get; set; }

        /// <summary>tblVehicles => VehicleClass</summary>
        [Metadata(columnName = "VehicleClass", fkTableName = "tblVehicleClasses", fkColumnName = "VehicleClass", enumType = typeof(Enums.VehicleEnums.VEHICLE_CLASS))]
        [Enum]
        public Enums.VehicleEnums.VEHICLE_CLASS vehicleClass { get; set; }

        /// <summary>tblVehicles => MinWeight</summary>
        [Metadata(columnName = "MinWeight")]
        public int? minWeight { get; set; }

        /// <summary>tblVehicles => MaxWeight</summary>
        [Metadata(columnName = "MaxWeight")]
        public int? maxWeight { get; set; }

        /// <summary>tblVehicles => Capacity</summary>
        [Metadata(columnName = "Capacity")]
        public int? capacity { get; set; }

        /// <summary>tblVehicles => Parking</summary>
        [Metadata(columnName = "Parking")]
        public byte? parking { get; set; }

        /// <summary>tblVehicles => RelSpeed</summary>
        [Metadata(columnName = "RelSpeed")]
        public byte? relativeSpeed { get; set; }

        /// <summary>tblVehicles => HazmatClasses</summary>
        [Metadata(columnName = "HazmatClasses")]
        public int? hazmatClass { get; set; }

        /// <summary>tblVehicles => LicensePlate</summary>
        [Metadata(columnName = "LicensePlate")]
        [StringLength(20)]
        public string licensePlate { get; set; }

        /// <summary>tblVehicles => Registration</summary>
        [Metadata(columnName = "Registration")]
        [StringLength(50)]
        public string registration { get; set; }

        /// <summary>tblVehicles => RegExpires</summary>
        [Metadata(columnName = "RegExpires")]
        public DateTime? registrationExpiration { get; set; }

        /// <summary>tblVehicles => InsCompany</summary>
        [Metadata(columnName = "InsCompany")]
        [StringLength(50)]
        public string insuranceCompany { get; set; }

        /// <summary>tblVehicles => InsAgent</summary>
        [Metadata(columnName = "InsAgent")]
        [StringLength(50)]
        public string insuranceAgent { get; set; }

        /// <summary>tblVehicles => InsPhone</summary>
        [Metadata(columnName = "InsPhone")]
        [StringLength(50)]
        public string insurancePhone { get; set; }

        /// <summary>tblVehicles => InsExpires</summary>
        [Metadata(columnName = "InsExpires")]
        public DateTime? insuranceExpiration { get; set; }

        /// <summary>tblVehicles => CreatedBy</summary>
        [StringLength(50)]
        public string createdBy { get; set; }

        /// <summary>tblVehicles => CreatedWhen</summary>
        public DateTime? createdWhen { get; set; }

        /// <summary>tblVehicles => LastUpdatedBy</summary>
        [StringLength(50)]
        public string updatedBy { get; set; }

        /// <summary>tblVehicles => LastUpdatedWhen</summary>
        public DateTime? updatedWhen { get; set; }

        /// <summary>tblVehicles => VIN</summary>
        [Metadata(columnName = "VIN")]
        [StringLength(50)]
        public string vin { get; set; }

        /// <summary>tblVehicles => InsPolicy</summary>
        [Metadata(columnName = "InsPolicy")]
        [StringLength(50)]
        public string insurancePolicy { get; set; }

        /// <summary>tblVehicles => LicenseState</summary>
        [Metadata(columnName = "LicenseState")]
        [StringLength(50)]
        public string licenseState { get; set; }

        /// <summary>tblVehicles => UserData1</summary>
        [Metadata(columnName = "UserData1")]
        [StringLength(150)]
        public string userData1 { get; set; }

        /// <summary>tblVehicles => UserData2</summary>
        [Metadata(columnName = "UserData2")]
        [StringLength(150)]
        public string userData2 { get; set; }

        /// <summary>tblVehicles => UserData3</summary>
        [Metadata(columnName = "UserData3")]
        [StringLength(150)]
        public string userData3 { get; set; }

        /// <summary>tblVehicles => UserData4</summary>
        [Metadata(columnName = "UserData4")]
        [StringLength(150)]
        public string userData4 { get; set; }

        /// <summary>tblVehicles => VehicleOwner</summary>
        [Metadata(columnName = "VehicleOwner", enumType = typeof(Enums.VehicleEnums.VEHICLE_OWNER))]
        [Enum]
        public Enums.VehicleEnums.VEHICLE_OWNER vehicleOwner { get; set; }

        /// <summary>tblVehicles => CheckLicenseCriticalDate</summary>
        [Metadata(columnName = "CheckLicenseCriticalDate", enumType = typeof(Enums.TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL))]
        [Enum]
        public Enums.TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL licenseCriticalDateEnforcement { get; set; }

        /// <summary>tblVehicles => CheckInsuranceCriticalDate</summary>
        [Metadata(columnName = "CheckInsuranceCriticalDate", enumType = typeof(Enums.TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL))]
        [Enum]
        public Enums.TopLevelEnums.CRITICAL_DATE_ENFORCEMENT_LEVEL insuranceCriticalDateEnforcement { get; set; }

        /// <summary>dbo.tblVehicles => RowVersion</summary>
        public byte[] rowVersion { get; set; }
    }
}
