/*
 * One page of Addresses plus the page count. addresses starts as an empty list, not null.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class PaginatedAddresses : SyradexBase
    {
        public PaginatedAddresses()
        {
            addresses = new Addresses();
        }

        public Addresses addresses { get; set; }
        public int numPages { get; set; }
    }
}
