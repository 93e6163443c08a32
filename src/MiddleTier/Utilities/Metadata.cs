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

		public bool isId
		{
			get { return !tableName.IsNullOrEmpty(); }
		}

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
