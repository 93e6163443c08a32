/*
 * Computes page counts by rounding up the total divided by the page size, taking the total either
 * directly or from a count column in a DataTable's first row.
 */
using System;
using System.Linq;
using System.Data;

using LordeVan.Utilities.Database;

namespace LordeVan.MiddleTier.Utilities
{
    public static class PagingUtility
    {
        public static int GetNumberOfPagesFromDataTable(DataTable dt, int pageSize, string overallCountColumnName)
        {
            if (pageSize == 0)
                pageSize = 1;

            int totalResult = GetTotalResultFromDataTable(dt, overallCountColumnName);
            // Adding pageSize - 1 rounds the division up: 11 results with pageSize 5 gives 15 / 5
            // = 3 pages.
            int adjustedTotal = totalResult + (pageSize - 1);

            if (adjustedTotal < 1)
                adjustedTotal = 1;

            return adjustedTotal / pageSize;
        }

        public static int GetNumberOfPagesFromTotalCount(int totalCount, int pageSize)
        {
            // Here a zero page size falls back to 5000, not 1.
            if (pageSize == 0)
                pageSize = 5000;

            int adjustedTotal = totalCount + (pageSize - 1);

            if (adjustedTotal < 1)
                adjustedTotal = 1;

            return adjustedTotal / pageSize;
        }

        public static int GetTotalResultFromDataTable(DataTable dt, string overallCountColumnName)
        {
            int totalResult = 0;

            // Only the first row is read; a missing table, column or row leaves the total at 0.
            if (dt != null
                && dt.Columns != null
                && dt.Columns.Contains(overallCountColumnName)
                && dt.Rows != null
                && dt.Rows.Count > 0
                && dt.Rows[0] != null)
                totalResult = dt.Rows[0].GetFromDB<int>(overallCountColumnName, 0);

            return totalResult;
        }
    }
}
