/*
 * Models an accessorial item on a work order, with a list type that holds such items. The entry
 * type and driver capability have private setters, so code outside this class sets them only
 * through the constructors. The parameterless constructor leaves both at their enum defaults.
 */
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class WorkOrderAccessorials : List<WorkOrderAccessorial>
    {
        #region Constructors
        public WorkOrderAccessorials() { }
        public WorkOrderAccessorials(IEnumerable<WorkOrderAccessorial> accessorials) : base(accessorials) { }
        #endregion constructors
    }

    public class WorkOrderAccessorial : SyradexBase
    {
        public WorkOrderAccessorial() : base() { }

        /// <summary>
        /// Sets only capability and entry type; id stays 0 and itemId, qty and the text fields stay
        /// null.
        /// </summary>
        public WorkOrderAccessorial(DriverEnums.DRIVER_CAPABILITY capability, AccessorialEnums.USER_ENTRY_TYPE entryType) : base()
        {
            this.capability = capability;
            userEntryType = entryType;
        }

        /// <summary>
        /// Fills every property at once; entryType goes to userEntryType, the only parameter whose
        /// name differs from its property.
        /// </summary>
        public WorkOrderAccessorial
        (
            int id, 
            int? itemId, 
            string description, 
            string unitOfMeasure, 
            int? qty, 
            string comment, 
            AccessorialEnums.USER_ENTRY_TYPE entryType, 
            DriverEnums.DRIVER_CAPABILITY capability, 
            string createdBy
        ) : base()
        {
            this.id = id;
            this.itemId = itemId;
            this.description = description;
            this.unitOfMeasure = unitOfMeasure;
            this.qty = qty;
            this.comment = comment;
            userEntryType = entryType;
            this.capability = capability;
            this.createdBy = createdBy;
        }

        public int id { get; set; }
        public int? itemId { get; set; }
        public string description { get; set; }
        public string unitOfMeasure { get; set; }
        public int? qty { get; set; }
        public string comment { get; set; }
        /// <summary>
        /// UserEntryType:   0 = Numeric  1 = Check Box  2 = Text  3 = Barcode  4 = Signature  5 = Component Value
        /// </summary>
        public AccessorialEnums.USER_ENTRY_TYPE userEntryType { get; private set; }
        /// <summary>
        /// Private setter: after construction only code inside this class can change the
        /// capability.
        /// </summary>
        public DriverEnums.DRIVER_CAPABILITY capability { get; private set; }
        public string createdBy { get; set; }
    }
}
