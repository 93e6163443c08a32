/*
 * Enforces the order-type rule that an order's origin or destination address must equal the
 * customer's stored local address. validate reads the restriction from the rate chart header and
 * picks the matching address from the rate parameters. A single check then loads the customer row
 * through a stored procedure and compares it with that address. A mismatch becomes a
 * DataValidationException naming which side failed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.NextstopServices.RatingServices {
    public class RateChartAddressRestrictions : IRateChartValidator {
        private LordeVan.Utilities.General.Interfaces.IdbUtility db;

        private const string SP_GET_CUSTOMER = "spWS_GetCustomer";

        /// <summary>
        /// Suffix joined after "Origin" or "Destination" to build the full validation message, e.g.
        /// "Origin address does not match customer address…".
        /// </summary>
        public static string MESSAGE = " address does not match customer address. This restriction is set in order type maintenance.";

        public RateChartAddressRestrictions() : this(new LordeVan.Utilities.General.dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        /// <summary>
        /// Throws ArgumentNullException when db is null, so later calls can use it without their
        /// own checks.
        /// </summary>
        public RateChartAddressRestrictions(LordeVan.Utilities.General.Interfaces.IdbUtility db) {
            this.db = db;

            ConstructorValidation();
        }
        private void ConstructorValidation() {
            if (this.db == null) {
                throw new ArgumentNullException("db is null");
            }
        }

        /// <summary>
        /// Only the ORIGIN and DESTINATION restrictions are checked; every other value passes
        /// without a database call. Timing is reported only when no exception is thrown, since a
        /// failed check leaves before EndWatchAndReport.
        /// </summary>
        public void validate(IBaseRateParameters parameters, RateChartOrderTypeHybrid chart) {
            System.Diagnostics.Stopwatch w = PerformanceMonitoring.PerformanceMonitorUtility.StartWatch();

            switch (chart.addressRestriction) {
                case AddressEnums.ADDRESS_RESTRICTIONS.ORIGIN:
                    AddressShouldMatchOrigin(parameters.origin, parameters.custId);
                    break;
                case AddressEnums.ADDRESS_RESTRICTIONS.DESTINATION:
                    AddressShouldMatchDestination(parameters.destination, parameters.custId);
                    break;
                default:
                    break;
            }

            PerformanceMonitoring.PerformanceMonitorUtility.EndWatchAndReport("RateChartAddressRestrictions.validate", w);
        }

        private void AddressShouldMatchOrigin(Address origin, int custId) {
            if (!CheckAddressAgainstCustLocalAddress(origin, custId)) {
                throw new DataValidationException("Origin" + RateChartAddressRestrictions.MESSAGE);
            }
        }

        private void AddressShouldMatchDestination(Address destination, int custId) {
            if (!CheckAddressAgainstCustLocalAddress(destination, custId)) {
                throw new DataValidationException("Destination" + RateChartAddressRestrictions.MESSAGE);
            }
        }

        /******************************************
         * SET THESE VARIABLES AS THE FIELD NAMES IN THE STORED PROCEDURE RETURN SET YOU EXPECT
         *******************************************/
        private bool CheckAddressAgainstCustLocalAddress(Address address, int custId) {

            // Loads the customer by CustID; only the first row of the first result table is read.
            using (DataSet ds = db.FetchSP(RateChartAddressRestrictions.SP_GET_CUSTOMER, new List<Parameter> { new Parameter("CustID", SqlDbType.Int, custId) })) {
                // A missing customer raises EntityDoesNotExistException instead of the address
                // mismatch message.
                if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0) {
                    throw ExceptionUtility.GetExceptionForLogging(new EntityDoesNotExistException(String.Format("Could not find a record for customer {0}.", custId)));
                }

                DataRow row = ds.Tables[0].Rows[0];
                // Database nulls become C# nulls so the comparison below can handle them.
                String localAddress = row["localAddress"] is DBNull ? null : (String)row["localAddress"];
                String localZip = row["LocalZip"] is DBNull ? null : (String)row["localZip"];

                // Trims and lower-cases before comparing, so " 12 Main St " equals "12 main st".
                // Null stays null, so two nulls count as equal, while null against any text does
                // not.
                Func<String, String> clean = (a) => a?.Trim().ToLower();
                Func<String, String, bool> compare = (a, b) => clean(a) == clean(b);

                // Both the street line and the zip must match; only address1 is compared, not any
                // other address line.
                return compare(localAddress, address.address1) && compare(localZip, address.zip);
            }
        }
    }
}
