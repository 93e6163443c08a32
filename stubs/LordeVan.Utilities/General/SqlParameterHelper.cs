// Stands in for LordeVan.Utilities.General.SqlParameterHelper of the maker's utility library (not published):
// makes System.Data.SqlClient.SqlParameter objects and checks the result flags stored procedures hand back in
// output parameters. The Validate* methods are plain static methods here (RouteSortRuleService calls
// ValidateSpResult by simple name through "using static"); their extension forms are in
// LordeVan.Utilities.General.Extensions.SqlParameterExtensions.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.Utilities.General
{
    public static class SqlParameterHelper
    {
        /// <summary>An input parameter.</summary>
        public static SqlParameter createSqlParameter(string parameterName, SqlDbType dbType, object value)
        {
            return new SqlParameter(parameterName, dbType) { Value = value ?? DBNull.Value };
        }

        // int and long values (a constant 0 included) must not be taken for a ParameterDirection.
        public static SqlParameter createSqlParameter(string parameterName, SqlDbType dbType, int value)
        {
            return createSqlParameter(parameterName, dbType, (object)value);
        }

        public static SqlParameter createSqlParameter(string parameterName, SqlDbType dbType, long value)
        {
            return createSqlParameter(parameterName, dbType, (object)value);
        }

        /// <summary>An input parameter of the given size (callers name it "max").</summary>
        public static SqlParameter createSqlParameter(string parameterName, SqlDbType dbType, object value, int max)
        {
            SqlParameter parameter = createSqlParameter(parameterName, dbType, value);
            parameter.Size = max;
            return parameter;
        }

        /// <summary>An input parameter of the given size (callers name it "length").</summary>
        public static SqlParameter createSqlParameter(string parameterName, SqlDbType dbType, object value, long length)
        {
            return createSqlParameter(parameterName, dbType, value, checked((int)length));
        }

        /// <summary>A decimal input parameter of the given precision and scale.</summary>
        public static SqlParameter createSqlParameter(string parameterName, SqlDbType dbType, object value, int precision, int scale)
        {
            SqlParameter parameter = createSqlParameter(parameterName, dbType, value);
            parameter.Precision = checked((byte)precision);
            parameter.Scale = checked((byte)scale);
            return parameter;
        }

        /// <summary>The same, for callers that name the arguments nativeDBPrecisionAndScale and nativeDBScale.</summary>
        public static SqlParameter createSqlParameter(string parameterName, SqlDbType dbType, object value, byte nativeDBPrecisionAndScale, byte nativeDBScale)
        {
            return createSqlParameter(parameterName, dbType, value, (int)nativeDBPrecisionAndScale, (int)nativeDBScale);
        }

        /// <summary>An output (or input/output) parameter without a value.</summary>
        public static SqlParameter createSqlParameter(string parameterName, SqlDbType dbType, ParameterDirection direction)
        {
            return new SqlParameter(parameterName, dbType) { Direction = direction };
        }

        /// <summary>A decimal parameter of the given precision and scale and direction.</summary>
        public static SqlParameter CreateSqlParameter(string parameterName, SqlDbType dbType, int precision, int scale, ParameterDirection direction)
        {
            SqlParameter parameter = createSqlParameter(parameterName, dbType, direction);
            parameter.Precision = checked((byte)precision);
            parameter.Scale = checked((byte)scale);
            return parameter;
        }

        /// <summary>
        /// The procedure reports in a bit output parameter (RecordExists, Success) whether the record it was to
        /// work on was found: anything but true means it was not.
        /// </summary>
        /// <exception cref="EntityDoesNotExistException">the record was not found</exception>
        public static void ValidateSpResult(SqlParameter spResult, string message)
        {
            if (!IsTrue(spResult))
                throw new EntityDoesNotExistException(message);
        }

        /// <summary>
        /// The procedure reports in a bit output parameter (RecordInSync) whether the row version the caller sent
        /// still matched the stored one: anything but true means another user changed the record meanwhile.
        /// </summary>
        /// <exception cref="SyncException">the record was changed by someone else</exception>
        public static void ValidateDataSync(SqlParameter inSync, string message)
        {
            if (!IsTrue(inSync))
                throw new SyncException(message);
        }

        /// <summary>
        /// The procedure reports in an int output parameter (RowCount, Rows) how many rows it changed: none means the
        /// record was not found.
        /// </summary>
        /// <returns>the number of rows</returns>
        /// <exception cref="EntityDoesNotExistException">no row was changed</exception>
        public static int ValidateSpRowsResult(SqlParameter rowCount, string message)
        {
            object value = rowCount?.Value;
            int rows = value == null || value is DBNull ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
            ValidatePositiveRowCount(rows, message);
            return rows;
        }

        /// <exception cref="EntityDoesNotExistException">the row count is not positive</exception>
        public static void ValidatePositiveRowCount(int rowCount, string message)
        {
            if (rowCount <= 0)
                throw new EntityDoesNotExistException(message);
        }

        private static bool IsTrue(SqlParameter parameter)
        {
            object value = parameter?.Value;
            if (value == null || value is DBNull) return false;
            if (value is bool flag) return flag;
            if (value is string text) return text.Trim() == "1" || string.Equals(text.Trim(), bool.TrueString, StringComparison.OrdinalIgnoreCase);
            return Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0;
        }
    }
}
