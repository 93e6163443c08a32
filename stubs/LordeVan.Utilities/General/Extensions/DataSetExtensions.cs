// Stands in for LordeVan.Utilities.General.Extensions.DataSetExtensions of the maker's utility library (not published).
using System.Data;

namespace LordeVan.Utilities.General.Extensions
{
    public static class DataSetExtensions
    {
        /// <summary>The first table, or null when there is none.</summary>
        public static DataTable GetFirstTable(this DataSet dataSet)
        {
            return dataSet.GetNthTable(0);
        }

        /// <summary>The first row of the first table, or null when there is none.</summary>
        public static DataRow GetFirstRow(this DataSet dataSet)
        {
            DataTable table = dataSet.GetFirstTable();
            return table != null && table.Rows.Count > 0 ? table.Rows[0] : null;
        }

        /// <summary>The table at the (0-based) index, or null when there is none.</summary>
        public static DataTable GetNthTable(this DataSet dataSet, int index)
        {
            return dataSet != null && index >= 0 && index < dataSet.Tables.Count ? dataSet.Tables[index] : null;
        }
    }
}
