/*
 * Describes a dashboard widget mapped to tblWidgets: a title, a color name and hex value, a data
 * string, and a WIDGET_TYPE whose Metadata names tblLkupWidgetTypes as its foreign key table.
 * columnNum and rowNum are flagged isExcluded in their Metadata, which sets them apart from the
 * column-mapped fields. Widgets collects such entries.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.Enums;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using Column = System.Data.Linq.Mapping.ColumnAttribute;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class Widgets : SyradexList<Widget>
    {
        public Widgets() { }

        public Widgets(IEnumerable<Widget> widgets) : base(widgets) { }
    }

    public class Widget : SyradexBase
    {
        public Widget() { }

        [Metadata(columnName = "ID", tableName = "tblWidgets")]
        [Required]
        public int id { get; set; }

        [Metadata(columnName = "Title")]
        [StringLength(100), Required]
        public string title { get; set; }

        [Metadata(columnName = "Type", fkTableName = "tblLkupWidgetTypes", fkColumnName = "ID", enumType = typeof(DashboardEnums.WIDGET_TYPE))]
        [Enum]
        public DashboardEnums.WIDGET_TYPE type { get; set; }

        [Metadata(columnName = "ColorName")]
        [StringLength(50)]
        public string colorName { get; set; }

        [Metadata(columnName = "ColorHex")]
        [StringLength(50)]
        public string colorHex { get; set; }

        /// <summary>
        /// No StringLength is set, so validation puts no upper bound on the length of data.
        /// </summary>
        [Metadata(columnName = "Data")]
        public string data { get; set; }

        [Metadata(isExcluded = true)]
        public int columnNum { get; set; }

        [Metadata(isExcluded = true)]
        public int rowNum { get; set; }

        /// <summary>
        /// Sets every field except id, which stays 0. It also sets columnNum and rowNum, even
        /// though they carry isExcluded.
        /// </summary>
        public Widget(string title, DashboardEnums.WIDGET_TYPE type, string colorName, string colorHex, string data, int columnNum, int rowNum)
        {
            this.title = title;
            this.type = type;
            this.colorName = colorName;
            this.colorHex = colorHex;
            this.data = data;
            this.columnNum = columnNum;
            this.rowNum = rowNum;
        }
    }
}
