/*
 * Declares the worker record contract: a paged search, lookups by one or several int ids, create,
 * edit and remove. It also links worker ids to Guid label ids and driver ids. The record members
 * take a User. The label and driver-id members take only ids, with no User argument.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Exceptions.HumanResources;
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IHumanResourceService
    {
        /// <summary>
        /// With only a user given, this uses page 0, size 0, sort ID ascending, search column ALL
        /// and empty search text. bypassAccessPermissionCheck stays false unless a caller sets it
        /// to true.
        /// </summary>
        PaginatedHumanResources Get(User user,
                                    int pageNum = 0,
                                    int pageSize = 0,
                                    HumanResourceEnums.HUMAN_RESOURCE_SEARCH_COLUMN? sortColumn
                                                        = HumanResourceEnums.HUMAN_RESOURCE_SEARCH_COLUMN.ID,
                                    SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
                                    HumanResourceEnums.HUMAN_RESOURCE_SEARCH_COLUMN? searchColumn 
                                                               = HumanResourceEnums.HUMAN_RESOURCE_SEARCH_COLUMN.ALL,
                                    string searchText = "",
                                    bool bypassAccessPermissionCheck = false);
        HumanResource Get(int id, User user);
        HumanResources Get(List<int> ids,
                           User user,
                           HumanResourceEnums.HUMAN_RESOURCE_SEARCH_COLUMN? sortColumn 
                                            = HumanResourceEnums.HUMAN_RESOURCE_SEARCH_COLUMN.ID,
                           SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);
        /// <summary>
        /// bypassPhotoWarning defaults to false, so a caller has to pass true to go past the photo
        /// warning.
        /// </summary>
        int Create(HumanResource humanResource, User user, bool bypassPhotoWarning = false);
        /// <summary>
        /// skipRowVersionCheck and bypassPhotoWarning both default to false, and each must be set
        /// on its own.
        /// </summary>
        void Edit(HumanResource humanResource, User user, 
                  bool skipRowVersionCheck = false, bool bypassPhotoWarning = false);
        int Remove(int id, User user);
        int Remove(List<int> ids, User user);
        
        /// <summary>
        /// Returns an int array of driver ids for one worker id, with no User passed.
        /// </summary>
        int[] GetDriverIdsForWorker(int workerId);
        List<Guid> GetLabelGuidsForWorker(int workerId);
        /// <summary>
        /// Goes the other way from GetLabelGuidsForWorker, from one label Guid to a list of worker
        /// ids.
        /// </summary>
        List<int> GetWorkersIdsForLabel(Guid labelId);
        void InsertLabelForWorker(Guid labelId, int workerId);
        /// <summary>
        /// The list overload takes several Guids for the same worker in one call.
        /// </summary>
        void InsertLabelForWorker(List<Guid> labelIds, int workerId);
        int DeleteLabelForWorker(Guid labelId, int workerId);
        /// <summary>
        /// Both delete overloads return an int. DeleteAllLabelsForWorker takes only the worker id.
        /// </summary>
        int DeleteLabelForWorker(List<Guid> labelIds, int workerId);
        int DeleteAllLabelsForWorker(int workerId);


    }
}
