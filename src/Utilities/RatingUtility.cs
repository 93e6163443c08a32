using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.OpDB;
using LordeVan.Utilities;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;
using System.Collections.Concurrent;

namespace LordeVan.MiddleTier.Utilities
{
	public static class RatingUtility
	{
		public const string ZONE_INDEX_ERR_FMT = "Zone{0} is not a valid zone";

		/// <summary>
		/// Returns a 0-based index from 0 to 11. An override of 0 means no override, and a null
		/// chart set counts as 1. Example: chart 5 with no override gives 4, and override 3 gives
		/// 2. A chart set of 0 with no override throws.
		/// </summary>
		public static int GetZoneIndex(byte? chartZoneSet, byte overrideZoneSet = 0)
		{
			//Sometimes the customer may need to override the chart zone set that the system provides (this occurs with customers that are considered 'as directed')
			//To accommodate this, we can provide a third argument, representing a zone override.
			byte zoneUsage = overrideZoneSet == 0 ? chartZoneSet ?? 1 : overrideZoneSet;

			//We have this restrictive range, as opposed to the much larger range, of indices and keys being used in SQL to represent zone maps.
			//Even though the max range for these keys is a byte, we are only adding zone maps to the 'working set' if they are within 1 to 12(first docking area of SQL terms zoneix)
			if (zoneUsage < 1 || zoneUsage > 12)
				throw new DataValidationException(string.Format(ZONE_INDEX_ERR_FMT, zoneUsage)).GetExceptionForLogging();

			//Because the RateData instance has inMatrixField objects with zeros to ignore, and we now the application should only concern itself with 12 values, we need to subtract 1 and return it
			zoneUsage--;

			return zoneUsage;
		}
	}
}
