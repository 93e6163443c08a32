/*
 * Declares label operations keyed by Guid, each on behalf of a User: a paged and searchable
 * listing, lookups by one or several ids, create, edit, and remove by one or several ids.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Exceptions.Labels;
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface ILabelService
    {
        /// <summary>
        /// With only a user given, this uses page 0, size 0, sort column ID, ASCENDING, search
        /// column ALL and an empty search string. Sort and search both use LABEL_COLUMN.
        /// </summary>
        PaginatedLabels Get(User user,
                            int pageNum = 0,
                            int pageSize = 0,
                            LabelEnums.LABEL_COLUMN? sortColumn
                                                = LabelEnums.LABEL_COLUMN.ID,
                            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
                            LabelEnums.LABEL_COLUMN? searchColumn 
                                                       = LabelEnums.LABEL_COLUMN.ALL,
                            string searchText = "");
        /// <summary>
        /// Unlike most services here, labels are keyed by Guid rather than by int.
        /// </summary>
        Label Get(Guid id, User user);
        Labels Get(List<Guid> ids,
                   User user,
                   LabelEnums.LABEL_COLUMN? sortColumn
                                    = LabelEnums.LABEL_COLUMN.ID,
                   SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);
        /// <summary>
        /// Returns the Guid of the created label, which is the key Get and Remove take.
        /// </summary>
        Guid Create(Label label, User user);
        /// <summary>
        /// skipRowVersionCheck defaults to false.
        /// </summary>
        void Edit(Label label, User user, bool skipRowVersionCheck = false);
        int Remove(Guid id, User user);
        /// <summary>
        /// Takes a list of Guids and, like the single-id form, returns an int.
        /// </summary>
        int Remove(List<Guid> ids, User user);
    }
}
