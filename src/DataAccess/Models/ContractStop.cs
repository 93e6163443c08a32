/*
 * Defines the stop records of a customer contract: a list type for stops, a paging wrapper that
 * pairs one page of stops with a count, and the stop itself. Each mapped stop property has a
 * Metadata attribute that names its column, and the id also names the table tblContractStops; data
 * annotations add required and length rules. The load and return flags are derived. Each getter
 * ORs the stop's own stored flag with the matching global flag, so a stop marked global always
 * reads as a load or return stop.
 */
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class ContractStops : SyradexList<ContractStop> {
        public ContractStops() { }
        public ContractStops(IEnumerable<ContractStop> contractStops) : base(contractStops) { }
    }

    public class PaginatedContractStops {
        /// <summary>
        /// The page of stops is not created by the constructor, so it is null until a caller
        /// assigns it.
        /// </summary>
        public ContractStops contractStops { get; set; }
        /// <summary>
        /// The count is set on its own; nothing here ties it to the number of stops in
        /// contractStops.
        /// </summary>
        public int totalCount { get; set; }
        public PaginatedContractStops() { }
    }

    public class ContractStop : RouteStopBase {
        public ContractStop() { }

        [Metadata(columnName = "ContractStopID", tableName = "tblContractStops")]
        [Required]
        public int id { get; set; }

        #region FK_Relations

        /// <summary>
        /// Links the stop to tblCustomerContracts through its ContractID column; groupId below has
        /// no such foreign key metadata.
        /// </summary>
        [Metadata(columnName = "ContractID", fkTableName = "tblCustomerContracts", fkColumnName = "ContractID")]
        [Required]
        public int contractId { get; set; }

        [Metadata(columnName = "GroupID")]
        [Required]
        public int groupId { get; set; }

        /// <summary>
        /// The route key is a string of up to 50 characters that refers to tblRoutes.RouteID, not
        /// an int like the other keys.
        /// </summary>
        [Metadata(columnName = "RouteID", fkTableName = "tblRoutes", fkColumnName = "RouteID")]
        [StringLength(50)]
        public string routeId { get; set; }

        #endregion

        #region Additional Properties

        [Metadata(columnName = "LongRemarks")]
        [StringLength(200)]
        public string longRemarks { get; set; }

        [Metadata(columnName = "ShortRemarks")]
        [StringLength(200)]
        public string shortRemarks { get; set; }

        [Metadata(columnName = "ParcelType")]
        [StringLength(50)]
        public string parcelType { get; set; }

        #endregion



        #region Rating/Pay Settings

        [Metadata(columnName = "RatePerOccurrence")]
        public decimal? ratePerOccurrence { get; set; }

        [Metadata(columnName = "SettlementPerOccurrence")]
        public decimal? settlementPerOccurrence { get; set; }

        [Metadata(columnName = "VehicleType")]
        public int? vehicleType { get; set; }

        #endregion

        #region Script Info

        /// <summary>
        /// AllowEmptyStrings lets an empty string pass validation, but null still fails Required;
        /// the same rule holds for description.
        /// </summary>
        [Metadata(columnName = "Notes")]
        [Required(AllowEmptyStrings = true)]
        [StringLength(2000)]
        public string notes { get; set; }

        /// <summary>
        /// The three stop times are required DateTime values and have no null state, so an unset
        /// stop holds DateTime.MinValue in each.
        /// </summary>
        [Metadata(columnName = "StopTimeMin")]
        [Required]
        public System.DateTime stopTimeMin { get; set; }

        [Metadata(columnName = "StopTimeMax")]
        [Required]
        public System.DateTime stopTimeMax { get; set; }

        [Metadata(columnName = "StopTimePreferred")]
        [Required]
        public System.DateTime stopTimePreferred { get; set; }

        [Metadata(columnName = "ChildOf")]
        public int? childOf { get; set; }

        #endregion

        [Metadata(columnName = "Description")]
        [Required(AllowEmptyStrings = true)]
        [StringLength(250)]
        public string description { get; set; }

        /// <summary>
        /// Precision 9 and scale 4 leave five digits before the point, so the largest value is
        /// 99999.9999.
        /// </summary>
        [Metadata(columnName ="RateMultiplier")]
        [PrecisionAndScale(9,4)]
        public decimal? rateMultiplier { get; set; }

        [Metadata(columnName = "Depot")]
        public int? depot { get; set; }

        [Metadata(columnName = "RouteSurchargeAdjustment")]
        [Required]
        public decimal routeSurchargeAdjustment { get; set; }

        [Metadata(columnName = "ParentStopID")]
        public int? parentStopId { get; set; }

        #region Additional Properties

        [Metadata(columnName = "PostActive")]
        [Required]
        public bool postActive { get; set; }

        #endregion

        #region Time Offsets

        [Metadata(columnName = "MinOffset")]
        [Required]
        public int minOffset { get; set; }

        [Metadata(columnName = "MaxOffset")]
        [Required]
        public int maxOffset { get; set; }

        [Metadata(columnName = "PreferredOffset")]
        [Required]
        public int preferredOffset { get; set; }

        #endregion

        #region StopFlags

        /// <summary>
        /// Holds only the stop's own flag; the public getter also folds in isGlobalLoadStop.
        /// </summary>
        private bool _isLoadStop;
        [Metadata(columnName = "LoadStop")]
        [Required]
        public bool isLoadStop {
            // With _isLoadStop false and isGlobalLoadStop true the getter returns true, and
            // setting isLoadStop to false does not change that while the global flag stays set.
            get {
                return _isLoadStop || isGlobalLoadStop;
            }
            set {
                _isLoadStop = value;
            }
        }

        [Metadata(columnName = "GlobalLoadStop")]
        [Required]
        public bool isGlobalLoadStop { get; set; }

        private bool _isReturnStop;
        /// <summary>
        /// A return stop within the route
        /// </summary>
        [Metadata(columnName = "ReturnStop")]
        [Description("A return stop within the route")]
        [Required]
        public bool isReturnStop {
            // Works like isLoadStop: setting the property writes only _isReturnStop, and
            // isGlobalReturnStop can still make it read true.
            get {
                return _isReturnStop || isGlobalReturnStop;
            }
            set {
                _isReturnStop = value;
            }
        }
        /// <summary>
        /// Global return stop for the route for customers without a designated customer return stop
        /// </summary>
        [Metadata(columnName = "GlobalReturnStop")]
        [Description("Global return stop for the route for customers without a designated customer return stop")]
        [Required]
        public bool isGlobalReturnStop { get; set; }

        #endregion

        #region RouteExecution

        [Metadata(columnName = "ImmediateScanEvent")]
        [Required]
        public bool immediateScanEvent { get; set; }

        #endregion

        [Metadata(columnName= "DefaultBOL")]
        [StringLength(50)]
        public string defaultBol { get; set; }

        [Metadata(columnName = "DefaultBOLIncludeDate")]
        public bool? defaultBolIncludeDate { get; set; }

        /// <summary>
        /// Pieces and weight carry no Metadata attribute, so no column name is declared for them
        /// here.
        /// </summary>
        [Required]
        public int pieces { get; set; }
        [Required]
        public int weight { get; set; }
    }
}
