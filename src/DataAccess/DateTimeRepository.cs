using LordeVan.MiddleTier.BusinessLogic;
using System;

namespace LordeVan.MiddleTier.DataAccess
{
	/// <summary>
	/// Handles date and time methods with the database
	/// </summary>
	public static class DateTimeRepository
	{
		/// <summary>
		/// Returns the current date on the SQL Server
		/// </summary>
		public static DateTime? GetSyradexDate()
		{
			// The nullable result from the timezone service is passed through unchanged.
			return NextstopServices.TimezoneService.GetSyradexNow();
		}

		/// <summary>
		/// Returns the SQL Server's time zone bias
		/// </summary>
		public static int getSYRADEXTimeZoneBias()
		{
			// Each call uses a fresh data context, which is disposed as soon as the bias has been
			// read.
			using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				return dc.getSYRADEXTimeZoneBias();
			}
		}

		/// <summary>
		/// Returns the offset in minutes from GMT of a time zone written as (EST), (CDT), ... or (GMT -5)
		/// </summary>
		public static int GetOffsetFromTimeZone(string timeZone)
		{
			return DateTimeBusinessLogic.GetOffsetFromTimeZone(timeZone);
		}
	}
}
