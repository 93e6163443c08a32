/*
 * Declares customization profile operations: the usual reads, create, edit and remove, plus
 * publishing one profile by id to a list of site ids.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
	public interface ICustomizationProfileService
	{
		CustomizationProfiles Get(User user);

		CustomizationProfile Get(int id, User user);

		CustomizationProfiles Get(List<int> ids, User user);

		int Create(CustomizationProfile customizationProfile, User user);

		void Edit(CustomizationProfile customizationProfile, User user, bool skipRowVersionCheck = false);

		int Remove(int id, User user);

		int Remove(List<int> ids, User user);

		void Publish(int id, List<string> siteIds, User user);

		SiteProfiles GetSiteProfiles(User user);

		/// <summary>
		/// Site profiles are keyed by string ids, unlike the int ids of customization profiles.
		/// </summary>
		SiteProfile GetSiteProfiles(string id, User user);

		SiteProfiles GetSiteProfiles(List<string> ids, User user);
	}
}
