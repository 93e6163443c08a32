/*
 * Declares attachment operations on behalf of a User: upsert, list by parent document, fetch one
 * by int id, and delete.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.Exceptions.DispatchTicketHeaders;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IFileService
    {
        int UpsertAttachment(Attachment attachment, User user);
        /// <summary>
        /// A parent document is named by a nullable decimal id together with its PARENT_DOC_TYPE.
        /// throwPermError defaults to true, so a caller must pass false to change that.
        /// </summary>
        SimpleAttachments ListAttachments(decimal? parentDocId, FileEnums.PARENT_DOC_TYPE parentDocType, User user, bool throwPermError = true);
        SimpleAttachments ListAttachments(List<decimal> parentDocIds, FileEnums.PARENT_DOC_TYPE parentDocType, User user, bool throwPermError = true);
        /// <summary>
        /// Takes the same inputs as the list overload, but the result is keyed by decimal parent
        /// document id, one SimpleAttachments per key.
        /// </summary>
        IDictionary<decimal, SimpleAttachments> ListAttachmentsAsDictionary(List<decimal> parentDocIds, FileEnums.PARENT_DOC_TYPE parentDocType, User user, bool throwPermError = true);
        Attachment GetAttachment(int id, User user);
        int DeleteAttachment(int id, User user);
    }
}
