// Stands in for LordeVan.Utilities.General.dbUtility of the maker's utility library (not published), which ran
// stored procedures on the product's SQL Server. This replacement answers from a folder (the SQL Server stand-in):
// the connection string is "Data Source=<folder>" (a relative folder is taken from the application's base directory);
// the folder holds "<procedure name>.xml" per stored procedure and "nonsp.xml" for SQL text (a table named after a
// procedure answers the text that calls it, whose inline @Name='value' pairs filter as parameters do), each a DataSet written
// with DataSet.WriteXml(path, XmlWriteMode.WriteSchema). Each table of the answer keeps only the rows whose columns
// equal the call's input parameters of the same name (a table-valued parameter: whose column holds one of the
// values of the list's first column); output parameters take the value of the column of their name
// in the first row of the first table. Every call is appended as one line to "<folder>/calls.log".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using LordeVan.Utilities.General.Interfaces;

namespace LordeVan.Utilities.General
{
    public class dbUtility : IdbUtility
    {
        private const string NON_SP_FILE = "nonsp";
        private const string CALLS_LOG = "calls.log";
        private static readonly object logLock = new object();

        private readonly string connectionString;
        private readonly string folder;

        public dbUtility(string connectionString)
        {
            this.connectionString = connectionString;
            folder = FolderFromConnectionString(connectionString);
        }

        public DataSet FetchSP(string storedProcedure)
        {
            return Run(storedProcedure, storedProcedure, new List<Arg>());
        }

        public DataSet FetchSP(string storedProcedure, List<SqlParameter> parameters)
        {
            return Run(storedProcedure, storedProcedure, Args(parameters));
        }

        public DataSet FetchSP(string storedProcedure, List<Parameter> parameters)
        {
            return Run(storedProcedure, storedProcedure, Args(parameters));
        }

        public DataSet FetchNonSP(string sql)
        {
            return Run(NON_SP_FILE, sql, new List<Arg>());
        }

        public DataSet FetchNonSP(string sql, List<Parameter> parameters)
        {
            return Run(NON_SP_FILE, sql, Args(parameters));
        }

        #region stand-in

        /// <summary>A call parameter, whichever class the caller used.</summary>
        private class Arg
        {
            public string Name;
            public object Value;
            public SqlDbType Type;
            public ParameterDirection Direction;
            public SqlParameter SqlParameter;
        }

        private static List<Arg> Args(IEnumerable<SqlParameter> parameters)
        {
            return (parameters ?? Enumerable.Empty<SqlParameter>()).Where(p => p != null).Select(p => new Arg
            {
                Name = p.ParameterName,
                Value = p.Value,
                Type = p.SqlDbType,
                Direction = p.Direction,
                SqlParameter = p
            }).ToList();
        }

        private static List<Arg> Args(IEnumerable<Parameter> parameters)
        {
            return (parameters ?? Enumerable.Empty<Parameter>()).Where(p => p != null).Select(p => new Arg
            {
                Name = p.Name,
                Value = p.Value,
                Type = p.Type,
                Direction = ParameterDirection.Input
            }).ToList();
        }

        private static string FolderFromConnectionString(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString)) return null;
            var builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            object dataSource;
            if (!builder.TryGetValue("Data Source", out dataSource) || string.IsNullOrWhiteSpace(dataSource as string))
                return null;
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ((string)dataSource).Trim()));
        }

        private DataSet Run(string fileName, string command, List<Arg> args)
        {
            if (folder == null)
                throw new InvalidOperationException(string.Format("The connection string '{0}' names no Data Source folder.", connectionString));

            Log(command, args);

            DataSet answer = Load(fileName);
            if (fileName == NON_SP_FILE)
                KeepTablesForSqlText(answer, command);
            List<Arg> filters = fileName == NON_SP_FILE ? args.Concat(InlineArgs(command)).ToList() : args;
            foreach (DataTable table in answer.Tables)
                Filter(table, filters);

            DataRow first = answer.Tables.Count > 0 && answer.Tables[0].Rows.Count > 0 ? answer.Tables[0].Rows[0] : null;
            foreach (Arg arg in args.Where(a => a.SqlParameter != null && a.Direction != ParameterDirection.Input))
            {
                DataColumn column = first == null ? null : FindColumn(first.Table, arg.Name);
                if (column != null)
                    arg.SqlParameter.Value = first[column];
                else if (arg.Direction != ParameterDirection.InputOutput)
                    arg.SqlParameter.Value = DBNull.Value;
            }
            return answer;
        }

        /// <summary>SQL text calling a procedure ("name @Param='value', ...") is answered by the table of nonsp.xml named
        /// after that procedure; any other text by the tables that are not named so (Table, Table1, ...).</summary>
        private static void KeepTablesForSqlText(DataSet answer, string sql)
        {
            string called = (sql ?? string.Empty).Trim().Split(new[] { ' ', '\t', '\r', '\n' }, 2)[0];
            bool callsNamedTable = answer.Tables.Contains(called) && !IsPlainTableName(called);
            foreach (DataTable table in answer.Tables.Cast<DataTable>().ToList())
                if (callsNamedTable ? table.TableName != called : !IsPlainTableName(table.TableName))
                    answer.Tables.Remove(table);
        }

        private static bool IsPlainTableName(string name) => System.Text.RegularExpressions.Regex.IsMatch(name, @"^Table\d*$");

        /// <summary>The values SQL text gives its procedure's parameters inline (@Name='value'): they filter like parameters.</summary>
        private static IEnumerable<Arg> InlineArgs(string sql)
        {
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(sql ?? string.Empty, @"@(\w+)\s*=\s*'((?:[^']|'')*)'"))
                yield return new Arg { Name = m.Groups[1].Value, Value = m.Groups[2].Value.Replace("''", "'"), Type = SqlDbType.VarChar, Direction = ParameterDirection.Input };
        }

        private DataSet Load(string name)
        {
            var dataSet = new DataSet();
            string file = (name ?? string.Empty).Replace("[", string.Empty).Replace("]", string.Empty).Trim();
            if (file.Length == 0 || file.Length > 200 || file.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return dataSet;
            string path = Path.Combine(folder, file + ".xml");
            if (!File.Exists(path)) return dataSet;
            dataSet.ReadXml(path, XmlReadMode.ReadSchema);
            dataSet.AcceptChanges();
            return dataSet;
        }

        private static void Filter(DataTable table, List<Arg> args)
        {
            var filters = new List<Tuple<DataColumn, object>>();
            foreach (Arg arg in args)
            {
                if (arg.Direction != ParameterDirection.Input)
                    continue;
                if (arg.Type == SqlDbType.Structured || arg.Value is DataTable)
                {
                    // A table-valued parameter (an id list) filters by a column of its own name: the row is kept when
                    // the column's value is one of the values in the list's first column.
                    DataColumn listColumn = FindColumn(table, arg.Name);
                    DataTable list = arg.Value as DataTable;
                    if (listColumn != null && list != null && list.Columns.Count > 0)
                        filters.Add(Tuple.Create(listColumn, (object)list.Rows.Cast<DataRow>().Select(r => r[0]).ToList()));
                    continue;
                }
                DataColumn column = FindColumn(table, arg.Name);
                if (column != null)
                    filters.Add(Tuple.Create(column, arg.Value));
            }
            if (filters.Count == 0) return;

            foreach (DataRow row in table.Rows.Cast<DataRow>().ToList())
            {
                if (!filters.All(f => f.Item2 is List<object> values
                        ? values.Any(v => Matches(row[f.Item1], v, f.Item1.DataType))
                        : Matches(row[f.Item1], f.Item2, f.Item1.DataType)))
                    table.Rows.Remove(row);
            }
            table.AcceptChanges();
        }

        private static DataColumn FindColumn(DataTable table, string parameterName)
        {
            string name = (parameterName ?? string.Empty).TrimStart('@');
            return table.Columns.Cast<DataColumn>().FirstOrDefault(c => string.Equals(c.ColumnName, name, StringComparison.OrdinalIgnoreCase));
        }

        private static bool Matches(object cell, object value, Type columnType)
        {
            bool valueIsNull = value == null || value is DBNull;
            if (cell == null || cell is DBNull) return valueIsNull;
            if (valueIsNull) return false;

            object converted;
            try
            {
                converted = ToColumnType(value, columnType);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                return false;
            }

            if (cell is string cellText)
                return string.Equals(cellText, (string)converted, StringComparison.OrdinalIgnoreCase);
            if (cell is byte[] cellBytes)
                return converted is byte[] bytes && cellBytes.SequenceEqual(bytes);
            return cell.Equals(converted);
        }

        private static object ToColumnType(object value, Type columnType)
        {
            if (value.GetType().IsEnum)
                value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
            if (columnType.IsInstanceOfType(value))
                return value;
            if (columnType == typeof(string))
                return value is DateTime date ? date.ToString("s", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (columnType == typeof(Guid))
                return value is byte[] guidBytes ? new Guid(guidBytes) : Guid.Parse(value.ToString());
            if (columnType == typeof(TimeSpan))
                return value is DateTime time ? time.TimeOfDay : TimeSpan.Parse(value.ToString(), CultureInfo.InvariantCulture);
            if (columnType == typeof(bool) && value is string flag)
                return flag.Trim() == "1" || (flag.Trim() != "0" && bool.Parse(flag));
            if (columnType == typeof(byte[]))
                return value as byte[];
            return Convert.ChangeType(value, columnType, CultureInfo.InvariantCulture);
        }

        private void Log(string command, List<Arg> args)
        {
            var line = new StringBuilder();
            line.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
            line.Append('\t').Append(OneLine(command));
            foreach (Arg arg in args)
            {
                line.Append(' ').Append(arg.Name).Append('=');
                if (arg.Direction == ParameterDirection.Output || arg.Direction == ParameterDirection.ReturnValue)
                    line.Append("OUT");
                else
                    line.Append(Format(arg.Value));
            }
            line.Append(Environment.NewLine);

            lock (logLock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, CALLS_LOG), line.ToString());
            }
        }

        private static string Format(object value)
        {
            if (value == null || value is DBNull) return "NULL";
            if (value is string text) return "'" + OneLine(text).Replace("'", "''") + "'";
            if (value is DateTime date) return "'" + date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
            if (value is byte[] bytes) return "0x" + BitConverter.ToString(bytes).Replace("-", string.Empty);
            if (value is bool flag) return flag ? "1" : "0";
            if (value is Enum) return Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture).ToString();
            if (value is DataTable table)
                return "TABLE(" + string.Join("; ", table.Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray.Select(Format)))) + ")";
            if (value is IFormattable formattable) return formattable.ToString(null, CultureInfo.InvariantCulture);
            if (value is IEnumerable list) return "(" + string.Join(",", list.Cast<object>().Select(Format)) + ")";
            return OneLine(value.ToString());
        }

        private static string OneLine(string text)
        {
            return (text ?? string.Empty).Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');
        }

        #endregion
    }
}
