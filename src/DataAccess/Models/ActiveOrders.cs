/*
 * Models an active order row and its typed list. Properties carry Metadata attributes naming a
 * column, and for orderId also the table plus a foreign-key table and column; DataAnnotations
 * attributes state required values and maximum string lengths. Properties without Metadata, such
 * as the audit fields, have no column name given here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ActiveOrders : SyradexList<ActiveOrder>
    {
        public ActiveOrders() { }

        public ActiveOrders(IEnumerable<ActiveOrder> activeOrders) : base(activeOrders)
        { }
    }

    public class ActiveOrder : SyradexBase
    {
        public ActiveOrder() { }

        /// <summary>
        /// Required on a non-nullable value type such as this decimal, readyTimeFrom or
        /// xtodRetransmit always passes DataAnnotations validation, because the value can never be
        /// null.
        /// </summary>
        [Metadata(columnName = "OrderID", tableName="tblActiveOrders", fkTableName="tblOrder", fkColumnName="OrderID")]
        [Required]
        [PrecisionAndScale(19, 2)]
        public decimal orderId { get; set; }

        [Metadata(columnName = "ReadyTimeFrom")]
        [Required]
        public DateTime readyTimeFrom { get; set; }

        /// <summary>
        /// nextStop gives an enum type in its Metadata but no column name, unlike its neighbours.
        /// </summary>
        [Metadata(enumType = typeof(DispatchEnums.ORDER_STOP_TYPE))]
        public DispatchEnums.ORDER_STOP_TYPE? nextStop { get; set; }

        [Metadata(columnName = "SNPPID")]
        [StringLength(7000)]
        public string snppid { get; set; }

        [Metadata(columnName = "LastSNPPStatus")]
        [StringLength(300)]
        public string lastSnppStatus { get; set; }

        [Metadata(columnName = "PickupETA")]
        public DateTime? pickupEta { get; set; }

        [Metadata(columnName = "DeliverETA")]
        public DateTime? deliverEta { get; set; }

        [Metadata(columnName = "XTODRetransmit")]
        [Required]
        public bool xtodRetransmit { get; set; }

        [Metadata(columnName = "PickupSequence")]
        public int? pickupSequence { get; set; }

        [Metadata(columnName = "DeliverySequence")]
        public int? deliverySequence { get; set; }

        /// <summary>
        /// AllowEmptyStrings=true lets an empty batchId pass Required; only null fails.
        /// </summary>
        [Metadata(columnName = "BatchID")]
        [Required(AllowEmptyStrings=true)]
        [StringLength(50)]
        public string batchId { get; set; }

        [Metadata(isExcluded = true)]
        public int? maxDriverPkid { get; set; }

        [StringLength(50)]
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }
        [StringLength(50)]
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
        public byte[] rowVersion { get; set; }
    }
}
