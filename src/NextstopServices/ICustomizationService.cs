/*
 * Declares per-user customization. Grid layouts are held as a JSON string for each PAGE_ID and can
 * be read, upserted and deleted; a separate call reads all web pages.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using static LordeVan.MiddleTier.Enums.CustomGridLayoutEnums;

namespace LordeVan.MiddleTier.NextstopServices
{
	public interface ICustomizationService
	{
		#region CustomGridLayout

		/// <summary>
		/// The layout comes back as a raw string; nothing in this signature parses it.
		/// </summary>
		string GetCustomGridLayoutById(User user, PAGE_ID pageId);

		void UpsertCustomGridLayout(User user, PAGE_ID pageId, string gridJson);

		int DeleteCustomGridLayout(User user, PAGE_ID pageId);

		#endregion CustomGridLayout

		#region WebPages

		WebPages GetAllWebPages(User user);

		#endregion WebPages
	}
}
