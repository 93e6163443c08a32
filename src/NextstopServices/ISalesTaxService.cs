/*
 * Declares listing, lookup, create, edit and remove for sales taxes. Create and Edit also need an
 * itemAssociationBypass flag with no default, so every caller must set it explicitly.
 */
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface ISalesTaxService
    {
        SalesTaxes Get(User user);
        SalesTax Get(int id, User user);

        SalesTaxes Get(System.Collections.Generic.List<int> ids, User user);

        int Create(SalesTax salesTax, User user, bool itemAssociationBypass);

        void Edit(SalesTax salesTax, User user, bool itemAssociationBypass, bool skipRowVersionCheck = false);

        int Remove(int id, User user);

        int Remove(System.Collections.Generic.List<int> ids, User user);
    }
}
