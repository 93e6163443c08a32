/*
 * Lists the columns of a query condition; each carries a Description name and an AdditionalData
 * attribute naming the .NET type of its value.
 */
using System;
using System.ComponentModel;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.Enums
{
    public class QueryConditionEnums
    {
        public enum QUERY_CONDITION_COLUMNS
        {
            [Description("ColumnName")]
            [AdditionalData(correspondingType = (typeof(string)))]
            COLUMN_NAME,
            [Description("Operator")]
            [AdditionalData(correspondingType = (typeof(string)))]
            OPERATOR,
            [Description("Value")]
            [AdditionalData(correspondingType = (typeof(string)))]
            VALUE,
            /// <summary>
            /// CONJUNCTION and PRIORITY are tagged Int32, while COLUMN_NAME, OPERATOR and VALUE are
            /// tagged string.
            /// </summary>
            [Description("Conjunction")]
            [AdditionalData(correspondingType = (typeof(Int32)))]
            CONJUNCTION,
            [Description("Priority")]
            [AdditionalData(correspondingType = (typeof(Int32)))]
            PRIORITY
        }
    }
}
