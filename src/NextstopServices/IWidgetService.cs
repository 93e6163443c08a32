using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IWidgetService
    {
        Widgets Get(User user);

        Widget Get(int id, User user);

        Widgets Get(List<int> ids, User user);

        int Create(Widget widget, User user);

        /// <summary>
        /// Edit has no skipRowVersionCheck argument, unlike the other services.
        /// </summary>
        void Edit(Widget widget, User user);

        int Remove(int id, User user);

        int Remove(List<int> ids, User user);

        void DelUpsert(int dashboardId, Widgets requestWidgets, User user);
    }
}
