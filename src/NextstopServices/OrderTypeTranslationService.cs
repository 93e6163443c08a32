using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Services.Core;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Reads and writes the translation texts of order types through stored procedures. Each public
    /// method checks the user's order type permissions before any database call.
    /// </summary>
    public class OrderTypeTranslationService : IOrderTypeTranslationService
    {
        private IdbUtility db;

        private const string SP_SELECT_BY_ID = "spWS_SelectOrderTypeTranslationsByOrderTypeId";
        private const string SP_INSERT = "spWS_InsertOrderTypeTranslation";
        private const string SP_ORDER_TYPE_TRANSLATION_EXISTS = "spWS_OrderTypeTranslationExists";
        private const string SP_REMOVE_ORDER_TYPE_TRANSLATION = "spWS_DeleteOrderTypeTranslationsByOrderTypeId";

        public OrderTypeTranslationService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        /// <summary>
        /// Accepts any IdbUtility. The parameterless constructor builds one from the configured
        /// connection string.
        /// </summary>
        public OrderTypeTranslationService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Returns the translations set for an order type. Requires the user to have read access to order types.
        /// </summary>
        /// <param name="orderTypeId">The ID of the order type we want the translations for.</param>
        /// <param name="user">The user that requires read access to order types.</param>
        /// <returns>Returns the list of the order type's translations.</returns>
        public OrderTypeTranslations Get(int orderTypeId, User user)
        {            
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(orderTypeId, nameof(orderTypeId));            
            UserAccessChecks.UserCanReadOrderTypes(user);

            List<SqlParameter> parameters = new List<SqlParameter>();
                        
            parameters.Add(SqlParameterHelper.createSqlParameter("@OrderTypeId", SqlDbType.Int, orderTypeId));

            DataTable orderTypeTranslationRows = db.FetchSP(SP_SELECT_BY_ID, parameters).GetFirstTable();

            OrderTypeTranslations orderTypeTranslation = new OrderTypeTranslations();

            // An order type with no translations yields an empty collection rather than null.
            foreach (DataRow row in orderTypeTranslationRows.Rows)
            {
                orderTypeTranslation.Add(FromDbRow(row));
            }

            return orderTypeTranslation;
        }

        /// <summary>
        /// Adds a new order type translation in the database
        /// </summary>
        /// <param name="orderTypeTranslation">The model that contains all the details regarding the new order type translation</param>
        /// <param name="user">The current user requesting to create the order type translations</param>
        public void Create(OrderTypeTranslation orderTypeTranslation, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            ValidationUtility.ValidateArgumentNonNull(orderTypeTranslation, nameof(orderTypeTranslation));
            ValidationUtility.ValidateObject(orderTypeTranslation);
            UserAccessChecks.UserCanUpdateOrderTypes(user);

            List<SqlParameter> parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@OrderTypeID", SqlDbType.Int, orderTypeTranslation.orderTypeId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Translation", SqlDbType.VarChar, orderTypeTranslation.translation, 100));

            db.FetchSP(SP_INSERT, parameters);
        }

        /// <summary>
        /// Mirrors the order type translations provided after deleting existing translations set for the corresponding order type
        /// </summary>
        /// <param name="translations">An OrderTypeTranslations model with a collection of OrderTypeTranslation that need to be set for an order type</param>
        /// <param name="orderTypeId">The ID of the order type to set the translations to</param>
        /// <param name="user">The current user requesting the UpSert</param>
        public void DelUpsert(OrderTypeTranslations translations, int orderTypeId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanUpdateOrderTypes(user);

            // Existing translations are removed before the null check. Passing null or an empty
            // collection therefore clears every translation of the order type.
            Remove(orderTypeId, user);

            if(translations.IsNullOrEmpty())
            {                                
                return;
            }

            foreach (OrderTypeTranslation translation in translations)
            {
                // Exists matches on the translation text alone. A text still stored under another
                // order type is skipped rather than inserted. A text repeated within this batch is
                // inserted once, because the first copy is found by the time the second is
                // checked.
                if(Exists(translation, user) == null)
                {
                    // The target id overwrites whatever order type id the item carried.
                    translation.orderTypeId = orderTypeId;
                    Create(translation, user);
                }
                
            }
        }

        /// <summary>
        /// Removes order type traslations for a specific order type
        /// </summary>
        /// <param name="orderTypeId">The ID of the order type to remove the translations for</param>
        /// <param name="user">The current user requesting to remove the translations</param>
        /// <returns>Returns the number of identities removed from the database</returns>
        public int Remove(int orderTypeId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanUpdateOrderTypes(user);
            
            List<SqlParameter> parameters = new List<SqlParameter>();
            // The stored procedure reports the number of deleted rows through this output
            // parameter.
            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);

            parameters.Add(rowCount);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, orderTypeId));

            db.FetchSP(SP_REMOVE_ORDER_TYPE_TRANSLATION, parameters);

            return (int)rowCount.Value;
        }

        /// <summary>
        /// Returns the id of the order type that already holds this exact translation text, or null
        /// when none does. Only read access is required.
        /// </summary>
        public int? Exists(OrderTypeTranslation orderTypeTranslation, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(orderTypeTranslation, nameof(orderTypeTranslation));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            UserAccessChecks.UserCanReadOrderTypes(user);

            List<SqlParameter> parameters = new List<SqlParameter>();
            SqlParameter orderTypeId = SqlParameterHelper.createSqlParameter("@OrderTypeId", SqlDbType.Int, ParameterDirection.Output);

            parameters.Add(SqlParameterHelper.createSqlParameter("@Translation", SqlDbType.VarChar, orderTypeTranslation.translation, 100));
            parameters.Add(orderTypeId);

            db.FetchSP(SP_ORDER_TYPE_TRANSLATION_EXISTS, parameters);

            // A DBNull output value means no order type holds the text.
            return orderTypeId.Value is DBNull ? (int?)null : (int)orderTypeId.Value;
        }

        /// <summary>
        /// Creates an OrderTypeTranslation object from the current row in a data table
        /// </summary>
        /// <param name="row">Row that contains the information about the translation (row["OrderTypeID"]...)</param>
        /// <returns>Returns a translation object that represents the current row</returns>
        private OrderTypeTranslation FromDbRow(DataRow row)
        {
            OrderTypeTranslation translation = new OrderTypeTranslation();           
            // OrderTypeID is read through .Value, so a row with a null id throws here.
            translation.orderTypeId = row.GetFromDB<int>("OrderTypeID").Value;
            translation.translation = row.GetFromDB("Translation");
            return translation;
        }
    }
}
