using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.MiddleTier.DataAccess.Models {
    /// <summary>
    /// Use this class for an occasional, unlogged user that requires this minute role track some info.  It is not intended to be used for persisting any data to the database
    /// </summary>
    public class AnonymousUser : UserWithStringId {

        /// <summary>
        /// 
        /// Use this class for an occasional, unlogged user that requires this minute role track some info.  It is not intended to be used for persisting any data to the database
        /// 
        /// </summary>
        public AnonymousUser() {
            // Every instance gets this same fixed id, so the id cannot tell one anonymous user
            // from another.
            strID = "anonymous";
        }

        /// <inheritdoc />
        /// <summary>
        /// Use this class for an occasional, unlogged user that requires this minute role track some info.  It is not intended to be used for persisting any data to the database
        /// </summary>
        public override string GetCreatedByUpdatedByString() {
            // Any save path that asks for the created-by/updated-by stamp fails here with a
            // DataValidationException, so an AnonymousUser has to be kept out of code that writes
            // rows.
            throw new DataValidationException("An anonymous user cannot persist data");
        }

        /// <inheritdoc />
        /// <summary>
        /// Use this class for an occasional, unlogged user that requires this minute role track some info.  It is not intended to be used for persisting any data to the database
        /// </summary>
        public override User.UserType userType => User.UserType.Anonymous;

        /// <summary>
        /// In mobile scanning we need to hide the money during on route package events. Otherwise, it is free reign.
        /// </summary>
        /// <returns>false</returns>
        public override bool CanViewDeliverBy() => false;
    }
}
