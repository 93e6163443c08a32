/*
 * Checks whether a booking time, given as local text for a postal code, is no more than five
 * minutes before the current time. It returns "Valid", or else the current time localized to that
 * postal code as text.
 */
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.Clients.DAL;
using LordeVan.MiddleTier.Clients.Utilities;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Interfaces;
using log4net;
using System;


namespace LordeVan.MiddleTier.NextstopServices
{
    public class OrderService
      : IOrderService
    {
        // Error message check definitions
        public const string ON_DEMAND_ORDER_COMPLETED_ERROR_MESSAGE = "OnDemand order already completed";

        private IdbUtility db;
        public OrderService()
        {
            db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }


        public string IsDateValid(string datetime, string postalcode)
        {
            DateTime bookingDateParsed = new DateTime();
            DateTime currentDateParsed = new DateTime();
            string isValid = "Valid";
            try
            {
                var utcBookingTime = TimezoneService.DelocalizeDate(DateTime.Parse(datetime), postalcode, null);
                // If delocalizing gives null, the booking stays at DateTime.MinValue and is always
                // rejected.
                if (utcBookingTime != null) bookingDateParsed = DateTime.Parse(utcBookingTime.ToString());
                var currentDate = TimezoneService.GetSyradexNow();
                currentDateParsed = DateTime.Parse(currentDate.ToString());
                // Seconds are dropped before comparing: a booking at 10:54:59 becomes 10:54, and a
                // current time of 11:00:30 becomes 11:00, minus five minutes is 10:55, so the
                // booking is rejected.
                if (bookingDateParsed.AddSeconds(-bookingDateParsed.Second) < currentDateParsed.AddSeconds(-currentDateParsed.Second).AddMinutes(-5))
                {
                    var localizedCurrenttDate = TimezoneService.LocalizeDate(DateTime.Parse(currentDateParsed.ToString()), postalcode, null);
                    if (localizedCurrenttDate != null) currentDateParsed = DateTime.Parse(localizedCurrenttDate.ToString());
                    isValid = currentDateParsed.ToString();
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message, ex);
                // Parse or timezone failures are logged, then rethrown to the caller.
                throw;
            }
            return isValid;
        }


        /// <summary>
        /// Create a Log4net object to be used to log activity within this class file.  Use this object to write log messages.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(OrderService));
    }
}
