/*
 * Pairs a MobileUsers collection with a separate totalResults count, so the count can differ from
 * the number of users the instance carries.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class PaginatedMobileUsers : SyradexBase
    {
        public PaginatedMobileUsers()
        {
        }

        public PaginatedMobileUsers(MobileUsers users, int totalResults)
        {
            this.users = users;
            this.totalResults = totalResults;
        }

        public MobileUsers users { get; set; }
        public int totalResults { get; set; }
    }
}
