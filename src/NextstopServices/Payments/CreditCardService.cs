/*
 * Stores and reads tokenized credit card authorizations for a customer through two stored
 * procedures. Both run on an IdbUtility that the default constructor builds from the
 * business-logic connection string, or that a caller supplies. InsertCreditCardAuth checks that
 * the user may read the customer, and may update the order when an existing order is given. It
 * then sends only the optional values that were supplied and returns the key the procedure
 * reports. GetCreditCardsByCustId maps each row of the first result table through FromDbRow into a
 * CreditCards list, which stays empty when nothing comes back.
 */
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.Payments.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.PaymentProcessing;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace LordeVan.MiddleTier.NextstopServices.Payments
{
    public class CreditCardService : ICreditCardService
    {
        // interfaces
        IdbUtility db;

        //stored procs
        private const string SP_INSERT_CREDIT_CARD = "spWS_InsertCreditCard";
        private const string SP_GET_CREDIT_CARDS_BY_CUST_ID = "spWS_GetCreditCardsForCustomer";

        private static readonly ILog _log = LogManager.GetLogger(typeof(CreditCardService));
        private static ILog Log
        {
            get
            {
                return _log;
            }
        }

        public CreditCardService()
        {
            db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }
        /// <summary>
        /// Uses the given IdbUtility instead of building one; every query in this class goes
        /// through it.
        /// </summary>
        public CreditCardService(IdbUtility db)
        {
            this.db = db;
        }

        public int? InsertCreditCardAuth(int custId, User user, CreditCardDTO ccAuth, decimal? orderId = null, string prevTokenId = null, DateTime? dateLastAuthorized = default(DateTime?), bool isNewOrder = false)
        {
            UserAccessChecks.UserCanReadCustomer(custId, user);

            int? pkid = null;

            List<SqlParameter> parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("@TokenID", SqlDbType.VarChar, ccAuth.Token, 20));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, (int?)custId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LastFour", SqlDbType.VarChar, ccAuth.LastFour, 4));
            parameters.Add(SqlParameterHelper.createSqlParameter("@CardDescription", SqlDbType.VarChar, ccAuth.CardDescription, 50));
            // Every insert sends CreditCardType.UNKNOWN as the card type, whatever card ccAuth
            // describes.
            parameters.Add(SqlParameterHelper.createSqlParameter("@CardType", SqlDbType.Int, (int?)CreditCardType.UNKNOWN));
            if (orderId.HasValue)
            {
                // For a new order the update check is skipped, so a caller passing isNewOrder true
                // relies only on the customer read check above.
                if(!isNewOrder) UserAccessChecks.UserCanUpdateOrder(orderId, user);
                parameters.Add(SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, orderId, 19, 2));
            }
            // The optional parameters are added only when supplied, so absent values are left out
            // of the call entirely rather than sent as null.
            if (prevTokenId != null)
                parameters.Add(SqlParameterHelper.createSqlParameter("@PrevTokenID", SqlDbType.VarChar, prevTokenId, 20));
            if (dateLastAuthorized != null)
                parameters.Add(SqlParameterHelper.createSqlParameter("@DateLastAuthorized", SqlDbType.DateTime, dateLastAuthorized));

            using (DataSet ds = db.FetchSP(SP_INSERT_CREDIT_CARD, parameters))
            {
                DataRow row = ds?.GetFirstRow();
                if (row != null)
                    pkid = ((int)row["PKID"] == -1 ? null : (int?)row["PKID"]);
            }

            return pkid;
        }

        public CreditCards GetCreditCardsByCustId(User user, int custId)
        {
            UserAccessChecks.UserCanReadCustomer(custId, user);
            CreditCards cards = new CreditCards();

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, (int?)custId));

            using (DataSet ds = db.FetchSP(SP_GET_CREDIT_CARDS_BY_CUST_ID, parameters))
            {
                DataTable data = ds?.GetFirstTable();
                if(data != null && data.Rows != null && data.Rows.Count > 0)
                {
                    foreach(DataRow row in data.Rows)
                    {
                        CreditCard c = FromDbRow(row);
                        cards.Add(c);
                    }
                }
            }

            return cards;
        }

        /// <summary>
        /// Maps one row to a CreditCard. CreditCardID, TokenID, CustID and DateLastAuthorized are
        /// read directly, while LastFour, CardDescription and CardType become null when the column
        /// holds DBNull. A null row gives null.
        /// </summary>
        private static CreditCard FromDbRow(DataRow row)
        {
            CreditCard creditCard = null;
            if (row != null)
            {
                creditCard = new CreditCard()
                {
                    pkid = (int)row["CreditCardID"],
                    tokenId = row["TokenID"].ToString(),
                    custId = (int)row["CustID"],
                    dateLastAuthorized = (DateTime)row["DateLastAuthorized"],

                    lastFour = row["LastFour"] is DBNull ? null : row["LastFour"].ToString(),
                    description = row["CardDescription"] is DBNull ? null : row["CardDescription"].ToString(),
                    type = row["CardType"] is DBNull ? null : (int?)row["CardType"]
                };
            }
            return creditCard;
        }
    }
}
