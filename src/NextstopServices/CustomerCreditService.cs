/*
 * Reads, writes and deletes a customer's credit record through stored procedures, and uses that
 * record to decide whether a new order fits under the customer's credit limit. The get, upsert and
 * delete methods run a permission check from UserAccessChecks before calling the database.
 * IsOrderWithinCreditLimit loads the customer through CustomerService. When credit limits are
 * enabled, it loads the credit record through GetCustomerCredit, which maps the single returned
 * row with CustomerCreditFromDbRow. All database access goes through the IdbUtility held in db,
 * which is built from the configured connection string or supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.NextstopServices.Exceptions;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Interfaces;
using log4net;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class CustomerCreditService : ICustomerCreditService
    {
        /// The log for this class
        private static readonly ILog _log = log4net.LogManager.GetLogger(typeof(CustomerCreditService));
        /// <summary>
        /// Set once by a constructor and used by every stored procedure call in this class.
        /// </summary>
        private IdbUtility db;
        /// <summary>
        /// Names of the stored procedures for reading, inserting or updating, and deleting one
        /// customer's credit record.
        /// </summary>
        private static readonly string SP_GET_CUSTOMER_CREDIT = "spWS_GetCustomerCredit";
        private static readonly string SP_UPSERT_CUSTOMER_CREDIT = "spWS_AddUpdateCustomerCredit";
        private static readonly string SP_DELETE_CUSTOMER_CREDIT = "spWS_DeleteCustomerCredit";

        private static ILog Log
        {
            get { return _log; }
        }

        public CustomerCreditService()
        {
            this.db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }

        /// <summary>
        /// Lets a caller supply its own IdbUtility instead of one built from
        /// BusinessLogicHelperMethods.GetConnectionString().
        /// </summary>
        public CustomerCreditService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Starts at true, so the order is allowed when the customer is not found, has
        /// enableCreditLimit off, or has no credit record; only a loaded record can turn the answer
        /// to false.
        /// </summary>
        public bool IsOrderWithinCreditLimit(int custId, decimal orderTotal, User user)
        {
            Boolean isOrderWithinCreditLimit = true;
            ICustomerService customerService = new CustomerService();
            Customer customer = customerService.GetCustomer(custId, user);
            if ((customer != null) && (customer.enableCreditLimit))
            {
                CustomerCredit customerCredit = GetCustomerCredit(user, custId);
                if (customerCredit != null)
                {
                    // The receivable balance is the sum of the four aging buckets plus amounts
                    // invoiced but not yet imported.
                    decimal arBal = (customerCredit.timeFrame0To30 + customerCredit.timeFrame31To60
                        + customerCredit.timeFrame61To90 + customerCredit.timeFrameOver90 + customerCredit.invoicedButNotImported);
                    // Example: limit 1000, buckets plus not-imported totalling 400, uninvoiced
                    // orders 100, route stops 50, contracts 0 gives 450 available; an order of 450
                    // passes because the test is >=, while 450.01 fails.
                    decimal amountAvailableForOrdering = customerCredit.creditLimit - arBal
                        - customerCredit.uninvoicedOrders - customerCredit.uninvoicedRouteStops - customerCredit.uninvoicedContracts;
                    isOrderWithinCreditLimit = (amountAvailableForOrdering >= orderTotal);
                    Log.Debug(string.Format("IsOrderWithinCreditLimit?: '{0}' for CustID '{1}' and orderTotal ${2}: {3}", isOrderWithinCreditLimit, custId, orderTotal, customerCredit.ToString()));
                }
            }
            return isOrderWithinCreditLimit;
        }

        public CustomerCredit GetCustomerCredit(User user, int custId)
        {
            // The read permission check runs before any query, so the stored procedure is only
            // reached once it returns.
            UserAccessChecks.UserCanReadCustomer(custId, user);
            CustomerCredit cc = null;
            List<Parameter> parms = new List<Parameter>() {
                new Parameter("@CustId", SqlDbType.Int, custId)
            };
            using (DataSet info = db.FetchSP(SP_GET_CUSTOMER_CREDIT, parms))
            {
                if (info.Tables[0] != null)
                {
                    // Only exactly one row is mapped; zero rows or more than one row leave the
                    // result null.
                    if (info.Tables[0].Rows != null && info.Tables[0].Rows.Count == 1)
                    {
                        cc = CustomerCreditFromDbRow(info.Tables[0].Rows[0]);
                    }
                }
            }
            return cc;
        }

        /// <summary>
        /// A null record returns 0 without touching the database; otherwise the result is whatever
        /// the procedure writes to its Res output parameter.
        /// </summary>
        public int UpsertCustomerCredit(User user, CustomerCredit cc)
        {
            int pkid = 0;
            if (cc != null)
            {
                // Both update and create permissions are checked, because the procedure may either
                // insert a new record or change an existing one.
                UserAccessChecks.UserCanUpdateCustomer(cc.custId, user);
                UserAccessChecks.UserCanCreateCustomer(cc.custId, user);
                SqlParameter res = SqlParameterHelper.createSqlParameter("Res", SqlDbType.Int, ParameterDirection.Output);
                List<SqlParameter> parms = new List<SqlParameter>() {
                    SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, cc.custId),
                    SqlParameterHelper.createSqlParameter("@CreditLimit", SqlDbType.Decimal, cc.creditLimit),
                    SqlParameterHelper.createSqlParameter("@TimeFrame0to30Days", SqlDbType.Decimal, cc.timeFrame0To30),
                    SqlParameterHelper.createSqlParameter("@TimeFrame31to60Days", SqlDbType.Decimal, cc.timeFrame31To60),
                    SqlParameterHelper.createSqlParameter("@TimeFrame61to90Days", SqlDbType.Decimal, cc.timeFrame61To90),
                    SqlParameterHelper.createSqlParameter("@TimeFrameOver90Days", SqlDbType.Decimal, cc.timeFrameOver90),
                    SqlParameterHelper.createSqlParameter("@UninvoicedOrders", SqlDbType.Decimal, cc.uninvoicedOrders),
                    SqlParameterHelper.createSqlParameter("@UninvoicedRouteStops", SqlDbType.Decimal, cc.uninvoicedRouteStops),
                    SqlParameterHelper.createSqlParameter("@UninvoicedContracts", SqlDbType.Decimal, cc.uninvoicedContracts),
                    SqlParameterHelper.createSqlParameter("@InvoicedButNotImported", SqlDbType.Decimal, cc.invoicedButNotImported),
                    SqlParameterHelper.createSqlParameter("@WarningFlag", SqlDbType.TinyInt, cc.warningFlag),
                    SqlParameterHelper.createSqlParameter("@ErrorFlag", SqlDbType.TinyInt, cc.errorFlag),
                    SqlParameterHelper.createSqlParameter("@UpdatedBy", SqlDbType.VarChar, cc.updatedBy, 50),
                    SqlParameterHelper.createSqlParameter("@ImportedBy", SqlDbType.VarChar, cc.importedBy, 50),
                    res
                };
                db.FetchSP(SP_UPSERT_CUSTOMER_CREDIT, parms);
                // The output value is read only after FetchSP has executed the procedure, since
                // that is when ADO.NET fills output parameters.
                pkid = (int)res.Value;
            }
            return pkid;
        }

        /// <summary>
        /// Returns the value the delete procedure writes to its RowCount output parameter.
        /// </summary>
        public int DeleteCustomerCredit(User user, int custId)
        {
            UserAccessChecks.UserCanDeleteCustomer(custId, user);
            SqlParameter rowcount = SqlParameterHelper.createSqlParameter("RowCount", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> parms = new List<SqlParameter>() {
                    SqlParameterHelper.createSqlParameter("@CustId", SqlDbType.Int, custId),
                    rowcount
                };
            this.db.FetchSP(SP_DELETE_CUSTOMER_CREDIT, parms);
            return (int)rowcount.Value;
        }

        /// <summary>
        /// A null row gives a null result. Non-nullable columns are cast directly, so a DBNull in
        /// any of them raises InvalidCastException.
        /// </summary>
        private static CustomerCredit CustomerCreditFromDbRow(DataRow row)
        {
            CustomerCredit cc = null;
            if (row != null)
            {
                cc = new CustomerCredit();
                cc.pkid = (int)row["PKID"];
                cc.custId = (int)row["CustID"];
                cc.creditLimit = (decimal)row["CreditLimit"];
                cc.timeFrame0To30 = (decimal)row["TimeFrame0to30Days"];
                cc.timeFrame31To60 = (decimal)row["TimeFrame31to60Days"];
                cc.timeFrame61To90 = (decimal)row["TimeFrame61to90Days"];
                cc.timeFrameOver90 = (decimal)row["TimeFrameOver90Days"];
                cc.uninvoicedOrders = (decimal)row["UninvoicedOrders"];
                cc.uninvoicedRouteStops = (decimal)row["UninvoicedRouteStops"];
                cc.uninvoicedContracts = (decimal)row["UninvoicedContracts"];
                cc.warningFlag = (byte)row["WarningFlag"];
                cc.errorFlag = (byte)row["ErrorFlag"];
                // The four audit columns may be NULL in the database and map to null instead of
                // being cast.
                cc.updatedWhen = (row["UpdatedWhen"] is DBNull) ? (DateTime?)null : (DateTime)row["UpdatedWhen"];
                cc.updatedBy = (row["UpdatedBy"] is DBNull) ? (String)null : row["UpdatedBy"].ToString();
                cc.importedWhen = (row["ImportedWhen"] is DBNull) ? (DateTime?)null : (DateTime)row["ImportedWhen"];
                cc.importedBy = (row["ImportedBy"] is DBNull) ? (String)null : row["ImportedBy"].ToString();
                cc.invoicedButNotImported = (decimal)row["InvoicedButNotImported"];
            }
            return cc;
        }
    }
}
