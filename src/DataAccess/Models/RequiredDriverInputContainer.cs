using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    /// <summary>
    /// Derives directly from List rather than SyradexList, so it gets only what List provides.
    /// </summary>
    public class RequiredDriverInputContainers : List<RequiredDriverInputContainer>
    {
        #region Constructors
        public RequiredDriverInputContainers() : base() { }
        public RequiredDriverInputContainers(IEnumerable<RequiredDriverInputContainer> rdis) : base(rdis) { }
        #endregion constructors
    }

    /// <summary>
    /// Container class for <see cref="RequiredDriverInputContainer"/> entities paginated for use by ajaxified tables.
    /// </summary>
    public class PaginatedRequiredDriverInputContainers
    {
        /// <summary>
        /// Holds only one page and is null until assigned. Page counts should come from totalCount.
        /// </summary>
        public RequiredDriverInputContainers requiredDriverInputContainers { get; set; }
        /// <summary>
        /// The total number of <see cref="RequiredDriverInputContainer"/> records returned by a query without taking memory-saving list indexes into account (e.g. full result set before indexing).
        /// </summary>
        public int totalCount { get; set; }
    }

    /// <summary>
    /// One row of tblRequiredDriverInput together with the driver inputs required for its type. On
    /// a new instance, parentId and type are at their defaults, and rowVersion is null.
    /// </summary>
    public class RequiredDriverInputContainer : SyradexBase
    {
        /// <summary>
        /// The key is a decimal with precision 19 and scale 2, per its attribute, so it should not
        /// be treated as an int anywhere it is copied.
        /// </summary>
        [Utilities.Metadata(columnName = "PKID", tableName = "tblRequiredDriverInput")]
        [Required]
        [Utilities.Attributes.PrecisionAndScale(19, 2)]
        public decimal parentId { get; set; }
        /// <summary>
        /// Indicates component type.
        /// 0 = DriverIn
        /// 1 = WenAccepted
        /// 2 = Confirmed
        /// 3 = EnRoute
        /// 4 = Arrived
        /// 5 = PickupDone
        /// 6 = DeliverDone
        /// </summary>
        [Utilities.Metadata(columnName = "Type", enumType = typeof(RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE))]
        [Required]
        public RequiredDriverInputEnums.REQUIRED_DRIVER_INPUT_TYPE type { get; set; }

        /// <summary>
        /// Timestamp of last data change.
        /// </summary>
        public byte[] rowVersion { get; set; }

        /// <summary>
        /// Not saved with the container row, so it has to be loaded separately. It starts as an
        /// empty list so callers can add inputs without a null check.
        /// </summary>
        [Utilities.Metadata(isExcluded = true)]
        public RequiredDriverInputs requiredDriverInputs { get; set; } = new RequiredDriverInputs();
    }

    /// <summary>
    /// Plain list of RequiredDriverInput. It derives from List directly, like
    /// RequiredDriverInputContainers.
    /// </summary>
    public class RequiredDriverInputs : List<RequiredDriverInput>
    {
        #region Constructors
        public RequiredDriverInputs() : base() { }
        public RequiredDriverInputs(IEnumerable<RequiredDriverInput> rdis) : base(rdis) { }
        #endregion constructors
    }

    /// <summary>
    /// A single required input. eventType and fieldType are nullable, so null means not set.
    /// updatedWhen is a string rather than a DateTime, so any parsing or formatting is up to the
    /// caller.
    /// </summary>
    public class RequiredDriverInput : SyradexBase
    {
        /// <summary>
        /// Does not call base() explicitly, but the base parameterless constructor still runs
        /// first.
        /// </summary>
        public RequiredDriverInput() { }
        /// <summary>
        /// Description of required driver input.
        /// </summary>
        public string label { get; set; }
        /// <summary>
        /// Type of required driver input.
        /// 0 = FDId
        /// 1 = POD
        /// 2 = MobileScan
        /// 3 = Signature
        /// 4 = Comment
        /// 5 = Accessorial
        /// </summary>
        public RequiredDriverInputEnums.EVENT_TYPE? eventType { get; set; }
        /// <summary>
        /// Field type of required driver input.
        /// 1 = Numeric
        /// 2 = Text
        /// 3 = Barcode
        /// 4 = Check Box
        /// 5 = Dropdown
        /// 6 = Signature
        /// </summary>
        public RequiredDriverInputEnums.FIELD_TYPE? fieldType { get; set; }

        /// <summary>
        /// The value of 'Label' in tblRequiredDriverInput.
        /// </summary>
        public string value { get; set; }

        /// <summary>
        /// Can contain multiple values deliminated by a pipe: EventTypeIDValue|FieldTypeIDValue|RegExValue
        /// </summary>
        public string regex { get; set; }

        /// <summary>
        /// The user who last updated the <see cref="RequiredDriverInputContainer"/>.
        /// </summary>
        public string updatedBy { get; set; }
        /// <summary>
        /// The date the <see cref="RequiredDriverInputContainer"/> was last updated.
        /// </summary>
        public string updatedWhen { get; set; }
    }
}
