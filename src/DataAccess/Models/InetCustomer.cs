/*
 * Pairs a Customer with an InetUser and a password; the constructor creates both objects, so
 * neither starts null.
 */
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class InetCustomer : SyradexBase
    {
        public InetCustomer()
        {
            customer = new Customer();
            inetUser = new InetUser();
        }

        public Customer customer { get; set; }

        public InetUser inetUser { get; set; }

        public string password { get; set; }
    }
}
