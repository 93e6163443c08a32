/*
 * A data-only attribute that carries database mapping details: table, column, data type, length,
 * precision, scale, foreign-key table and column, and an enum type, plus three flags derived from
 * them. It declares no AttributeUsage, so the language default applies: any target, one per
 * member, inherited.
 */
using System;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.MiddleTier.Utilities
{
   
    
    public class Metadata : Attribute
	{
		public string tableName;
		public string columnName;
		public string dataType;
		public int maxLength;
		public int precision;
		public int scale;
		public string fkTableName;
		public string fkColumnName;
		public Type enumType;
        public bool isNullable = false;
        public bool isExcluded;

		public Metadata() { }
		/// <summary>
		/// Every parameter is optional. dataType, maxLength, precision, scale and isNullable can be
		/// set only through named field arguments.
		/// </summary>
		public Metadata(string tableName = null, string columnName = null, string fkTableName = null, string fkColumnName = null, Type enumType = null, bool isExcluded = false)
		{
			this.tableName = tableName; this.columnName = columnName; this.fkTableName = fkTableName;
			this.fkColumnName = fkColumnName; this.enumType = enumType; this.isExcluded = isExcluded;
		}

		/// <summary>
		/// isId is true whenever tableName is set, whatever columnName holds.
		/// </summary>
		public bool isId
		{
			get { return !tableName.IsNullOrEmpty(); }
		}

		/// <summary>
		/// isFk needs both foreign-key names to be set; if either one is empty, it is false.
		/// </summary>
		public bool isFk
		{
			get { return !fkTableName.IsNullOrEmpty() && !fkColumnName.IsNullOrEmpty(); }
		}

		public bool isEnum
		{
			get { return enumType != null; }
		}
	}
}
