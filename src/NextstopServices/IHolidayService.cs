/*
 * Declares operations on holiday records keyed by int id, each on behalf of a User: get all, get
 * one, get several, insert, update, and delete one or several.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.Exceptions;
using LordeVan.MiddleTier.NextstopServices.Exceptions.DriverCapabilities;
using LordeVan.MiddleTier.NextstopServices.Exceptions.Holidays;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IHolidayService
    {
        Holidays GetAllHolidays(User user);
        Holiday GetHolidayById(int id, User user);
        /// <summary>
        /// Takes a list of int ids and returns them as one Holidays collection.
        /// </summary>
        Holidays GetHolidaysByIds(List<int> idList, User user);
        int InsertHoliday(Holiday holiday, User user);
        /// <summary>
        /// skipRowVersionCheck defaults to false, so callers opt in to skip it.
        /// </summary>
        void UpdateHoliday(Holiday holiday, User user, bool skipRowVersionCheck = false);
        int DeleteHoliday(int id, User user);
        /// <summary>
        /// The bulk form of DeleteHoliday; both forms return an int.
        /// </summary>
        int DeleteHolidaysByIds(List<int> idList, User user);
    }
}
