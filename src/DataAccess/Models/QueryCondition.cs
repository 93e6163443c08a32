/*
 * Models one search condition stored against a query definition: a column name, an operator, a
 * value, a conjunction and a priority. The short constructor chains to the full one and fills in
 * the conjunction and the priority. QueryConditions holds a list of these conditions, built empty
 * or from a sequence.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class QueryConditions : SyradexList<QueryCondition> {
        #region Constructors

        public QueryConditions() : base() { }

        public QueryConditions(IEnumerable<QueryCondition> conditions) : base(conditions) { }

        #endregion
    }

    public class QueryCondition : SyradexBase {

        #region Constructors

        /// <summary>
        /// Leaves the strings null and the op and conjunction enums at their zero value.
        /// </summary>
        public QueryCondition() { }

        /// <summary>
        /// Chains with CONJUNCTION.NO_OP and priority 0, so new QueryCondition("Status", op, "A")
        /// yields a condition with no conjunction and priority 0.
        /// </summary>
        public QueryCondition(string column, FindEnums.OPERATOR op, string value) :
            this(column, op, value, FindEnums.CONJUNCTION.NO_OP, 0)
        { }

        public QueryCondition(
            string column, FindEnums.OPERATOR op, string value, 
            FindEnums.CONJUNCTION conjunction, int priority
        ) {
            // Always reset to 0 whatever the arguments, so the condition names no definition row
            // until queryDefinitionId is assigned.
            queryDefinitionId = 0;
            this.column = column;
            this.op = op;
            this.value = value;
            this.conjunction = conjunction;
            this.priority = priority;
        }

        #endregion

        [Metadata(columnName = "QueryDefinitionID", fkTableName = "tblQueryDefinitions", fkColumnName = "PKID")]
        [Required]
        public int queryDefinitionId { get; set; }

        [Metadata(columnName = "ColumnName")]
        [Required]
        [StringLength(50)]
        public string column { get; set; }

        [Metadata(columnName = "Operator", enumType = typeof(FindEnums.OPERATOR))]
        [Required]
        public FindEnums.OPERATOR op { get; set; }

        /// <summary>
        /// AllowEmptyStrings lets an empty value pass Required, while a null value still fails.
        /// </summary>
        [Metadata(columnName = "Value")]
        [Required(AllowEmptyStrings = true)]
        [StringLength(2000)]
        public string value { get; set; }

        /// <summary>
        /// Non-nullable and not Required, so an unset conjunction holds the enum's zero value.
        /// </summary>
        [Metadata(columnName = "Conjunction", fkTableName = "tblLkupQueryConjunctions", fkColumnName = "ConjunctionID", enumType = typeof(FindEnums.CONJUNCTION))]
        public FindEnums.CONJUNCTION conjunction { get; set; }

        [Metadata(columnName = "Priority")]
        [Required]
        public int priority { get; set; }
    }
}
