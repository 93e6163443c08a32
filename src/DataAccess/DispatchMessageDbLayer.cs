/*
 * Looks up dispatch data for drivers and orders and records dispatch emails. Driver lookups go
 * through the driver and message format services under an elevated user, while order reads and
 * email inserts run stored procedures through the shared `db` utility. `ParseXtAddress` splits a
 * semicolon-separated address list. It sends each XTRACKING or XMOBILE address to
 * `CreateDispatchEmail` and returns the other addresses for normal delivery.
 */
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Driver;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LordeVan.MiddleTier.DataAccess
{
    public class DispatchMessageDbLayer
    {
        private const string SP_INSERT_EMAIL_FROM_DISPATCH = "spWS_InsertEmail";
        private const string SP_GET_ORDER_FOR_DISPATCH = "spWS_GetOrderForDispatch";

	    /// <summary>
	    /// Every stored procedure call in this class goes through this utility, and only the
	    /// constructors set it.
	    /// </summary>
	    public IdbUtility db { get; private set; }

        /// <summary>
        /// Chains to the injectable constructor with a `dbUtility` built from the configured
        /// connection string.
        /// </summary>
        public DispatchMessageDbLayer() : this(new dbUtility(BusinessLogic.BusinessLogicHelperMethods.GetConnectionString()))
        { }

        public DispatchMessageDbLayer(IdbUtility db)
        {
            this.db = db;
        }

		/// <summary>
		/// The primary format id wins when both are set, so if primary is null and secondary is 7,
		/// format 7 is fetched. With neither set, an empty `MessageFormat` is returned.
		/// </summary>
		public MessageFormat GetMessageFormat(int driverId)
		{			
			MessageFormat _format = new MessageFormat();

			// One elevated user is created per call and reused for both the driver and format
			// lookups.
			var user = User.CreateXdUser("GetMessageFormat").ElevatePrivilege();
			IDriverService _driverService = new DriverService();
            var driver = _driverService.Get(driverId, user);

            int? driverMessageFormatId = driver.primaryMessageFormatId ?? driver.secondaryMessageFormatId;
            
			if (driverMessageFormatId.HasValue)
			{
				IMessageFormatService _formatService = new MessageFormatService();
				_format = _formatService.Get(driverMessageFormatId.Value, user);
			}
			return _format;
		}

		public DataRow GetOrderForDispatch(decimal? orderId, int? driverId = null)
		{
            // The validation helper unwraps the nullable id into the decimal sent as @OrderID.
            decimal _orderId = ValidationUtility.GetOrderIdValueOrThrowException(orderId);

			var procParams = new List<Parameter> { new Parameter("@OrderID", SqlDbType.Decimal, _orderId) };
			// @DriverID is sent only when a driver id is given, so the procedure receives just the
			// order id otherwise.
			if (driverId.HasValue)
				procParams.Add(new Parameter("@DriverID", SqlDbType.Int, driverId));
			
			using (var ds = db.FetchSP(SP_GET_ORDER_FOR_DISPATCH, procParams))
			{
				// Returns null when the procedure gives back no dataset, otherwise the first row
				// as read by `GetFirstRow`.
				return ds != null ? ds.GetFirstRow() : null;
			}
		}

        public Models.Driver GetDriverInfo(string phone)
        {
            Models.Driver _driver = null;
            // Only numeric strings are searched, and anything else returns null.
            if (GeneralUtility.IsNumeric(phone))
            {
                IDriverService _driverService = new DriverService();
                // The phone is used as the search term on the EMAIL column, with paging arguments
                // 0 and 0.
                var _drivers = _driverService.Get(User.CreateXdUser("GetDriverInfo").ElevatePrivilege(),
                                                    DriverEnums.DRIVER_SEARCH_SORT_COLUMNS.ID, SqlEnums.SORT_ORDER.ASCENDING,
                                                    DriverEnums.DRIVER_SEARCH_SORT_COLUMNS.EMAIL, phone, 0, 0);

                if (_drivers?.drivers != null)
                {
                    // Picks the first driver whose email ends with "@xmobile", using a
                    // case-sensitive suffix match.
                    _driver = _drivers.drivers.ToList().FirstOrDefault(x => x.email.EndsWith("@xmobile"));
                }
            }
            return _driver;

        }

        public int CreateDispatchEmail(string phoneNumber, string subject, string body, string replyTo, int driverId)
        {
            var _parameters = new List<Parameter>
                    {
                        new Parameter("@Phone", SqlDbType.VarChar, phoneNumber, 50),
                        new Parameter("@Subject", SqlDbType.VarChar, subject, 200),
                        new Parameter("@Body", SqlDbType.Text, body),
                        new Parameter("@ReplyTo", SqlDbType.VarChar, replyTo, 200),
                        new Parameter("@DriverID", SqlDbType.Int, driverId)
                    };
            using (DataSet ds = db.FetchSP(SP_INSERT_EMAIL_FROM_DISPATCH, _parameters))
            {
                var firstRow = ds?.GetFirstRow();
                // The new record's id is read from the first column of the first row, and falls
                // back to 0 when there is no dataset, no row or a null value.
                return Convert.ToInt32(firstRow?[0] ?? 0);
            }
        }
        public string ParseXtAddress(string emailAddress, string subject, string body, string returnEmailAddress, int driverId)
        {
            //Checks whether each address is an xt/xmobile address or a real email address
            var _tokens = emailAddress.Split(';');
            var _destinations = string.Empty;
            foreach (string token in _tokens)
            {
                var _vals = token.Split('@');
                // Tokens without exactly one '@', including empty tokens, are passed through
                // unchanged.
                if (_vals.Length != 2)
                {
                    _destinations += token + ";";
                    continue;
                }

                // The domain is upper-cased before the comparison, so "XMobile" and "xtracking"
                // also match, and each matching address produces its own insert.
                if (_vals[1].ToUpper().Equals("XTRACKING") || _vals[1].ToUpper().Equals("XMOBILE"))
                {
                    IMessageService _messageService = new MessageService();
                    CreateDispatchEmail(_vals[0], subject, body, returnEmailAddress, driverId);
                }
                else
                    _destinations += token + ";";
            }
            return _destinations.Replace(";;", ";");
        }
    }
}
