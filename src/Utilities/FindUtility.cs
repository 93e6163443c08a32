/*
 * Supplies the metadata behind the find screens: which operators and values a column accepts, the
 * .NET type behind a column, and the column-name-to-type schema of a find's result. Column and
 * operator rules live in AdditionalDataAttribute entries on enum members. The operator and value
 * rules are read once into static dictionaries, while column types are read per call through the
 * extension overload. Basic finds get their schema from fixed column lists per table. Advanced
 * finds have their SQL built, screened for prompts and blocked keywords, and described by SQL
 * Server's sp_describe_first_result_set through the shared static database utility.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.ClassObjects.Enums;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using static LordeVan.MiddleTier.Enums.FindEnums;
using static LordeVan.MiddleTier.Enums.QueryConditionEnums;
using static LordeVan.MiddleTier.Enums.QueryDefinitionEnums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using static LordeVan.Utilities.General.ClassObjects.Enums.FindEnums;
using static LordeVan.Utilities.General.SqlParameterHelper;
using static LordeVan.Utilities.General.EnumUtility;
using static LordeVan.MiddleTier.BusinessLogic.BusinessLogicHelperMethods;

namespace LordeVan.MiddleTier.Utilities
{
    public static class FindUtility
    {
        /// <summary>
        /// Shared by all calls and created once, when the class is first used, with the connection
        /// string read at that moment; only the advanced-find schema lookup uses it.
        /// </summary>
        private static LordeVan.Utilities.General.Interfaces.IdbUtility db = new LordeVan.Utilities.General.dbUtility(GetConnectionString());
        /// <summary>
        /// Built once from the enum's attributes. Every OPERATOR and VALUE member has an entry, and
        /// members without the attribute get a default-constructed one, so the indexers below
        /// always find a key.
        /// </summary>
        private static readonly Dictionary<OPERATOR, AdditionalDataAttribute> operatorInfo = GetAdditionalDataAttribute<OPERATOR>();
        private static readonly Dictionary<VALUE, AdditionalDataAttribute> valueInfo = GetAdditionalDataAttribute<VALUE>();
        /// <summary>
        /// Keys are SQL Server base type names with any length or precision suffix already
        /// stripped. A name not listed here, such as nvarchar or uniqueidentifier, is read as a
        /// string by ExtractTableSchema.
        /// </summary>
        private static readonly Dictionary<string, DATA_TYPE> dbTypeToFindEnum = new Dictionary<string, DATA_TYPE>()
        {
            { "bigint", DATA_TYPE.longExpSize32 },
            { "bit", DATA_TYPE.boolean },
            { "datetime", DATA_TYPE.dateExp },
            { "decimal", DATA_TYPE.doubleExp },
            { "float", DATA_TYPE.doubleExp },
            { "int", DATA_TYPE.longExpSize32 },
            { "money", DATA_TYPE.doubleExp },
            { "real", DATA_TYPE.doubleExp },
            { "smalldatetime", DATA_TYPE.dateExp },
            { "smallint", DATA_TYPE.longExpSize32 },
            { "smallmoney", DATA_TYPE.doubleExp },
            { "tinyint", DATA_TYPE.intExp },
            { "date", DATA_TYPE.dateExp },
            { "time", DATA_TYPE.dateExp },
            { "datetime2", DATA_TYPE.dateExp },
            { "datetimeoffset", DATA_TYPE.dateExp }
        };
        /// <summary>
        /// The format arguments are the rejected value and the parameter name.
        /// </summary>
        private const string TABLE_NOT_A_VALID_OPTION_FOR_BASIC_FIND = "{0} is not a valid option for {1}. Acceptable values are: FIND_ORDERS, FIND_ROUTE_STOPS, FIND_DRIVERS, FIND_RECURRING_ORDERS, FIND_TASKS, FIND_CUSTOMERS, FIND_ADDRESSES, FIND_CONTRACT_STOPS";
        private const string OPERATOR_NOT_VALID_FOR_TABLE_COLUMN_PAIR = "Operator {0} is not a valid option for table {1} and column {2}";
        private const string COLUMN_DOES_NOT_EXIST_IN_TABLE = "Column {0} does not exist for table {1}";
        private const string DRIVER_ID = "Driver ID";
        private const string DRIVER_PAY_CHART = "Driver Pay Chart";
        private const string OVERRIDE_PAY = "Override Pay";
        private const string SP_DESCRIBE_FIRST_RESULT_SET = "sp_describe_first_result_set";
        private const string ADVANCED_FIND_NOT_ELIGIBILE = "Advanced find not eligible for widget use. Cannot retrieve table schema from an incomplete query or a query that has multiple possible execution paths.";

        /// <summary>
        /// Lists operators as enum name to description for a column. An operator qualifies when its
        /// attribute marks it for all types or lists the column's underlying type.
        /// </summary>
        public static Dictionary<string, string> GetAvailableOperators(string tableName, string columnName)
        {
            var retVal = new Dictionary<string, string>();

            // Throws DataValidationException for an unknown table or column before any operator is
            // considered.
            var type = GetUnderlyingTypeForColumn(tableName, columnName);

            // cycle through enum values available in operator and add correct ones
            foreach (OPERATOR op in Enum.GetValues(typeof(OPERATOR)))
            {
                if (operatorInfo[op].displayForAll || operatorInfo[op].displayFor.Contains(type))
                    retVal.Add(op.ToString(), op.GetDescription());
            }

            // logic in query engine that prevents begins_with for LABELS on DBQueryEngine level
            if (type == typeof(string) && columnName == FIND_ORDERS.LABELS.ToString())
            {
                retVal.Remove(OPERATOR.BEGINS_WITH.ToString());
                retVal.Remove(OPERATOR.CONTAINS.ToString());
            }

            return retVal;
        }

        /// <summary>
        /// Lists the value keywords the UI can offer for a column and operator, keyed by enum name,
        /// with the description shown to the user as the value.
        /// </summary>
        public static Dictionary<string, string> GetAvailableValues(string tableName, string columnName, string operatorName)
        {
            var retVal = new Dictionary<string, string>();

            // Reuses the operator list, so an operator rejected for the table and column there is
            // rejected here too, with a validation error naming all three.
            var operators = GetAvailableOperators(tableName, columnName);

            if (!operators.ContainsKey(operatorName))
                throw new DataValidationException(string.Format(OPERATOR_NOT_VALID_FOR_TABLE_COLUMN_PAIR, operatorName, tableName, columnName));

            var op = !string.IsNullOrEmpty(operatorName) ? EnumUtility.Parse<OPERATOR>(operatorName) : OPERATOR.CONTAINS;

            var type = GetUnderlyingTypeForColumn(tableName, columnName);

            // cycle through enum values available in value and add correct ones

            foreach (VALUE val in Enum.GetValues(typeof(VALUE)))
            {
                if (valueInfo[val].displayForAll || valueInfo[val].displayFor.Contains(type))
                {
                    var add = val.GetDescription();

                    // For date columns, relative days get a time hint that shows which end of the
                    // day the comparison uses. For example, TODAY with LESS_OR_EQUAL shows its
                    // description plus " (23:59:59)", so that day is included; with LESS it gets "
                    // (00:00:00)", so that day is excluded. Other operators get no suffix.
                    if ((type == typeof(DateTime) || type == typeof(DateTime?)) &&
                        (val == VALUE.TODAY || val == VALUE.TOMORROW || val == VALUE.YESTERDAY)
                    )
                    {
                        if (op == OPERATOR.LESS_OR_EQUAL || op == OPERATOR.GREATER)
                            add += " (23:59:59)";
                        else if (op == OPERATOR.GREATER_OR_EQUAL || op == OPERATOR.LESS)
                            add += " (00:00:00)";
                    }

                    // Replaces the description outright with the server's current time, so this
                    // label changes on every call.
                    if ((type == typeof(DateTime) || type == typeof(DateTime?)) && val == VALUE.CURRENT_SERVER_TIME)
                        add = TimezoneService.GetServerTime().ToString("MM/dd/yyyy HH:mm:ss");

                    retVal.Add(val.ToString(), add);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Maps a table name and a column name, each parsed as an enum member name, to the
        /// correspondingType of the column's attribute. An empty table or column name, or a table
        /// with no case below, yields null.
        /// </summary>
        public static Type GetUnderlyingTypeForColumn(string tableName, string columnName)
        {
            Type retVal = null;

            var table = FIND_OPTIONS.NO_TABLE;

            try
            {
                // Any parse failure, whatever its cause, is rethrown as a validation error listing
                // the accepted table names.
                table = !string.IsNullOrEmpty(tableName) ? EnumUtility.Parse<FIND_OPTIONS>(tableName) : FIND_OPTIONS.NO_TABLE;
            }
            catch
            {
                throw new DataValidationException(string.Format(TABLE_NOT_A_VALID_OPTION_FOR_BASIC_FIND, tableName, nameof(tableName)));
            }

            if (!string.IsNullOrEmpty(columnName))
            {
                // Each case parses the column against that table's own column enum, so a column
                // name valid for one table is rejected for another.
                switch (table)
                {
                    case FIND_OPTIONS.FIND_ORDERS:
                        var ex = ValidateAndPopulateColumnName<FIND_ORDERS>(tableName, columnName);
                        retVal = GetAdditionalDataAttribute(ex).correspondingType;
                        break;
                    case FIND_OPTIONS.FIND_ADDRESSES:
                        var addr = ValidateAndPopulateColumnName<FIND_ADDRESSES>(tableName, columnName);
                        retVal = GetAdditionalDataAttribute(addr).correspondingType;
                        break;
                    case FIND_OPTIONS.FIND_CONTRACT_STOPS:
                        var cont = ValidateAndPopulateColumnName<FIND_CONTRACT_STOPS>(tableName, columnName);
                        retVal = GetAdditionalDataAttribute(cont).correspondingType;
                        break;
                    case FIND_OPTIONS.FIND_CUSTOMERS:
                        var cus = ValidateAndPopulateColumnName<FIND_CUSTOMERS>(tableName, columnName);
                        retVal = GetAdditionalDataAttribute(cus).correspondingType;
                        break;
                    case FIND_OPTIONS.FIND_DRIVERS:
                        var driv = ValidateAndPopulateColumnName<FIND_DRIVERS>(tableName, columnName);
                        retVal = GetAdditionalDataAttribute(driv).correspondingType;
                        break;
                    case FIND_OPTIONS.FIND_RECURRING_ORDERS:
                        var recc = ValidateAndPopulateColumnName<FIND_RECURRING_ORDERS>(tableName, columnName);
                        retVal = GetAdditionalDataAttribute(recc).correspondingType;
                        break;
                    case FIND_OPTIONS.FIND_ROUTE_STOPS:
                        var rout = ValidateAndPopulateColumnName<FIND_ROUTE_STOPS>(tableName, columnName);
                        retVal = GetAdditionalDataAttribute(rout).correspondingType;
                        break;
                    case FIND_OPTIONS.FIND_TASKS:
                        var task = ValidateAndPopulateColumnName<FIND_TASKS>(tableName, columnName);
                        retVal = GetAdditionalDataAttribute(task).correspondingType;
                        break;
                    default:
                        break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Checks that the column names a member of T before parsing it, so a bad name surfaces as
        /// a validation error naming the column and table rather than as a parse exception.
        /// </summary>
        private static T ValidateAndPopulateColumnName<T>(string tableName, string columnName) where T : struct, IConvertible
        {
            if (!EnumUtility.Exists<T>(columnName, false, false))
                throw new DataValidationException(string.Format(COLUMN_DOES_NOT_EXIST_IN_TABLE, columnName, tableName));

            var ret = EnumUtility.Parse<T>(columnName);

            return ret;
        }

        /// <summary>
        /// Reflects over each member of enum T through its public static field and maps it to its
        /// AdditionalDataAttribute. Members without one map to a new default attribute, so the
        /// result has exactly one entry per member.
        /// </summary>
        public static Dictionary<T, AdditionalDataAttribute> GetAdditionalDataAttribute<T>()
        {
            T[] enumValues = (T[])Enum.GetValues(typeof(T));
            Dictionary<T, AdditionalDataAttribute> retVal = new Dictionary<T, AdditionalDataAttribute>();

            foreach (var item in enumValues)
            {
                FieldInfo fi = typeof(T).GetField(item.ToString(), BindingFlags.Static | BindingFlags.Public);
                Attribute attribute = fi.GetCustomAttributes(typeof(AdditionalDataAttribute)).FirstOrDefault();
                if (attribute != null)
                {
                    AdditionalDataAttribute data = attribute as AdditionalDataAttribute;
                    retVal.Add(item, data);
                }
                else
                {
                    retVal.Add(item, new AdditionalDataAttribute());
                }
            }

            return retVal;
        }

        /// <summary>
        /// Single-member form, used as an extension method. Unlike the dictionary form, it returns
        /// null when the member has no attribute.
        /// </summary>
        public static AdditionalDataAttribute GetAdditionalDataAttribute<T>(this T enumItem)
        {
            FieldInfo fi = typeof(T).GetField(enumItem.ToString(), BindingFlags.Static | BindingFlags.Public);
            Attribute attribute = fi.GetCustomAttributes(typeof(AdditionalDataAttribute)).FirstOrDefault();
            if (attribute != null)
                return attribute as AdditionalDataAttribute;
            else
                return null;
        }

        /// <summary>
        /// True when any condition filters on the Driver ID, Driver Pay Chart or Override Pay
        /// column, matched by exact display name. A definition with no conditions gives false.
        /// </summary>
        public static bool IsOrderByDriverFind(QueryDefinition queryDefinition)
        {
            var retVal = false;

            var conditions = queryDefinition.conditions;

            if (conditions.Count > 0)
            {
                retVal = conditions.Exists(x => x.column == DRIVER_ID) ||
                         conditions.Exists(x => x.column == DRIVER_PAY_CHART) ||
                         conditions.Exists(x => x.column == OVERRIDE_PAY);
            }

            return retVal;
        }

        public static List<string> ExtractColumnNames(QueryDefinition queryDefinition)
        {
            // Returns the column names in condition order, with duplicates kept.
            var colNames = queryDefinition.conditions.Select(x => x.column).ToList();

            return colNames;
        }

        /// <summary>
        /// Flattens conditions into a five-column DataTable. The headers come from the
        /// QUERY_CONDITION_COLUMNS descriptions and the column types from their attributes. A null
        /// input gives the empty table with its columns only.
        /// </summary>
        public static DataTable ConvertQueryConditionsToDataTable(QueryConditions queryConditions)
        {
            DataTable retVal = new DataTable();
            retVal.Columns.Add(QUERY_CONDITION_COLUMNS.COLUMN_NAME.GetDescription(), QUERY_CONDITION_COLUMNS.COLUMN_NAME.GetAdditionalDataAttribute().correspondingType);
            retVal.Columns.Add(QUERY_CONDITION_COLUMNS.OPERATOR.GetDescription(), QUERY_CONDITION_COLUMNS.OPERATOR.GetAdditionalDataAttribute().correspondingType);
            retVal.Columns.Add(QUERY_CONDITION_COLUMNS.VALUE.GetDescription(), QUERY_CONDITION_COLUMNS.VALUE.GetAdditionalDataAttribute().correspondingType);
            retVal.Columns.Add(QUERY_CONDITION_COLUMNS.CONJUNCTION.GetDescription(), QUERY_CONDITION_COLUMNS.CONJUNCTION.GetAdditionalDataAttribute().correspondingType);
            retVal.Columns.Add(QUERY_CONDITION_COLUMNS.PRIORITY.GetDescription(), QUERY_CONDITION_COLUMNS.PRIORITY.GetAdditionalDataAttribute().correspondingType);

            if (queryConditions != null)
            {
                // Starts at 0 only so the variable is set; it is replaced whenever there is at
                // least one condition.
                var minimumPriority = 0;

                // The lowest priority marks the leading conditions, which have nothing before them
                // to join with.
                if (queryConditions.Count > 0)
                    minimumPriority =
                        queryConditions
                        .OrderBy(x => x.priority)
                        .Select(x => x.priority)
                        .First();

                foreach (QueryCondition cond in queryConditions)
                {
                    int? conjunction;

                    // For example, priorities 2, 3 and 5 give a minimum of 2. The priority-2 row
                    // stores null, while a priority-3 row joined with AND stores that enum's
                    // integer value. NO_OP also stores null, and every condition sharing the
                    // minimum priority gets null.
                    if (cond.conjunction == CONJUNCTION.NO_OP || cond.priority == minimumPriority)
                        conjunction = null;
                    else
                        conjunction = (int?)cond.conjunction;

                    // Values are added in the column order declared above; the operator is stored
                    // as its description, not as its enum name.
                    retVal.Rows.Add(
                        cond.column,
                        cond.op.GetDescription(),
                        cond.value,
                        conjunction,
                        cond.priority
                    );
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns column name to find data type for a find's result. Arguments and the definition
        /// object are validated first. Then the user's permission is checked: per table for basic
        /// finds, and advanced-find read access otherwise.
        /// </summary>
        public static Dictionary<string, DATA_TYPE> ExtractTableSchema(QueryDefinition queryDefinition, User user, CALLER caller)
        {
            // validations
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(queryDefinition, nameof(queryDefinition));
            ValidationUtility.ValidateObject(queryDefinition);

            if (queryDefinition.queryType == QUERY_TYPE.BASIC)
                UserAccessChecks.UserCanRunFindsForTable(user, queryDefinition.table);
            else
                UserAccessChecks.UserCanReadAdvancedFinds(user);

            Dictionary<string, DATA_TYPE> retVal = new Dictionary<string, DATA_TYPE>();

            if (queryDefinition.queryType == QUERY_TYPE.BASIC)
            {
                switch (queryDefinition.table)
                {
                    case FIND_OPTIONS.FIND_DRIVERS:
                        // Tuple Item2 becomes the display-name key and Item3 its type; a repeated
                        // Item2 in a list would throw on Add.
                        driverColumnNameTranslationsToDisplay.ForEach(x => retVal.Add(x.Item2, x.Item3));
                        break;

                    case FIND_OPTIONS.FIND_ORDERS:
                        orderColumnNameTranslationsToDisplay.ForEach(x => retVal.Add(x.Item2, x.Item3));

                        var colNames = ExtractColumnNames(queryDefinition);

                        var addDriverPay = true;
                        foreach (string col in colNames)
                        {
                            if (col == FIND_ORDERS.DRIVER_ID.GetDescription() ||
                                col == FIND_ORDERS.DRIVER_PAY_CHART.GetDescription() ||
                                col == FIND_ORDERS.OVERRIDE_PAY.GetDescription())
                                addDriverPay = false;
                        }

                        // Stays true only when no condition filters on a driver column. In that
                        // case the driver-specific columns are dropped from the schema; otherwise
                        // Driver Commission is dropped instead.
                        if (addDriverPay)
                        {
                            retVal.Remove(DRIVER_ID);
                            retVal.Remove("Driver Pay Amount");
                            retVal.Remove(DRIVER_PAY_CHART);
                        }
                        else
                        {
                            retVal.Remove("Driver Commission");
                        }

                        break;

                    case FIND_OPTIONS.FIND_ROUTE_STOPS:
                        routeStopColumnNameTranslationsToDisplay.ForEach(x => retVal.Add(x.Item2, x.Item3));
                        break;

                    case FIND_OPTIONS.FIND_ADDRESSES:
                        addressColumnNameTranslationsToDisplay.ForEach(x => retVal.Add(x.Item2, x.Item3));
                        break;

                    case FIND_OPTIONS.FIND_CONTRACT_STOPS:
                        contractStopsColumnNameTranslationsToDisplay.ForEach(x => retVal.Add(x.Item2, x.Item3));
                        break;

                    case FIND_OPTIONS.FIND_CUSTOMERS:
                        customersColumnNameTranslationsToDisplay.ForEach(x => retVal.Add(x.Item2, x.Item3));
                        break;

                    case FIND_OPTIONS.FIND_RECURRING_ORDERS:
                        recurringOrderColumnNameTranslationsToDisplay.ForEach(x => retVal.Add(x.Item2, x.Item3));
                        break;

                    case FIND_OPTIONS.FIND_TASKS:
                        tasksColumnNameTranslationsToDisplay.ForEach(x => retVal.Add(x.Item2, x.Item3));
                        break;

                    default:
                        break;
                }
            }
            else
            {
                // Advanced finds are described by SQL Server rather than by a fixed column list.
                QueryDefinitionService qs = new QueryDefinitionService();

                var isDestructive = false;

                // A leading two-character marker in either case turns off the keyword checks
                // below. Substring needs at least two characters of SQL text here.
                if (queryDefinition.sqlText.Substring(0,2) == "ÆÆ" || queryDefinition.sqlText.Substring(0, 2) == "ææ")
                    isDestructive = true;

                // The markers are stripped before the query is built. TrimStart removes any
                // leading run of those characters, not just one pair, and the lowercase form is
                // trimmed after the uppercase one.
                queryDefinition.sqlText = queryDefinition.sqlText.TrimStart("ÆÆ".ToCharArray());
                queryDefinition.sqlText = queryDefinition.sqlText.TrimStart("ææ".ToCharArray());
                // Removes every "--EXEC" occurrence, regardless of case, before the SQL is
                // assembled.
                queryDefinition.sqlText = queryDefinition.sqlText.ReplaceIgnoreCase("--EXEC", string.Empty);

                var sql = qs.CreateQuery(queryDefinition, user.ElevatePrivilege(), true);

                // Prompt placeholders leave the SQL incomplete, so sp_describe_first_result_set
                // could not describe it.
                var matches = RetrieveAdvancedFindPrompts(sql);

                if (matches.Count > 0)
                    throw new DataValidationException(ADVANCED_FIND_NOT_ELIGIBILE);

                // The shell check matches case as written, while the checks below ignore case.
                // Each check looks for the keyword followed by a space anywhere in the built SQL
                // text.
                if (sql.Contains("xp_cmdshell "))
                    throw new DataValidationException("Command Shell queries not allowed");

                // Skipped when the leading marker was present.
                if (!isDestructive)
                {
                    if (sql.ContainsIgnoreCase("drop "))
                        throw new DataValidationException("Drop queries not allowed");

                    if (sql.ContainsIgnoreCase("delete "))
                        throw new DataValidationException("Delete queries not allowed");

                    if (sql.ContainsIgnoreCase("update "))
                        throw new DataValidationException("Update queries not allowed");

                    if (sql.ContainsIgnoreCase("insert "))
                        throw new DataValidationException("Insert queries not allowed");

                    if (sql.ContainsIgnoreCase("truncate "))
                        throw new DataValidationException("Destructive queries not allowed");

                    if (sql.ContainsIgnoreCase("create "))
                        throw new DataValidationException("Create queries not allowed");
                }

                var defn = queryDefinition.definition;

                // An unnamed definition is labelled Ad-hoc Query in the header.
                if (string.IsNullOrEmpty(defn))
                    defn = "Ad-hoc Query";

                // Prepends a single-line SQL comment naming the user id, the caller, the
                // definition with "(Schema only)" and the query type. Because it is a comment, it
                // does not change the statement being described.
                sql = string.Format("-- User: {0}; Caller: {1}; Caller Saved Query: \"{2}\" ({3})",
                    user.GetIdAsString(),
                    caller.GetDescription(),
                    defn + "(Schema only)",
                    queryDefinition.queryType.GetDescription()) + Environment.NewLine + sql;

                var sqlParams = new List<SqlParameter>();
                // A size of -1 sends the text as nvarchar(max), so long queries are not cut.
                sqlParams.Add(createSqlParameter("@tsql", SqlDbType.NVarChar, sql, -1));
                
                try
                {
                    // sp_describe_first_result_set returns one row per result column, with its
                    // name, system_type_name and is_nullable, without running the query.
                    DataTable res = db.FetchSP(SP_DESCRIBE_FIRST_RESULT_SET, sqlParams).GetFirstTable();

                    foreach(DataRow row in res.Rows)
                    {
                        var colName = row.GetFromDB("name");
                        var sqlTypeName = row.GetFromDB("system_type_name");

                        // Reduces the type to its base name. decimal(18,2) and numeric(10,0) both
                        // become decimal, nvarchar(50) becomes nvarchar, and names without a
                        // bracket stay as they are.
                        if (sqlTypeName.Contains("decimal") || sqlTypeName.Contains("numeric"))
                            sqlTypeName = "decimal";
                        else if (sqlTypeName.Contains("("))
                            sqlTypeName = sqlTypeName.Substring(0, sqlTypeName.IndexOf('('));

                        // Unmapped names, such as nvarchar in the example above, fall back to
                        // stringExp.
                        var dataType = dbTypeToFindEnum.GetValueIfExists(sqlTypeName, DATA_TYPE.stringExp);

                        // A missing is_nullable value counts as not nullable.
                        var isNullable = row.GetFromDB<bool>("is_nullable") ?? false;

                        if (isNullable)
                        {
                            // Each base type is swapped for its nullable counterpart; types
                            // without one stay unchanged.
                            switch (dataType)
                            {
                                case DATA_TYPE.boolean:
                                    dataType = DATA_TYPE.nullableBoolean;
                                    break;
                                case DATA_TYPE.dateExp:
                                    dataType = DATA_TYPE.nullableDateExp;
                                    break;
                                case DATA_TYPE.doubleExp:
                                    dataType = DATA_TYPE.nullableDoubleExp;
                                    break;
                                case DATA_TYPE.intExp:
                                    dataType = DATA_TYPE.nullableIntExp;
                                    break;
                                case DATA_TYPE.longExpSize32:
                                    dataType = DATA_TYPE.nullableLongExpSize32;
                                    break;
                                case DATA_TYPE.longExpSize64:
                                    dataType = DATA_TYPE.nullableLongExpSize64;
                                    break;
                                case DATA_TYPE.stringExp:
                                    dataType = DATA_TYPE.nullableStringExp;
                                    break;
                                default:
                                    break;
                            }
                        }

                        // A repeated column name in the result throws here and, like any failure
                        // in this block, surfaces as the ineligible error.
                        retVal.Add(colName, dataType);
                    }
                }
                catch(Exception ex)
                {
                    // The original exception is kept as the inner exception.
                    throw new DataValidationException(ADVANCED_FIND_NOT_ELIGIBILE, ex);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Finds prompt placeholders in SQL text: text opened by &lt;&lt;, [[, [[[, {{ or {{{ and
        /// closed by &gt;&gt;, ]], ]]], }} or }}} on the same line. Any opener can pair with any
        /// closer, and the lazy match stops at the first closer.
        /// </summary>
        public static MatchCollection RetrieveAdvancedFindPrompts(string query)
        {
            Regex idReg = new Regex(@"((<<)|(\[\[\[?)|({{{?)).*?((>>)|(\]\]\]?)|(}}}?))");

            MatchCollection results = idReg.Matches(query);

            return results;
        }
    }
}
