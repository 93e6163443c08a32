/*
 * Declares note storage for on-demand orders: insert and update one note, select one by int pkid
 * or all notes on a nullable decimal order id, and delete one note or all of them.
 */
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices.Order
{
    public interface IOnDemandOrderNotes
    {
        void Update(OnDemandOrderNote OrderNote, User user, bool skipRowVersionCheck = false);

        int Insert(OnDemandOrderNote OrderNote, User user);

        OnDemandOrderNote Select(int pkid, User user);

        OnDemandOrderNotes SelectAllOnOrder(decimal? orderId, User user);

        int Delete(decimal? orderId, int pkid, User user);

        int DeleteAllOnOrder(decimal? orderId, User user);

    }
}
