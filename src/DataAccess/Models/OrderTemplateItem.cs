/*
 * Links an order template to an item with a quantity, plus audit stamps and a rowVersion. Metadata
 * names tblOrderTemplateItems and the foreign keys into tblOrderTemplates and tblItems.
 * OrderTemplateItems is a plain List.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class OrderTemplateItems: List<OrderTemplateItem>
    {
        public OrderTemplateItems() : base() { }
        public OrderTemplateItems(IEnumerable<OrderTemplateItem> orderTemplateItems) : base(orderTemplateItems) { }
    }
    public class OrderTemplateItem : SyradexBase
    {
        public OrderTemplateItem() : base() { }
        [Metadata(columnName: "PKID", tableName: "tblOrderTemplateItems")]
        public int id { get; set; }

        [Metadata(fkTableName: "tblOrderTemplates", fkColumnName: "PKID")]
        public int templateId { get; set; }

        [Metadata(fkTableName: "tblItems", fkColumnName:"ID")]
        public int itemId { get; set; }

        /// <summary>
        /// Has no Range attribute, unlike ParcelAssignmentItem.quantity, so negative quantities are
        /// not rejected by validation here.
        /// </summary>
        public int quantity { get; set; }

        [StringLength(maximumLength: 50)]
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }

        [StringLength(maximumLength: 50)]
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }

        public byte[] rowVersion { get; set; }

    }
}
