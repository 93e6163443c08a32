using System;
using System.Collections.Generic;
using System.Data;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.DataAccess.Models;
using log4net;

namespace LordeVan.MiddleTier.Utilities
{
    /// <summary>
    /// Static helpers that build or reshape DataTables. The DateTime conversion methods change the
    /// table they are given rather than returning a copy.
    /// </summary>
    public static class DataTableUtility
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(DataTableUtility));
        /// <summary>
        /// Holds both the plain and the nullable form of each type, because
        /// ExtractColumnNamesByType compares types with exact equality.
        /// </summary>
        public static List<Type> numberTypes = new List<Type>
        {
            typeof(decimal), typeof(int), typeof(long), typeof(short),
            typeof(decimal?), typeof(int?), typeof(long?), typeof(short?)
        };

        /// <summary>
        /// Returns an empty dictionary for a null row or a null or empty name list. DBNull values
        /// come back as null. A name the row lacks does not stop the loop: the exception message is
        /// stored as that key's value instead.
        /// </summary>
        public static IDictionary <string, object> GetSelectedDataFromRow(DataRow row, List<string> colNames)
        {
            IDictionary<string, object> dict = new StringKeyDictionary<object>(true);
            if (row != null && colNames != null && colNames.Count > 0)
            {
                foreach (var colName in colNames)
                {
                    try
                    {
                        // The DataRow indexer throws ArgumentException when the column is not in
                        // the table, which is what the catch below handles.
                        dict[colName] = (row[colName] is DBNull) ? null : row[colName];
                    }
                    catch (ArgumentException ae)
                    {
                        _log.Debug(ae.Message, ae);
                        dict[colName] = ae.Message;
                    }
                }//for column names
            }//if has rows

            return dict;
        }//GetSelecteDataFromRow

        /// <summary>
        /// A method for converting a list of type T to a data table.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="listToConvert"></param>
        /// <param name="columnName">The name of the column to populate in the data table</param>
        /// <returns>A data table with one table and one column name</returns>
        public static DataTable ListToDataTable<T>(this List<T> listToConvert, string columnName = "ID")
        {
            //if the temp list is empty just initialize it here so 
            //we can make the datatable without nulls
            if (listToConvert == null) listToConvert = new List<T>();

            var table = new DataTable();
            // One column, named columnName and typed as T. Each list item becomes one row, so a
            // null or empty list gives the column with no rows.
            table.Columns.Add(columnName, typeof(T));
            foreach (var item in listToConvert)
            {
                table.Rows.Add(item);
            }

            return table;
        }

        /// <summary>
        /// A method for converting a SearchRequest class instance into a usable data table, which we can 
        /// then use to pass down into the data layer.
        /// </summary>
        /// <typeparam name="T">an enum type</typeparam>
        /// <param name="searchRequests">SearchRequests<T></param>
        /// <returns>DataTable</returns>
        public static DataTable SearchRequestsToDataTable<T>(SearchRequests<T> searchRequests) where T : Enum
        {
            //if the temp list is empty just initialize it here so 
            //we can make the datatable without nulls
            if (searchRequests == null) searchRequests = new SearchRequests<T>();

            var table = searchRequests.ToDataTable();

            return table;
        }

        /// <summary>
        /// A method to convert a datatable's DateTime columns into strings for JSON consumers
        /// </summary>
        /// <param name="dt"></param>
        public static void ConvertDateTimesToStringsColumnMajor(DataTable dt) => ConvertDateTimesToStringsColumnMajor(dt, null);

        /// <summary>
        /// A method for converting DateTime DataColumns to string datatypes for JSON consumption.
        /// Goes COLUMN-MAJOR so this will always be fast.
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dateOnlyColumns">The column names which should be converted to a date only.</param>
        public static void ConvertDateTimesToStringsColumnMajor(DataTable dt, List<string> dateOnlyColumns)
        {
            //IMPLEMENTED COLUMN-MAJOR SINCE TYPICALLY LESS EXIST THAN ROWS.  Handle Zero Column DataTables
            //if dateOnlyColumns is not null, but still supplied in the function, then convert those columns

            if (dateOnlyColumns == null) dateOnlyColumns = new List<string>();

            // Null, zero-column and zero-row tables are left as they are, so DateTime columns keep
            // their type when there are no rows.
            if (dt != null && dt.Columns.Count > 0 && dt.Rows.Count > 0)
            {
                List<DataColumn> selectedColumns = new List<DataColumn>();

                // Only columns typed exactly DateTime are collected. They are collected first
                // because the columns collection is changed later, and changing it inside this
                // foreach would throw.
                foreach (DataColumn dc in dt.Columns)
                    if (dc.DataType == typeof(DateTime))
                        selectedColumns.Add(dc);

                //This prevents us from the C# warning "Access to modified closure"
                //We are iterating through the rows creating a new column, then replacing the old column.
                selectedColumns.ForEach(col =>
                {
                    string old_Column_Name = col.ColumnName;
                    // The table must not already have a column named "<name>_new", or Add throws
                    // DuplicateNameException.
                    DataColumn dataColumn = new DataColumn(old_Column_Name + "_new", typeof(string));
                    bool dateOnlyCol = false;
                    if (dateOnlyColumns.Exists( x => x == old_Column_Name ))
                        dateOnlyCol = true;

                    // Inserting at the old ordinal pushes the old column one place right, so after
                    // it is removed the string column keeps the original position.
                    var pos = dt.Columns[old_Column_Name].Ordinal;
                    dt.Columns.Add(dataColumn);
                    dataColumn.SetOrdinal(pos);
                    foreach (DataRow row in dt.Rows)
                    {
                        if( dateOnlyCol )
                            row[dataColumn.ColumnName] = row[old_Column_Name].ToString().Split( ' ' )[0];
                        else
                            row[dataColumn.ColumnName] = row[old_Column_Name].ToString();
                    }

                    dt.Columns.Remove(old_Column_Name);
                    // The rename can only happen after the old column is removed, because until
                    // then the name is taken.
                    dataColumn.ColumnName = old_Column_Name;
                });
            }

            return;
        }

        /// <summary>
        /// A method for converting a datatable's DateTime columns into strings for JSON consumers
        /// </summary>
        /// <param name="dt"></param>
        public static void ConvertDateTimesToStringsRowMajor(DataTable dt)
        {
            //IMPLEMENTED ROW-MAJOR TO SPEED UP OPERATION AS MUCH AS POSSIBLE  Handle Zero Column DataTables.
            if (dt != null && dt.Columns.Count > 0 && dt.Rows.Count > 0)
            {
                // Same result as the column-major version, done in three passes: add every string
                // column, fill row by row, then remove and rename.
                List<DataColumn> selectedColumns = new List<DataColumn>();

                foreach (DataColumn dc in dt.Columns)
                    if (dc.DataType == typeof(DateTime))
                        selectedColumns.Add(dc);

                //we need to pre-create all of the column space, because it does not fly well
                //when we are appending VERY large amounts of data in the middle of a data table's data
                //stream.
                foreach (DataColumn col in selectedColumns)
                {
                    string old_Column_Name = col.ColumnName;
                    DataColumn dataColumn = new DataColumn(old_Column_Name + "_new", typeof(string));

                    var pos = dt.Columns[old_Column_Name].Ordinal;
                    dt.Columns.Add(dataColumn);
                    dataColumn.SetOrdinal(pos);
                }

                foreach (DataRow dr in dt.Rows)
                {
                    //This prevents us from the C# warning "Access to modified closure"
                    //We are iterating through the rows creating a new column, then replacing the old column.
                    selectedColumns.ForEach(col =>
                    {
                        string old_Column_Name = col.ColumnName;
                        // A DBNull cell becomes an empty string.
                        dr[old_Column_Name + "_new"] = dr[old_Column_Name].ToString();
                    });//for each column

                }

                selectedColumns.ForEach(col =>
                {
                    string old_Column_Name = col.ColumnName;
                    dt.Columns.Remove(old_Column_Name);
                    dt.Columns[old_Column_Name + "_new"].ColumnName = old_Column_Name;
                });
            }

            return;
        }

        //Column-Wide method for getting all column names with a particular type.  Handle Zero Column DataTables.
        public static List<string> ExtractColumnNamesByType(DataTable dt, List<Type> types)
        {
            var result = new List<string>();

            // Returns an empty list when the table has no rows, even if some columns match.
            if (dt != null && dt.Columns.Count > 0 && dt.Rows.Count > 0)
            {
                foreach (DataColumn col in dt.Columns)
                    if (types.Exists(T => T == col.DataType))
                        result.Add(col.ColumnName);

            }

            return result;
        }
    }
}
