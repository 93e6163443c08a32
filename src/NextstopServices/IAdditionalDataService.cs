using LordeVan.MiddleTier.DataAccess.Models;
using System;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// IADI Service Inteface
    /// </summary>
    public interface IAdditionalDataService
    {
        /// <summary>
        /// This method will pre-load a read-only copy of all property definitions.
        /// </summary>
        /// <param name="additionalData">Value for ADI</param>
        /// <param name="user">The calling user or process.</param>
        [Obsolete("This method is only called by order/parcel consolidation functionality and is not verified in terms of VB6 parity. Use UpsertAdditionalData() instead.")]
        void CreateReadOnlyAdditionalData(AdditionalData additionalData, User user);

        /// <summary>
        /// Gets a pkid's ADI by type.
        /// </summary>
        /// <param name="pkid">The pkid that matches on.</param>
        /// <param name="type">Type of ADI</param>
        /// <param name="user">The calling user or process.</param>
        /// <param name="bypassErrorIfNotFound">Causes it to not throw an error if the data doesn't exist.</param>
        /// <returns>The ADI for the pkid and type.</returns>
        AdditionalData GetAdditionalData(decimal pkid, AdditionalData.Type type, User user, bool bypassErrorIfNotFound = false);

        /// <summary>
        /// Gets a pkid's view-only ADI by type.
        /// </summary>
        /// <param name="pkid">The pkid that matches on.</param>
        /// <param name="type">Type of ADI</param>
        /// <param name="user">The calling user or process.</param>
        /// <returns>The ADI for the pkid and type, or null if none if it doesn't exist.</returns>
        AdditionalData GetAdditionalDataIfExists(decimal pkid, AdditionalData.Type type, User user);

        /// <summary>
        /// Inserts or Updates an ADI record and invokes the remote sync method.
        /// </summary>
        /// <param name="additionalData">Value for ADI</param>
        /// <param name="user">NS or Internet user performing the action</param>
        /// <param name="skipRowVersionCheck">Flag indicating whether or not to validate the row version on the entity.</param>
        void UpsertAdditionalData(AdditionalData additionalData, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Deletes the ADI record based on type and matching pkid.
        /// </summary>
        /// <param name="pkid">The pkid that matches on.</param>
        /// <param name="type">Type of ADI</param>
        /// <param name="user">The calling user or process.</param>
        /// <param name="skipValidation">parameter for skipping validation on delete (only to be used by NS code)</param>
        /// <returns>Count of records deleted</returns>
        int DeleteAdditionalData(decimal pkid, AdditionalData.Type type, User user, bool skipValidation = false);

        /// <summary>
        /// This method determines whether an ADI row exists given the pkId.
        /// </summary>
        /// <param name="pkid">The decimal key identifier</param>
        /// <param name="type">The type of ADI it is (currently this method is just used by order, order template and contract stop)</param>
        /// <returns>True, if an ADI row exists for the PKID; otherwise false</returns>
        bool DoesAdditionalDataExist(decimal pkid, AdditionalData.Type type);
    }
}
