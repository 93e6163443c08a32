/*
 * Models a dispatch ticket header's print settings: description, font name, size, bold and italic,
 * lpi, page length and width, printer, and paper bin. Metadata maps these to
 * tblDispatchTicketHeader. A SyradexList collection and a paginated wrapper with a separate
 * totalCount go with it. Audit fields record who created or last updated each header.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.Enums;
using System.Xml.Serialization;
using System.Data.Linq.Mapping;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class DispatchTicketHeaders : SyradexList<DispatchTicketHeader>
    {
        public DispatchTicketHeaders() { }

        public DispatchTicketHeaders(IEnumerable<DispatchTicketHeader> dispatchTicketHeaders) : base(dispatchTicketHeaders) { }
    }

    public class PaginatedDispatchTicketHeaders
    {
        public DispatchTicketHeaders dispatchTicketHeaders { get; set; }
        public int totalCount { get; set; }

        public PaginatedDispatchTicketHeaders() { }
    }

    public class DispatchTicketHeader : SyradexBase
    {
        public DispatchTicketHeader() { }

        /// <summary>
        /// The id is a byte, so header ids range from 0 to 255. Required cannot reject 0.
        /// </summary>
        [Metadata(columnName = "DispatchTicketID", tableName = "tblDispatchTicketHeader")]
        [Required]
        public byte id { get; set; }

        [Metadata(columnName = "Description")]
        [StringLength(50)]
        public string description { get; set; }

        [Metadata(columnName = "FontName")]
        [StringLength(50)]
        public string fontName { get; set; }

        /// <summary>
        /// fontSize and the three decimal measures are nullable, so a header can leave them unset.
        /// fontBold and fontItalic default to false.
        /// </summary>
        [Metadata(columnName = "FontSize")]
        public int? fontSize { get; set; }

        [Metadata(columnName = "FontBold")]
        [Required]
        public bool fontBold { get; set; }

        [Metadata(columnName = "FontItalic")]
        [Required]
        public bool fontItalic { get; set; }

        [Metadata(columnName = "LPI")]
        public decimal? lpi { get; set; }

        [Metadata(columnName = "PageLength")]
        public decimal? pageLength { get; set; }

        [Metadata(columnName = "PageWidth")]
        public decimal? pageWidth { get; set; }

        [Metadata(columnName = "Printer")]
        [StringLength(50)]
        public string printer { get; set; }

        [StringLength(50)]
        public string createdBy { get; set; }

        public DateTime? createdWhen { get; set; }

        [StringLength(50)]
        public string updatedBy { get; set; }

        public DateTime? updatedWhen { get; set; }

        /// <summary>
        /// The Metadata names DISPATCH_PAPER_BIN as this column's enum type. An unset printerBin
        /// holds that enum's value 0.
        /// </summary>
        [Metadata(columnName = "PrinterBin", enumType = typeof(DispatchTicketHeaderEnums.DISPATCH_PAPER_BIN))]
        [Required]
        public DispatchTicketHeaderEnums.DISPATCH_PAPER_BIN printerBin { get; set; }
    }
}
