namespace LordeVan.MiddleTier.NextstopServices
{
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
    using LordeVan.Utilities.General;
    using LordeVan.Utilities.General.Exceptions;
    using LordeVan.MiddleTier.BusinessLogic;
    using LordeVan.MiddleTier.DataAccess.Models;
    using LordeVan.MiddleTier.Enums;
    using LordeVan.Utilities.General.Interfaces;
    using LordeVan.Utilities.General.Extensions;
    using LordeVan.Utilities.Database;
    using LordeVan.MiddleTier.Utilities;

    /// <summary>
    /// Service for modifying/reading images
    /// </summary>
    public class ImageService : IImageService
    {
        /// <summary>
        /// The database utility is injected so a different one can be supplied; the parameterless
        /// constructor builds one from the configured connection string.
        /// </summary>
        private IdbUtility db;

        private const string SP_SELECT_IDS_BY_SEARCH = "spWS_SelectImageIdsBySearch";
        private const string SP_SELECT_BY_IDS = "spWS_SelectImagesByIds";
        private const string SP_INSERT = "spWS_InsertImage";
        private const string SP_UPDATE = "spWS_UpdateImage";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteImagesByIds";

        private static readonly object insertLockObject = new object();

        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No image with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The image with ID '{0}' has been modified by another user";

        /// <summary>
        /// Creates a new ImageService. Uses the default db utility
        /// </summary>
        public ImageService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString())) { }

        /// <summary>
        /// Creates a new ImageService
        /// </summary>
        /// <param name="db">The db utility to use</param>
        public ImageService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Gets a paginated set of images for the search parameters
        /// </summary>
        /// <param name="user">The user requesting the images</param>
        /// <param name="pageNum">The page of results to get</param>
        /// <param name="pageSize">The size of the pages for the result</param>
        /// <param name="sortColumn">The column to sort the results by</param>
        /// <param name="sortDirection">The direction to sort the results in.</param>
        /// <param name="searchColumn">The column to search on</param>
        /// <param name="searchText">The text to search for</param>
        /// <returns>A specified section of images that match the search criteria</returns>
        public PaginatedImages Get(User user, int pageNum = 0, int pageSize = 0,
            ImageEnums.IMAGE_SEARCH_COLUMN? sortColumn = ImageEnums.IMAGE_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING,
            ImageEnums.IMAGE_SEARCH_COLUMN? searchColumn = ImageEnums.IMAGE_SEARCH_COLUMN.ALL,
            string searchText = "")
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadImages(user);

            var parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchText", SqlDbType.VarChar, searchText, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SearchCol", SqlDbType.VarChar, searchColumn, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageNum", SqlDbType.Int, pageNum));
            parameters.Add(SqlParameterHelper.createSqlParameter("@PageSize", SqlDbType.Int, pageSize));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            // Passing null for sortDirection throws InvalidOperationException here, even though
            // the parameter is nullable; only the default or an explicit value works.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));
            var totalCount = SqlParameterHelper.createSqlParameter("TotalCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(totalCount);

            var ids = new List<int>();
            var dataTable = this.db.FetchSP(SP_SELECT_IDS_BY_SEARCH, parameters).GetFirstTable();
            foreach (DataRow row in dataTable.Rows)
            {
                // Every search row must have a non-null ID, or Value throws.
                ids.Add(row.GetFromDB<int>("ID").Value);
            }

            // TotalCount can come back as DBNull, which is reported as a total of zero.
            var count = (totalCount.Value is System.DBNull ? 0 : (int)totalCount.Value);
            // The page of ids is turned into full rows by a second call, which is given the same
            // sort column and direction as the search. An empty page returns an empty Images
            // without a second database call.
            var images = Get(ids, user, sortColumn, sortDirection);
            return new PaginatedImages()
            {
                images = images,
                totalCount = count
            };
        }

        /// <summary>
        /// Gets an image by it's id
        /// </summary>
        /// <param name="id">The id of the image to get</param>
        /// <param name="user">The user requesting the image</param>
        /// <returns>An image with the specified ID</returns>
        public Image Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanReadImages(user);

            // A single id goes through the list overload; an empty result becomes
            // EntityDoesNotExistException.
            var images = Get(new List<int> { id }, user, ImageEnums.IMAGE_SEARCH_COLUMN.ID, SqlEnums.SORT_ORDER.ASCENDING);
            if (images.Count == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return images[0];
        }

        /// <summary>
        /// Gets a set of images by their ids
        /// </summary>
        /// <param name="ids">The ids of the images to get</param>
        /// <param name="user">The user requesting the images</param>
        /// <param name="sortColumn">The column to sort the results by</param>
        /// <param name="sortDirection">The direction to sort the results in</param>
        /// <returns>The images with the specified ids</returns>
        public Images Get(List<int> ids, User user,
            ImageEnums.IMAGE_SEARCH_COLUMN? sortColumn = ImageEnums.IMAGE_SEARCH_COLUMN.ID,
            SqlEnums.SORT_ORDER? sortDirection = SqlEnums.SORT_ORDER.ASCENDING)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanReadImages(user);

            var images = new Images();
            // A null list was already rejected above, so this only catches an empty list, which
            // returns an empty result without touching the database.
            if (ids.IsNullOrEmpty()) return images;

            var parameters = new List<SqlParameter>();
            var dataTable = ids.ListToDataTable("ID");

            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, dataTable));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortCol", SqlDbType.VarChar, sortColumn, -1));
            // As in the search overload, an explicit null sortDirection throws here.
            parameters.Add(SqlParameterHelper.createSqlParameter("@SortDir", SqlDbType.Int, (int)sortDirection.Value));
            var results = this.db.FetchSP(SP_SELECT_BY_IDS, parameters).GetFirstTable();
            foreach (DataRow row in results.Rows)
            {
                images.Add(FromDbRow(row));
            }

            return images;
        }

        /// <summary>
        /// Creates a new image in the DB
        /// </summary>
        /// <param name="image">The image to create</param>
        /// <param name="user">The user requesting the image</param>
        /// <returns>The ID of the newly created image</returns>
        public int Create(Image image, User user)
        {
            var newID = 0;
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(image, "image");
            UserAccessChecks.UserCanCreateImages(user);
            ValidationUtility.ValidateObject(image);
            // The lock is static, so inserts are serialized across every ImageService instance in
            // this process, but not across processes or servers that share the database.
            lock (insertLockObject)
            {
                var parameters = this.GetParameters(image, user);

                var newId = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
                parameters.Add(newId);

                this.db.FetchSP(SP_INSERT, parameters);
                // The output value is read inside the lock; the cast assumes the procedure always
                // sets @ID, since a DBNull value would throw here.
                newID = (int)newId.Value;
            }

            return newID;
        }

        /// <summary>
        /// Updates an image in the DB
        /// </summary>
        /// <param name="image">The updated image object</param>
        /// <param name="user">The user requesting the update</param>
        /// <param name="skipRowVersionCheck">Should the check for unsynced data be skipped</param>
        public void Edit(Image image, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(image, "image");
            UserAccessChecks.UserCanUpdateImages(user);
            ValidationUtility.ValidateObject(image);
            // A row version is needed for the concurrency check; with skipRowVersionCheck set it
            // may be null, and the procedure is told to skip the comparison.
            if (!skipRowVersionCheck) ValidationUtility.ValidatePropertyNonNull(image.rowVersion, "rowVersion");

            var parameters = this.GetParameters(image, user);
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, image.id));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, image.rowVersion));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            var recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExists);
            var recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSync);

            this.db.FetchSP(SP_UPDATE, parameters);
            // Existence is validated before sync, so a missing record is reported as not found
            // rather than as modified by another user.
            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, image.id));
            SqlParameterHelper.ValidateDataSync(recordInSync, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, image.id));
        }

        /// <summary>
        /// Removes an image from the DB
        /// </summary>
        /// <param name="id">The ID of the image to remove</param>
        /// <param name="user">The user requesting the removal</param>
        /// <returns>The number of removed images</returns>
        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            UserAccessChecks.UserCanDeleteImages(user);

            var result = Remove(new List<int> { id }, user);
            // Zero removed rows means the id did not exist, so this is raised as not found instead
            // of returning 0.
            if (result == 0)
            {
                throw new EntityDoesNotExistException(string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return result;
        }

        /// <summary>
        /// Removes images from the DB
        /// </summary>
        /// <param name="ids">The images to remove</param>
        /// <param name="user">The user requesting the removal</param>
        /// <returns>The number of removed images</returns>
        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            UserAccessChecks.UserCanDeleteImages(user);
            // A null list was already rejected above; an empty list removes nothing and returns 0
            // without a database call.
            if (ids.IsNullOrEmpty()) return 0;

            var parameters = new List<SqlParameter>();
            var dataTable = ids.ListToDataTable("ID");

            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, dataTable));
            var recordsRemoved = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(recordsRemoved);
            this.db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();

            // The cast assumes the procedure always sets @RowCount.
            return (int)recordsRemoved.Value;
        }

        /// <summary>
        /// Converts an SQL Data row to an image
        /// </summary>
        /// <param name="row">The data row to convert</param>
        /// <returns>An image model that represents the DB row</returns>
        private Image FromDbRow(DataRow row)
        {
            var image = new Image();

            // Rows from the by-id procedure carry the key as ImageID, while the search procedure
            // returns it as ID.
            image.id = row.GetFromDB<int>("ImageID").Value;
            image.description = row.GetFromDB("Description");
            // Picture and RowVersion are given null as their fallback, so an image can come back
            // without either.
            image.picture = row.GetFromDB<byte[]>("Picture", null);
            image.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
            image.createdBy = row.GetFromDB("CreatedBy");
            image.createdWhen = row.GetFromDB<System.DateTime>("CreatedWhen");
            image.updatedWhen = row.GetFromDB<System.DateTime>("UpdatedWhen");
            image.updatedBy = row.GetFromDB("UpdatedBy");

            return image;
        }

        /// <summary>
        /// Gets the parameters from an image model
        /// </summary>
        /// <param name="image">The image to get the parameters from</param>
        /// <returns>A list of sql parameters that represent the image</returns>
        private List<SqlParameter> GetParameters(Image image, User user)
        {
            var parameters = new List<SqlParameter>();

            // The declared sizes are 100 for the description and 50 for the requestor.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, image.description, 100));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Picture", SqlDbType.Image, image.picture));
            // The same requestor string is sent on insert and update.
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parameters;
        }
    }
}
