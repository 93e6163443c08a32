/*
 * Builds search filters keyed by an enum column and flattens them into a two-column DataTable of
 * strings. SearchRequest pairs one column with a list of values. SearchRequests collects them,
 * offers Add overloads for one value or many, and converts the whole set with ToDataTable.
 * Validate hands the list to ValidationUtility.
 */
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class SearchRequests<T> : SyradexList<SearchRequest<T>> where T : Enum
    {
        public SearchRequests() : base() { }

        public SearchRequests(System.Collections.Generic.IEnumerable<SearchRequest<T>> searchRequests) : base(searchRequests) { }

        public SearchRequests(T columnName, string searchText)
        {
            Add(new SearchRequest<T>(columnName, searchText));
        }

        /// <summary>
        /// Emits one row per value, not per request. For example, Add(Status, "A") plus Add(Zip,
        /// ["1", "2"]) yields three rows, and the column cell holds the enum member's name.
        /// </summary>
        public DataTable ToDataTable()
        {
            DataTable table = new DataTable();

            table.Columns.Add("SearchColumn", typeof(string));
            table.Columns.Add("SearchCriteria", typeof(string));

            if (this != null && this.Count > 0)
            {
                foreach (SearchRequest<T> searchRequest in this)
                {
                    foreach (var searchValue in searchRequest.searchValues)
                    {
                        DataRow row = table.NewRow();
                        row["SearchColumn"] = searchRequest.searchColumn.ToString();
                        // Null values are stored as empty strings.
                        row["SearchCriteria"] = searchValue ?? string.Empty;
                        table.Rows.Add(row);
                    }
                }
            }
            else
            {
                // An empty list still yields a single row with both columns empty, so the returned
                // table always has at least one row.
                DataRow row = table.NewRow();
                row["SearchColumn"] = string.Empty;
                row["SearchCriteria"] = string.Empty;
                table.Rows.Add(row);
            }

            return table;
        }

        public void Validate()
        {
            if (this == null) return;

            ValidationUtility.ValidateObject(this);
        }

        public void Add(T columnName, string searchText)
        {
            Add(new SearchRequest<T>(columnName, searchText));
        }

        public void Add(T columnName, System.Collections.Generic.List<string> searchText)
        {
            Add(new SearchRequest<T>(columnName, searchText));
        }
    }

    public class SearchRequest<T> : SyradexBase where T : Enum
    {
        public SearchRequest() : base() { }

        public SearchRequest(T searchColumn, string searchValue)
        {
            this.searchColumn = searchColumn;
            // Wraps the single value in a one-element list, so ToDataTable treats both
            // constructors alike.
            this.searchValues = new System.Collections.Generic.List<string> { searchValue };
        }
        public SearchRequest(T searchColumn, System.Collections.Generic.List<string> searchValues)
        {
            this.searchColumn = searchColumn;
            // Keeps the caller's list itself, not a copy, so later changes to that list show up in
            // this request.
            this.searchValues = searchValues;
        }

        [Required]
        public T searchColumn { get; set; }

        [Required]
        public System.Collections.Generic.List<string> searchValues { get; set; }
    }
}
