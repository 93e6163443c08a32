/*
 * Reads taxable item data through stored procedures and maps each result row into model objects.
 * Every public method runs a procedure through the shared db utility and turns the rows into
 * TaxableItem or SimplifiedItem objects with two private mappers. GetSimplifiedItems chains two
 * queries: it fetches every item id, then sends those ids back as a table-valued parameter to get
 * the id and description of each. The user argument is only checked for null and reaches no query.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.MiddleTier.BusinessLogic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class TaxableItemService : ITaxableItemService
    {
        /// <summary>
        /// Set once by a constructor and used by every query; a null utility passed in fails at the
        /// first query.
        /// </summary>
        IdbUtility db;

        //SP
        const string SP_GET_TAXABLE_ITEMS = "spWS_GetTaxableItems";
        const string SP_GET_ITEM_BY_ID = "spWS_GetItemById";
        const string SP_GET_ITEMS_BY_IDS = "spWS_GetItemByIds";
        const string SP_GET_ITEM_IDS = "spWS_GetItemIds";

        public TaxableItemService()
        {
            db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }

        public TaxableItemService(IdbUtility DbUtility)
        {
            db = DbUtility;
        }

        public TaxableItem GetItemById(int id)
        {
            TaxableItem taxableItem = null;
            List<Parameter> listParameter = new List<Parameter>() { new Parameter("@ID", SqlDbType.Int, id) };
            using (DataSet ds = db.FetchSP(SP_GET_ITEM_BY_ID, listParameter))
            {
                // Returns null when the first table has no rows; if several rows come back, only
                // the first is mapped.
                if ((ds.Tables[0].Rows != null) && (ds.Tables[0].Rows.Count > 0))
                {
                    taxableItem = TaxableItemFromDb(ds.Tables[0].Rows[0]);
                }
            }
            return taxableItem;
        }

        public List<TaxableItem> GetTaxableItems()
        {
            // Stays null rather than empty when the procedure returns no rows, so callers must
            // check for null.
            List<TaxableItem> taxableItems = null;
            using (DataSet ds = db.FetchSP(SP_GET_TAXABLE_ITEMS))
            {
                if ((ds.Tables[0].Rows != null) && (ds.Tables[0].Rows.Count > 0))
                {
                    taxableItems = new List<TaxableItem>();
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        TaxableItem taxableItem = TaxableItemFromDb(row);
                        taxableItems.Add(taxableItem);
                    }
                }
            }
            return taxableItems;
        }

        private TaxableItem TaxableItemFromDb(DataRow row)
        {
            TaxableItem taxableItem = new TaxableItem();
            // ID and IgnoreBaseDriverSplit are cast directly, so a DBNull in either column throws.
            taxableItem.id = (int)row["ID"];
            // DBNull becomes null; any other value is unboxed as byte, so the column must hold
            // that exact type or the cast throws.
            taxableItem.driverSplit = (row["DriverSplit"] is DBNull) ? null : (byte?)row["DriverSplit"];
            taxableItem.ignoreBaseDriverSplit = (bool)row["IgnoreBaseDriverSplit"];
            return taxableItem;
        }

        public SimplifiedItems GetSimplifiedItemsByIds(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            // Null was already rejected above, so this only catches an empty list and skips the
            // database call.
            if (ids.IsNullOrEmpty())
                return new SimplifiedItems();

            // Duplicates are removed so each id is sent once, e.g. [5, 5, 7] becomes [5, 7].
            ids = ids.Distinct().ToList();

            SimplifiedItems taxableItemList = new SimplifiedItems();
            List<SqlParameter> parameters = new List<SqlParameter>();
            // The ids become a one-column table named ID, passed as the structured @IDList
            // parameter.
            DataTable idListDataTable = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idListDataTable));

            DataTable taxableItemsTable = db.FetchSP(SP_GET_ITEMS_BY_IDS, parameters).GetFirstTable();
            foreach (DataRow row in taxableItemsTable.Rows)
            {
                taxableItemList.Add(SimplifiedItemFromDb(row));
            }

            return taxableItemList;
        }

        public List<int> GetSimplifiedItemIds(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            List<int> taxableItemIds = new List<int>();

            using (DataSet ds = db.FetchSP(SP_GET_ITEM_IDS))
            {
                // A null dataset or missing first table yields an empty list rather than an error.
                DataTable dataTable = (ds != null) ? ds.GetFirstTable() : null;
                if (dataTable != null)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        // Value throws if a row's ID is null.
                        taxableItemIds.Add(row.GetFromDB<int>("ID").Value);
                    }
                }
            }
            return taxableItemIds;
        }

        public SimplifiedItems GetSimplifiedItems(User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            SimplifiedItems taxableItems = new SimplifiedItems();

            List<int> itemIds = GetSimplifiedItemIds(user);
            // With no ids, the second query is skipped and the empty collection is returned.
            if (itemIds.Count > 0)
                taxableItems = GetSimplifiedItemsByIds(itemIds, user);

            return taxableItems;
        }

        private LordeVan.MiddleTier.DataAccess.Models.SimplifiedItem SimplifiedItemFromDb(DataRow row)
        {
            SimplifiedItem taxableItem = new SimplifiedItem();
            taxableItem.id = row.GetFromDB<int>("ID");
            taxableItem.description = row.GetFromDB("Description");
            return taxableItem;
        }
    }
}
