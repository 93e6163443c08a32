using LordeVan.MiddleTier.BusinessLogic;
using System.Collections.Generic;
using System.Linq;

namespace LordeVan.MiddleTier.DataAccess
{
	/// <summary>
	/// Handles Localization methods with the database
	/// </summary>
	public static class LocalizationRepository
	{
		/// <summary>
		/// Retrieves the localization values of all entities and attributes
		/// </summary>
		/// <returns>The list of localization values</returns>
		public static List<spXI_GetLocalizationValuesResult> GetLocalizationValues()
		{
			using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				// Rows are copied into a list before the context is disposed, so callers can
				// enumerate them freely.
				return dc.spGetLocalizationValues().ToList();
			}
		}
	}
}
