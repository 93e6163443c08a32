using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models {
    /// <summary>
    /// Coarse grained CRUD permission representation for a user.
    /// </summary>
    public sealed class UserAccessPermissions : SyradexBase {
        /// <summary>
        /// Primary constructor.
        /// </summary>
        public UserAccessPermissions(bool canCreate, bool canRead, bool canUpdate, bool canDelete = false, bool? canList = null, string message = null) {
            // The four CRUD flags are stored as given. Delete defaults to false, so a
            // three-argument construction such as (false, true, true) never grants delete.
            this.canCreate = canCreate;
            this.canRead = canRead;
            this.canUpdate = canUpdate;
            this.canDelete = canDelete;
            // When canList is not supplied it mirrors canRead. Every factory except GetListOnly
            // therefore has canList equal to canRead and canListButNotRead false. Example: (false,
            // false, false, false, true) gives canList true and canRead false.
            this.canList = canList ?? canRead;
            // Null unless a message is passed; none of the factories here set one.
            this.message = message;
        }

        /// <summary>
        /// Boolean representing whether user has create privilege.
        /// </summary>
        public bool canCreate { get; private set; }

        /// <summary>
        /// Boolean representing whether user has read privilege
        /// </summary>
        public bool canRead { get; private set; }

        /// <summary>
        /// Boolean representing whether user has update privilege.
        /// </summary>
        public bool canUpdate { get; private set; }

        /// <summary>
        /// Boolean representing whether user has delete privilege.
        /// </summary>
        public bool canDelete { get; private set; }

        /// <summary>
        /// Boolean representing the ability for a user to list a resource when they might not have explicit <see cref="canRead"/> permission
        /// </summary>
        public bool canList { get; private set; }

        /// <summary>
        /// Holder of optional message.
        /// </summary>
        public string message { get; private set; }

        /// <summary>
        /// True when user can list and not read, meaning that a user can select rows just to modify and save.
        /// </summary>
        public bool canListButNotRead => canList && !canRead;

        /// <summary>
        /// Cannot list or read, so back off.
        /// </summary>
        public bool cannotListOrRead => !canList && !canRead;

        /// <summary>
        /// Factory to retrieve all allowed permissions.
        /// </summary>
        public static UserAccessPermissions GetAllAllowed() => new UserAccessPermissions(true, true, true, true);

        /// <summary>
        /// Factory to retrieve all forbidden
        /// </summary>
        public static UserAccessPermissions GetAllForbidden() => new UserAccessPermissions(false, false, false, false);

        /// <summary>
        /// Factory to retrieve read only (no list)
        /// </summary>
        public static UserAccessPermissions GetReadOnly() => new UserAccessPermissions(false, true, false, false);

        /// <summary>
        /// Factory to retrieve list-only (no read). This means you can interact with a list of things, but you can't get the detail, can't create, modify, or delete. This is useful for, for example, the drivers page. You shouldn't see any customer info, just fields relevant to your driver duties.
        /// </summary>
        public static UserAccessPermissions GetListOnly() => new UserAccessPermissions(false, false, false, false, true);

        /// <summary>
        /// Factory to retrieved cannot delete
        /// </summary>
        public static UserAccessPermissions GetCannotDelete() => new UserAccessPermissions(true, true, true, false);
    }
}
