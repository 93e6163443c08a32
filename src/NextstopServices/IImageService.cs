/*
 * Declares image record operations, each on behalf of a User: a paged and searchable listing,
 * lookups by one or several int ids with an optional sort, create, edit, and remove by one or
 * several ids.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Exceptions;
using LordeVan.MiddleTier.NextstopServices.Exceptions.Images;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IImageService
    {
        /// <summary>
        /// With only a user given, this uses page 0, size 0, sort column ID, ASCENDING, search
        /// column ALL and an empty search string. Both column parameters use IMAGE_SEARCH_COLUMN.
        /// </summary>
        PaginatedImages Get(User user,
                            int pageNum = 0,
                            int pageSize = 0,
                            ImageEnums.IMAGE_SEARCH_COLUMN? sortColumn
                                                = ImageEnums.IMAGE_SEARCH_COLUMN.ID,
                            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
                            ImageEnums.IMAGE_SEARCH_COLUMN? searchColumn 
                                                       = ImageEnums.IMAGE_SEARCH_COLUMN.ALL,
                            string searchText = "");
        Image Get(int id, User user);
        /// <summary>
        /// Sort column and direction are nullable, so null may be passed in place of the ID and
        /// ASCENDING defaults.
        /// </summary>
        Images Get(List<int> ids,
                   User user,
                   ImageEnums.IMAGE_SEARCH_COLUMN? sortColumn 
                                    = ImageEnums.IMAGE_SEARCH_COLUMN.ID,
                   SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);
        int Create(Image image, User user);
        /// <summary>
        /// skipRowVersionCheck defaults to false, so the check applies unless a caller opts out.
        /// </summary>
        void Edit(Image image, User user, bool skipRowVersionCheck = false);
        int Remove(int id, User user);
        /// <summary>
        /// Takes a list of ids. Like the single-id overload, it returns an int.
        /// </summary>
        int Remove(List<int> ids, User user);
    }
}
