/*
 * Declares how dispatch ticket headers are read and created, with a User passed to every member.
 * Reads come in four forms: all headers, a paged and searchable view, one header by byte id, and
 * several headers by a list of byte ids with an optional sort. Create returns the new header's
 * byte id.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Exceptions.DispatchTicketHeaders;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IDispatchTicketHeaderService
    {
        DispatchTicketHeaders Get(User user);
        /// <summary>
        /// With only a user given, this passes pageNum 0, pageSize 0, sort column ID, ASCENDING,
        /// search column ALL and an empty search string to the implementation.
        /// </summary>
        PaginatedDispatchTicketHeaders Get(User user,
                                           int pageNum = 0,
                                           int pageSize = 0,
                                           DispatchTicketHeaderEnums.DISPATCH_TICKET_HEADER_SEARCH_COLUMN? sortColumn 
                                                              = DispatchTicketHeaderEnums.DISPATCH_TICKET_HEADER_SEARCH_COLUMN.ID,
                                           SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
                                           DispatchTicketHeaderEnums.DISPATCH_TICKET_HEADER_SEARCH_COLUMN? searchColumn 
                                                                      = DispatchTicketHeaderEnums.DISPATCH_TICKET_HEADER_SEARCH_COLUMN.ALL,
                                           string searchText = "");
        /// <summary>
        /// Ids are bytes, so a header key can only be from 0 to 255. Create returns the same type.
        /// </summary>
        DispatchTicketHeader Get(byte id, User user);
        /// <summary>
        /// Sort column and direction are nullable, so a caller can pass null in place of the ID and
        /// ASCENDING defaults.
        /// </summary>
        DispatchTicketHeaders Get(List<byte> ids,
                                  User user,
                                  DispatchTicketHeaderEnums.DISPATCH_TICKET_HEADER_SEARCH_COLUMN? sortColumn 
                                                  = DispatchTicketHeaderEnums.DISPATCH_TICKET_HEADER_SEARCH_COLUMN.ID,
                                  SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING);
        byte Create(DispatchTicketHeader dispatchTicketHeader, User user);
    }
}
