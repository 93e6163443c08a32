using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Runtime.Serialization;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet
{
    #region "WorkerDTO Class"
    /// <summary>
    /// WorkerDTO encapsulates a worker.
    /// </summary>
    [DataContract]
    [Description("Class that encapsulates a worker")]
    public class WorkerDTO
    {
        /// <summary>
        /// WorkerID is not nullable, so a missing value arrives as 0.
        /// </summary>
        [DataMember]
        [Description("WorkerID of the worker")]
        public int WorkerID { get; set; }

        [DataMember]
        [Description("ClassID of the worker")]
        public int? ClassID { get; set; }

        [DataMember]
        [Description("LastName of the worker")]
        public string LastName { get; set; }

        [DataMember]
        [Description("FirstName of the worker")]
        public string FirstName { get; set; }

        [DataMember]
        [Description("Nickname of the worker")]
        public string Nickname { get; set; }

        [DataMember]
        [Description("Address of the worker")]
        public string Address { get; set; }

        [DataMember]
        [Description("City of the worker")]
        public string City { get; set; }

        [DataMember]
        [Description("State of the worker")]
        public string State { get; set; }

        /// <summary>
        /// Zip and Plus4 are separate strings, so leading zeros survive.
        /// </summary>
        [DataMember]
        [Description("Zip of the worker")]
        public string Zip { get; set; }

        [DataMember]
        [Description("Plus4 of the worker")]
        public string Plus4 { get; set; }

        [DataMember]
        [Description("Phone of the worker")]
        public string Phone { get; set; }

        [DataMember]
        [Description("PagerPhone of the worker")]
        public string PagerPhone { get; set; }

        [DataMember]
        [Description("MobilePhone of the worker")]
        public string MobilePhone { get; set; }

        /// <summary>
        /// SSN is a nullable int, so leading zeros are lost. For example, 012345678 becomes
        /// 12345678.
        /// </summary>
        [DataMember]
        [Description("SSN of the worker")]
        public int? SSN { get; set; }

        [DataMember]
        [Description("PayStyle of the worker")]
        public int? PayStyle { get; set; }

        /// <summary>
        /// The four pay rates are nullable decimals. Null means not set, not zero.
        /// </summary>
        [DataMember]
        [Description("HourlyRate of the worker")]
        public decimal? HourlyRate { get; set; }

        [DataMember]
        [Description("CommissionPercent of the worker")]
        public decimal? CommissionPercent { get; set; }

        [DataMember]
        [Description("ReimPercent of the worker")]
        public decimal? ReimPercent { get; set; }

        [DataMember]
        [Description("ReimPerMile of the worker")]
        public decimal? ReimPerMile { get; set; }

        [DataMember]
        [Description("LicenseClass of the worker")]
        public string LicenseClass { get; set; }

        [DataMember]
        [Description("LicenseNumber of the worker")]
        public string LicenseNumber { get; set; }

        [DataMember]
        [Description("LicenseExpires of the worker")]
        public DateTime? LicenseExpires { get; set; }

        [DataMember]
        [Description("InsCompany of the worker")]
        public string InsCompany { get; set; }

        [DataMember]
        [Description("InsAgent of the worker")]
        public string InsAgent { get; set; }

        [DataMember]
        [Description("InsPhone of the worker")]
        public string InsPhone { get; set; }

        [DataMember]
        [Description("InsExpires of the worker")]
        public DateTime? InsExpires { get; set; }

        [DataMember]
        [Description("VehMake of the worker")]
        public string VehMake { get; set; }

        [DataMember]
        [Description("VIN of the worker")]
        public string VIN { get; set; }

        [DataMember]
        [Description("Birthdate of the worker")]
        public DateTime? Birthdate { get; set; }

        [DataMember]
        [Description("DMVDate of the worker")]
        public DateTime? DMVDate { get; set; }

        [DataMember]
        [Description("HireDate of the worker")]
        public DateTime? HireDate { get; set; }

        /// <summary>
        /// The Created and Updated audit fields are plain data. Nothing in this class fills them
        /// in.
        /// </summary>
        [DataMember]
        [Description("CreatedBy of the worker")]
        public string CreatedBy { get; set; }

        [DataMember]
        [Description("CreatedWhen of the worker")]
        public DateTime? CreatedWhen { get; set; }

        [DataMember]
        [Description("UpdatedBy of the worker")]
        public string UpdatedBy { get; set; }

        [DataMember]
        [Description("UpdatedWhen of the worker")]
        public DateTime? UpdatedWhen { get; set; }

        [DataMember]
        [Description("Dba of the worker")]
        public string Dba { get; set; }

        [DataMember]
        [Description("TaxID of the worker")]
        public string TaxID { get; set; }

        [DataMember]
        [Description("TerminationDate of the worker")]
        public DateTime? TerminationDate { get; set; }

        [DataMember]
        [Description("TerminationReason of the worker")]
        public string TerminationReason { get; set; }

        [DataMember]
        [Description("InsPolicy of the worker")]
        public string InsPolicy { get; set; }

        [DataMember]
        [Description("LicenseState of the worker")]
        public string LicenseState { get; set; }

        /// <summary>
        /// UserData1 to UserData8 are free-form strings with no meaning assigned here.
        /// </summary>
        [DataMember]
        [Description("UserData1 of the worker")]
        public string UserData1 { get; set; }

        [DataMember]
        [Description("UserData2 of the worker")]
        public string UserData2 { get; set; }

        [DataMember]
        [Description("UserData3 of the worker")]
        public string UserData3 { get; set; }

        [DataMember]
        [Description("UserData4 of the worker")]
        public string UserData4 { get; set; }

        [DataMember]
        [Description("UserData5 of the worker")]
        public string UserData5 { get; set; }

        [DataMember]
        [Description("UserData6 of the worker")]
        public string UserData6 { get; set; }

        [DataMember]
        [Description("UserData7 of the worker")]
        public string UserData7 { get; set; }

        [DataMember]
        [Description("UserData8 of the worker")]
        public string UserData8 { get; set; }

        [DataMember]
        [Description("PayChart of the worker")]
        public int? PayChart { get; set; }

        [DataMember]
        [Description("EligibleForRehire of the worker")]
        public bool? EligibleForRehire { get; set; }

        [DataMember]
        [Description("FirstDayWorked of the worker")]
        public DateTime? FirstDayWorked { get; set; }

        [DataMember]
        [Description("LastDayWorked of the worker")]
        public DateTime? LastDayWorked { get; set; }

        [DataMember]
        [Description("LastReview of the worker")]
        public DateTime? LastReview { get; set; }

        [DataMember]
        [Description("NextReview of the worker")]
        public DateTime? NextReview { get; set; }

        [DataMember]
        [Description("empGender of the worker")]
        public byte? empGender { get; set; }

        [DataMember]
        [Description("empNationalOrigin of the worker")]
        public string empNationalOrigin { get; set; }

        [DataMember]
        [Description("Branch of the worker")]
        public string Branch { get; set; }

        [DataMember]
        [Description("Department of the worker")]
        public string Department { get; set; }

        [DataMember]
        [Description("JobTitle of the worker")]
        public string JobTitle { get; set; }

        [DataMember]
        [Description("ImmigrationCard of the worker")]
        public string ImmigrationCard { get; set; }

        [DataMember]
        [Description("ImmigrationCardExpires of the worker")]
        public DateTime? ImmigrationCardExpires { get; set; }

        [DataMember]
        [Description("IdentificationBadge of the worker")]
        public string IdentificationBadge { get; set; }

        [DataMember]
        [Description("DOTPhysicalExpires of the worker")]
        public DateTime? DOTPhysicalExpires { get; set; }

        /// <summary>
        /// Kept separately from CommissionPercent; the two are independent values.
        /// </summary>
        [DataMember]
        [Description("CommissionPercentRoute of the worker")]
        public decimal? CommissionPercentRoute { get; set; }

        [DataMember]
        [Description("MobilePhone2 of the worker")]
        public string MobilePhone2 { get; set; }

        [DataMember]
        [Description("PagerPhone2 of the worker")]
        public string PagerPhone2 { get; set; }

        [DataMember]
        [Description("BusinessPhone of the worker")]
        public string BusinessPhone { get; set; }

        [DataMember]
        [Description("FaxPhone of the worker")]
        public string FaxPhone { get; set; }

        [DataMember]
        [Description("Email1 of the worker")]
        public string Email1 { get; set; }

        [DataMember]
        [Description("Email2 of the worker")]
        public string Email2 { get; set; }

        /// <summary>
        /// Photo is a System.Data.Linq.Binary, so consumers of this contract need that assembly.
        /// </summary>
        [DataMember]
        [Description("Photo of the worker")]
        public Binary Photo { get; set; }

        [DataMember]
        [Description("ItemPayChart of the worker")]
        public int? ItemPayChart { get; set; }

        [DataMember]
        [Description("SurchargePayChart of the worker")]
        public int? SurchargePayChart { get; set; }

        [DataMember]
        [Description("AgentID of the worker")]
        public int? AgentID { get; set; }

        [DataMember]
        [Description("Password of the worker")]
        public string Password { get; set; }

        [DataMember]
        [Description("Approved of the worker")]
        public bool? Approved { get; set; }

        /// <summary>
        /// These Show flags are nullable, so null means unset. The flags from NonUsAddress on are
        /// plain bools, where a missing value reads as false.
        /// </summary>
        [DataMember]
        [Description("ShowPrice of the worker")]
        public bool? ShowPrice { get; set; }

        [DataMember]
        [Description("ShowDriverSplit of the worker")]
        public bool? ShowDriverSplit { get; set; }

        [DataMember]
        [Description("ShowPercentOrder of the worker")]
        public bool? ShowPercentOrder { get; set; }

        [DataMember]
        [Description("ShowNames of the worker")]
        public bool? ShowNames { get; set; }

        [DataMember]
        [Description("ShowBaseAmount of the worker")]
        public bool? ShowBaseAmount { get; set; }

        /// <summary>
        /// BusinessUnitID is not nullable, so a missing value arrives as 0.
        /// </summary>
        [DataMember]
        [Description("BusinessUnitID of the worker")]
        public int BusinessUnitID { get; set; }

        /// <summary>
        /// Lat and Lon are nullable. Null means no position, which is different from 0,0.
        /// </summary>
        [DataMember]
        [Description("Lat of the worker")]
        public decimal? Lat { get; set; }

        [DataMember]
        [Description("Lon of the worker")]
        public decimal? Lon { get; set; }

        [DataMember]
        [Description("NonUsAddress of the worker")]
        public bool NonUsAddress { get; set; }

        [DataMember]
        [Description("ShowTotals of the worker")]
        public bool ShowTotals { get; set; }

        [DataMember]
        [Description("HideItems of the worker")]
        public bool HideItems { get; set; }

        [DataMember]
        [Description("ShowPieces of the worker")]
        public bool ShowPieces { get; set; }

        [DataMember]
        [Description("ShowWeight of the worker")]
        public bool ShowWeight { get; set; }

        [DataMember]
        [Description("ShowOrderType of the worker")]
        public bool ShowOrderType { get; set; }

        [DataMember]
        [Description("ShowGroup of the worker")]
        public bool ShowGroup { get; set; }

        [DataMember]
        [Description("ShowReference of the worker")]
        public bool ShowReference { get; set; }

        [DataMember]
        [Description("ShowZip of the worker")]
        public bool ShowZip { get; set; }

        [DataMember]
        [Description("Notes of the worker")]
        public string Notes { get; set; }
    }
    #endregion
}
