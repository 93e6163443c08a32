/*
 * Manages customization profiles and the sites they are published to by calling stored procedures
 * through an injected IdbUtility. A profile has a description, an optional logo ID, and lists of
 * translations and styles. Each public method first checks the user argument and a Rapidship
 * customization access right. It then builds SqlParameter lists, sends ID lists as table-valued
 * parameters and reads output parameters once the call returns. Profile ID -1 is the default
 * profile: reads merge its translations and styles under each requested profile, and saving
 * children stores an override only where a value differs from the default. Create and Edit write
 * the profile row first and only then reconcile the translations and styles against what the
 * database returns.
 */
using CsvHelper;
using DataAnnotationsValidator;
using ExpressMapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing.Imaging;
using System.Linq;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using System.ComponentModel.DataAnnotations;


namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// The only state is the db handle. All database work goes through the stored procedure names
    /// in the SPROCS region, and child rows are loaded and saved by the private helpers below the
    /// public methods.
    /// </summary>
    public class CustomizationProfileService : ICustomizationProfileService
    {
        /// <summary>
        /// Set once by a constructor and used for every stored procedure call; the parameterless
        /// constructor builds a dbUtility from the business-logic connection string.
        /// </summary>
        private IdbUtility db;

        /// <summary>
        /// Construct a new customization profile service.
        /// </summary>
        public CustomizationProfileService() : this(new dbUtility(LordeVan.MiddleTier.BusinessLogic.BusinessLogicHelperMethods.GetConnectionString())) { }

        /// <summary>
        /// Construct a new customization profile service.
        /// </summary>
        /// <param name="db">The database interface to use.</param>
        public CustomizationProfileService(IdbUtility db)
        {
            // Taking the interface lets a caller supply its own IdbUtility instead of the one
            // built from the connection string.
            this.db = db;
        }

        /// <summary>
        /// Retrieves a list of all customization profiles.
        /// </summary>
        /// <param name="user">The user to use to validate if they can get customization profiles.</param>
        /// <returns>the list of all customization profiles</returns>
        public CustomizationProfiles Get(User user)
        {
            // Loads every profile ID first and hands the list to the list overload, so each
            // returned profile already carries its merged translations and styles. The access
            // check runs again inside that overload.
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            // Check that the user has read rights
            UserAccessChecks.UserCanReadRapidshipCustomizations(user);
            List<int> customizationProfileIds = new List<int>();
            DataTable profileTable = db.FetchSP(SP_SELECT_ALL_IDS).GetFirstTable();
            foreach (DataRow row in profileTable.Rows)
            {
                // The ID column is read with .Value, so every row the procedure returns must carry
                // a non-null ID.
                customizationProfileIds.Add(row.GetFromDB<int>("ID").Value);
            }
            return Get(customizationProfileIds, user);
        }

        /// <summary>
        /// Get a customization profile by id.
        /// </summary>
        /// <param name="id">Id of the customization profile to retrieve.</param>
        /// <param name="user">User to check permissions.</param>
        /// <returns>A single customization profile.</returns>
        public CustomizationProfile Get(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            // Ensure session user has Read rapidship customization rights
            UserAccessChecks.UserCanReadRapidshipCustomizations(user);
            // Reuses the list overload with a one-element list. An unknown ID comes back there as
            // an empty collection rather than an error, so the not-found exception is raised here.
            // Passing -1 returns the default profile.
            CustomizationProfiles customizationProfiles = Get(new List<int> { id }, user);

            if (customizationProfiles.Count == 0)
            {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return customizationProfiles[0];
        }

        /// <summary>
        /// Get a list of customization profiles by ids.
        /// </summary>
        /// <param name="ids">Ids of the customization profiles to retrieve.</param>
        /// <param name="user">User to check permissions.</param>
        /// <returns>A list of customization profiles.</returns>
        public CustomizationProfiles Get(List<int> ids, User user)
        {
            // Profiles come back in the order the procedure lists their rows, not necessarily the
            // order of ids. Duplicate IDs are passed through unchanged, unlike in Remove.
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");

            // Ensure session user has Read rapidship customization rights
            UserAccessChecks.UserCanReadRapidshipCustomizations(user);

            CustomizationProfiles customizationProfiles = new CustomizationProfiles();

            // An empty list short-circuits with an empty collection and no database call.
            if (ids.IsNullOrEmpty()) return customizationProfiles;

            List<SqlParameter> parameters = new List<SqlParameter>();

            // The IDs travel as a single-column table-valued parameter, so one round trip serves
            // any number of IDs.
            DataTable idList = DataTableUtility.ListToDataTable(ids, "ID");

            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));

            // The procedure returns three result sets in a fixed order: profile rows, then
            // translation rows, then style rows. The translation and style tables are passed whole
            // to FromDbRow for every profile, and it filters them by ProfileID.
            DataSet result = db.FetchSP(SP_SELECT_BY_IDS, parameters);
            DataTable customizationProfileTable = result.GetFirstTable();
            DataTable translationsTable = result.GetNthTable(1);
            DataTable stylesTable = result.GetNthTable(2);
            foreach (DataRow row in customizationProfileTable.Rows)
            {
                customizationProfiles.Add(FromDbRow(row, translationsTable, stylesTable));
            }
            return customizationProfiles;
        }

        /// <summary>
        /// Create a new customization profile.
        /// </summary>
        /// <param name="customizationProfile">The new customization profile to be created.</param>
        /// <param name="user">User to check permissions.</param>
        /// <returns>The id for the newly created customization profile.</returns>
        public int Create(CustomizationProfile customizationProfile, User user)
        {
            // Every check, including the profile limit, runs before anything is written, so a
            // rejected profile leaves no rows behind.
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(customizationProfile, "customizationProfile");
            // Ensure session user has Create rapidship customization rights
            UserAccessChecks.UserCanCreateRapidshipCustomizations(user);
            // Validate the inputs
            ValidationUtility.ValidateObject(customizationProfile);
            // Reads every existing profile to count them; see EnforceMaxNumberOfProfiles.
            EnforceMaxNumberOfProfiles(user);
            VerifyAllowedPairings(customizationProfile);
            VerifyDistinctTranslationPairingsAndStyleProperties(customizationProfile);

            var parameters = GetParameters(customizationProfile, user);
            // @ID is an output parameter whose Value is only filled in after FetchSP returns, so
            // it must be read after the call.
            SqlParameter idParameter = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(idParameter);

            db.FetchSP(SP_INSERT, parameters);
            int id = (int)idParameter.Value;
            // Child rows need the new profile ID, which only exists after the insert. This step
            // stamps that ID onto each translation and style and then reconciles them against the
            // default profile.
            CorrectIdsAndPerformDelUpsert(customizationProfile, id, user);
            return id;
        }

        /// <summary>
        /// Edit an existing customization profile.
        /// </summary>
        /// <param name="customizationProfile">An existing customization profile with updated fields.</param>
        /// <param name="user">User to check permissions.</param>
        /// <param name="skipRowVersionCheck">bool that indicates whether to ignore rowVersion when publishing</param>
        public void Edit(CustomizationProfile customizationProfile, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(customizationProfile, "customizationProfile");
            // Ensure session user has Update rapidship customization rights
            UserAccessChecks.UserCanUpdateRapidshipCustomizations(user);
            // Validate the inputs
            ValidationUtility.ValidateObject(customizationProfile);
            // A null rowVersion is accepted only when the caller opts out of the concurrency
            // check.
            if(!skipRowVersionCheck) ValidationUtility.ValidatePropertyNonNull(customizationProfile.rowVersion, "rowVersion");

            // Negative IDs denote the default profile, which this path never updates.
            if (customizationProfile.id < 0) throw new DataValidationException(DEFAULT_PROFILE_CANNOT_BE_MODIFIED);

            VerifyAllowedPairings(customizationProfile);
            VerifyDistinctTranslationPairingsAndStyleProperties(customizationProfile);

            var parameters = GetParameters(customizationProfile, user);

            // @SkipRowVersionCheck tells the procedure whether to compare @RowVersion with the
            // stored value.
            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, customizationProfile.id));
            parameters.Add(SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, customizationProfile.rowVersion));
            parameters.Add(SqlParameterHelper.createSqlParameter("@SkipRowVersionCheck", SqlDbType.Bit, skipRowVersionCheck));

            // The procedure reports through these two bit outputs whether the row was found and
            // whether its version matched. Both are examined after the call.
            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExists);

            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSync);

            db.FetchSP(SP_UPDATE, parameters);
            // Existence is checked before sync, so a missing row gives the not-found message
            // rather than the out-of-sync one. Both checks come before the child step, so either
            // failure stops the edit before any translation or style is written.
            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, customizationProfile.id));
            SqlParameterHelper.ValidateDataSync(recordInSync, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, customizationProfile.id));

            // Only translations and styles present on the incoming profile are reconciled; a null
            // or empty list leaves the stored children of that kind as they are.
            CorrectIdsAndPerformDelUpsert(customizationProfile, customizationProfile.id, user);
        }

        /// <summary>
        /// Remove an existing customization profile.
        /// </summary>
        /// <param name="id">The id of the customization profile to remove.</param>
        /// <param name="user">User to check permissions.</param>
        /// <returns>The number of records deleted.</returns>
        public int Remove(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            // Ensure session user has delete rapidship customization rights
            UserAccessChecks.UserCanDeleteRapidshipCustomizations(user);
            // Rejects the default profile up front with a specific message. Without this guard the
            // list overload would drop the negative ID silently, and the call would end with a
            // not-found error instead.
            if (id < 0) throw new DataValidationException(DEFAULT_PROFILE_CANNOT_BE_MODIFIED);

            // Delete the record and get the number of rows deleted from the database
            int rowCount = Remove(new List<int> { id }, user);

            // Zero rows also results for ID 0, which the list overload filters out, so Remove(0,
            // user) ends here with a not-found exception.
            if (rowCount == 0)
            {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return rowCount;
        }

        /// <summary>
        /// Remove a list of customization profiles.
        /// </summary>
        /// <param name="ids">Ids of the customization profiles to remove.</param>
        /// <param name="user">User to check permissions.</param>
        /// <returns>The number of records deleted.</returns>
        public int Remove(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            // Ensure session user has Delete rapidship customization rights
            UserAccessChecks.UserCanDeleteRapidshipCustomizations(user);

            List<int> validIds = new List<int>();
            // Only positive IDs survive, so -1 and 0 are ignored rather than rejected. For ids {3,
            // -1, 3, 0} the procedure receives {3}.
            foreach (int id in ids) if (id > 0) validIds.Add(id);
            // With nothing left to delete, this returns 0 without a database call.
            if (validIds.IsNullOrEmpty()) return 0;

            // Duplicates are removed so the same ID is not sent twice in the table parameter.
            validIds = validIds.Distinct().ToList();

            var parameters = new List<SqlParameter>();

            DataTable idList = DataTableUtility.ListToDataTable(validIds, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));
            SqlParameter recordCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(recordCount);

            // The returned data set is not used; the deleted count comes from the @RowCount output
            // parameter, read after the call.
            db.FetchSP(SP_DELETE_BY_IDS, parameters).GetFirstTable();
            return (int)recordCount.Value;
        }

        /// <summary>
        /// Publishes a customization profile to a list of sites.
        /// </summary>
        /// <param name="profileId">Id of the customization profiles to publish to a site. Pass '-1' to use default profile.</param>
        /// <param name="siteIds">Ids of the sites to publish the customization profile to.</param>
        /// <param name="user">User to check permissions.</param>
        public void Publish(int profileId, List<string> siteIds, User user)
        {
            // profileId goes to the procedure without any range or existence check here, so -1 and
            // any other value reach it unchanged.
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(siteIds, "siteIds");
            // Ensure session user has Update rapidship customization rights
            UserAccessChecks.UserCanUpdateRapidshipCustomizations(user);

            var parameters = new List<SqlParameter>();

            // Site IDs are strings and are sent as a one-column table-valued parameter, like the
            // profile ID lists.
            DataTable siteIdsTable = DataTableUtility.ListToDataTable(siteIds, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@SiteIDs", SqlDbType.Structured, siteIdsTable));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ProfileID", SqlDbType.Int, profileId));

            db.FetchSP(SP_PUBLISH, parameters);
        }

        /// <summary>
        /// Get site profile for all CRM sites.
        /// </summary>
        /// <param name="user">User to check permissions.</param>
        /// <returns>SiteProfiles containing all CRM sites along with their customization profile.</returns>
        public SiteProfiles GetSiteProfiles(User user)
        {
            // Collects every site ID from the database and reuses the list overload, so the result
            // holds one entry per row that the second procedure returns.
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            // Check that the user has read rights
            UserAccessChecks.UserCanReadRapidshipCustomizations(user);
            List<string> siteIds = new List<string>();
            DataTable profileTable = db.FetchSP(SP_SELECT_ALL_SITE_IDS).GetFirstTable();
            foreach (DataRow row in profileTable.Rows)
            {
                siteIds.Add(row.GetFromDB("ID"));
            }
            return GetSiteProfiles(siteIds, user);
        }

        /// <summary>
        /// Get site profile by site id.
        /// </summary>
        /// <param name="siteId">Ids of the site id to retrieve.</param>
        /// <param name="user">User to check permissions.</param>
        /// <returns>SiteProfile contains information about CRM site along with their customization profile.</returns>
        public SiteProfile GetSiteProfiles(string siteId, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            // Ensure session user has Read rapidship customization rights
            UserAccessChecks.UserCanReadRapidshipCustomizations(user);
            // siteId is not null-checked. A null siteId becomes a one-element list containing
            // null, which the list overload turns into a request for the default entry.
            SiteProfiles siteProfiles = GetSiteProfiles(new List<string> { siteId }, user);

            if (siteProfiles.Count == 0)
            {
                throw new EntityDoesNotExistException(String.Format(SITE_PROFILE_DOES_NOT_EXIST_ERR_FMT, siteId));
            }
            return siteProfiles[0];
        }

        /// <summary>
        /// Get a list of site profiles by ids.
        /// </summary>
        /// <param name="siteIds">Ids of the site to retrieve.</param>
        /// <param name="user">User to check permissions.</param>
        /// <returns>A list of site profiles.</returns>
        public SiteProfiles GetSiteProfiles(List<string> siteIds, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(siteIds, "siteIds");

            // Ensure session user has Read rapidship customization rights
            UserAccessChecks.UserCanReadRapidshipCustomizations(user);

            SiteProfiles siteProfiles = new SiteProfiles();

            // An empty list returns an empty collection without a database call.
            if (siteIds.IsNullOrEmpty()) return siteProfiles;

            // A null entry in siteIds sets @ReturnDefault. For {"A", null} the bit is true; for
            // {"A"} it is false.
            bool returnDefault = siteIds.Contains(null);

            List<SqlParameter> parameters = new List<SqlParameter>();

            DataTable idList = DataTableUtility.ListToDataTable(siteIds, "ID");

            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));
            parameters.Add(SqlParameterHelper.createSqlParameter("@ReturnDefault", SqlDbType.Bit, returnDefault));

            DataSet result = db.FetchSP(SP_SELECT_SITE_PROFILE_BY_SITE_IDS, parameters);
            DataTable siteProfileTable = result.GetFirstTable();
            foreach (DataRow row in siteProfileTable.Rows)
            {
                siteProfiles.Add(SiteProfileFromDbRow(row));
            }
            return siteProfiles;
        }

        /// <summary>
        /// Applies the persisted profile ID to every child before reconciliation, because
        /// DelUpsertTranslations and DelUpsertStyles read the profile ID from the first entry. This
        /// changes the caller's translation and style objects in place. Translations are handled
        /// before styles, and each list is skipped when null or empty.
        /// </summary>
        private void CorrectIdsAndPerformDelUpsert(CustomizationProfile customizationProfile, int profileId, User user)
        {
            if (!customizationProfile.translations.IsNullOrEmpty())
            {
                customizationProfile.translations.ForEach(x => x.profileId = profileId);
                this.DelUpsertTranslations(customizationProfile.translations, user);
            }
            if (!customizationProfile.styles.IsNullOrEmpty())
            {
                customizationProfile.styles.ForEach(x => x.profileId = profileId);
                this.DelUpsertStyles(customizationProfile.styles, user);
            }
        }

        /// <summary>
        /// Counts only real profiles: entries with negative IDs, such as the default -1, are
        /// dropped before the comparison. With MAX_NUMBER_OF_ALLOWED_PROFILES at 5, four existing
        /// profiles allow one more (4 &lt; 5), while five throw (5 &lt; 5 is false). Getting this
        /// count loads every profile together with its children.
        /// </summary>
        private void EnforceMaxNumberOfProfiles(User user)
        {
            CustomizationProfiles existingProfiles = Get(user);
            existingProfiles.RemoveAll(x => x.id < 0);
            if (!(existingProfiles.Count < MAX_NUMBER_OF_ALLOWED_PROFILES)) throw new DataValidationException(String.Format(MAX_ALLOWED_PROFILES_REACHED, MAX_NUMBER_OF_ALLOWED_PROFILES));
        }

        /// <summary>
        /// Rejects any translation whose tag is not among the entries in
        /// CustomizationEnums.compatiblePairs for its section. All offending pairs are collected
        /// first, so one exception lists every one, each written as (section, tag) from the enum
        /// descriptions. A null translations list passes.
        /// </summary>
        private void VerifyAllowedPairings(CustomizationProfile customizationProfile)
        {
            Translations translations = customizationProfile.translations;
            if (translations == null) return;

            List<string> badCombinationDescriptions = new List<string>();
            foreach (var translation in translations)
            {
                bool pairIsAcceptable = CustomizationEnums.compatiblePairs[translation.section].Contains(translation.tag);
                if (!pairIsAcceptable) badCombinationDescriptions.Add(String.Format(BAD_COMBINATION_FMT, translation.section.GetDescription(), translation.tag.GetDescription()));
            }
            if (badCombinationDescriptions.Count > 0) throw new DataValidationException(String.Format(INVALID_SECTION_TAG_PAIRING_ERR_FMT, String.Join(", ", badCombinationDescriptions)));
        }

        /// <summary>
        /// Rejects a profile that repeats a (section, tag) pair among its translations or a
        /// property among its styles. Translations are checked first, so when both lists have
        /// duplicates only the translation error is reported. A null list skips its check.
        /// </summary>
        private void VerifyDistinctTranslationPairingsAndStyleProperties(CustomizationProfile customizationProfile)
        {
            Translations translations = customizationProfile.translations;
            Styles styles = customizationProfile.styles;
            if (translations != null)
            {
                List<KeyValuePair<CustomizationEnums.SECTION, CustomizationEnums.TAG>> sectionTagPairings = new List<KeyValuePair<CustomizationEnums.SECTION, CustomizationEnums.TAG>>();
                List<KeyValuePair<CustomizationEnums.SECTION, CustomizationEnums.TAG>> distinctSectionTagPairings = new List<KeyValuePair<CustomizationEnums.SECTION, CustomizationEnums.TAG>>();
                // KeyValuePair is a struct, so Distinct compares pairs by their section and tag
                // values.
                sectionTagPairings = translations.Select(x => new KeyValuePair<CustomizationEnums.SECTION, CustomizationEnums.TAG>(x.section, x.tag)).ToList();
                distinctSectionTagPairings = sectionTagPairings.Distinct().ToList();
                if (sectionTagPairings.Count != distinctSectionTagPairings.Count)
                {
                    List<string> duplicateCombinationDescriptions = new List<string>();
                    // Removing one occurrence of each distinct pair leaves only the extra copies.
                    // For pairs [A, B, A, A] the distinct list is [A, B]; after removal [A, A]
                    // remains, so A appears twice in the message.
                    foreach (var distinctItems in distinctSectionTagPairings) sectionTagPairings.Remove(distinctItems);
                    foreach (var duplicateItems in sectionTagPairings) duplicateCombinationDescriptions.Add(String.Format(BAD_COMBINATION_FMT, duplicateItems.Key.GetDescription(), duplicateItems.Value.GetDescription()));
                    throw new DataValidationException(String.Format(DUPLICATE_SECTION_TAG_PAIRING_ERR_FMT, String.Join(", ", duplicateCombinationDescriptions)));
                }
            }
            
            if (styles != null)
            {
                List<CustomizationEnums.STYLE> styleProperties = new List<CustomizationEnums.STYLE>();
                List<CustomizationEnums.STYLE> distinctStyleProperties = new List<CustomizationEnums.STYLE>();
                styleProperties = styles.Select(x => x.property).ToList();
                distinctStyleProperties = styleProperties.Distinct().ToList();

                if (styleProperties.Count != distinctStyleProperties.Count)
                {
                    List<string> duplicateProperties = new List<string>();
                    // The same one-occurrence removal as for translations leaves only the surplus
                    // style properties, and each surplus copy is listed by its description.
                    foreach (CustomizationEnums.STYLE item in distinctStyleProperties) styleProperties.Remove(item);

                    foreach (CustomizationEnums.STYLE item in styleProperties) duplicateProperties.Add(item.GetDescription());

                    throw new DataValidationException(String.Format(DUPLICATE_STYLE_OPTION_ERR_FMT, string.Join(", ", duplicateProperties)));
                }
            }
        }

        /// <summary>
        /// Stored procedures used only by the translation helpers below.
        /// </summary>
        private const string SP_INSERT_TRANSLATION = "spWS_InsertTranslation";
        private const string SP_UPDATE_TRANSLATION = "spWS_UpdateTranslation";
        private const string SP_DELETE_TRANSLATIONS_BY_IDS = "spWS_DeleteTranslationsByIds";

        private const string TRANSLATION_DOES_NOT_EXIST_ERR_FMT = "No translation with ID '{0}' was found";

        /// <summary>
        /// Saves the difference between the incoming translations and what the profile currently
        /// resolves to. That current view merges default rows (profileId -1) with the profile's own
        /// overrides. The profile ID is taken from the first entry, so newTranslations must be
        /// non-empty. Stored translations that do not appear in newTranslations are left as they
        /// are.
        /// </summary>
        private void DelUpsertTranslations(Translations newTranslations, User user)
        {
            int profileId = newTranslations.Select(x => x.profileId).First();
            // Both views are loaded through the public Get, so the caller's read right is checked
            // as well and both lists arrive already consolidated.
            Translations defaultTranslations = this.Get(-1, user).translations;
            Translations currentTranslations = this.Get(profileId, user).translations;

            foreach (Translation newTranslation in newTranslations)
            {
                // An exact match on section, tag and text means no change. RemoveAll also takes
                // the entry out of currentTranslations, so later lookups in this loop no longer
                // see it.
                int match = currentTranslations.RemoveAll(x => x.section == newTranslation.section && x.tag == newTranslation.tag && x.translation == newTranslation.translation);
                if (match > 0)
                {
                    //this is a match, no changes
                }
                else
                {
                    // From here the text differs. Traced with a default of "Hello": while the
                    // entry still resolves to the default row, new text "Hi" inserts an override.
                    // When the profile already has override "Hi", new text "Hey" updates that row
                    // in place, keeping its id. New text "Hello" equals the default, so the
                    // override is deleted and the default shows through again.
                    Translation oldTranslation = currentTranslations.Find(x => x.section == newTranslation.section && x.tag == newTranslation.tag);
                    Translation defaultTranslation = defaultTranslations.Find(x => x.section == newTranslation.section && x.tag == newTranslation.tag);
                    if (oldTranslation.profileId == -1 && newTranslation.translation != oldTranslation.translation)
                    {
                        this.CreateTranslation(new Translation(profileId, newTranslation.section, newTranslation.tag, newTranslation.translation), user);
                    }
                    else if (oldTranslation.profileId == profileId && newTranslation.translation != defaultTranslation.translation)
                    {
                        Translation editArg = new Translation(profileId, newTranslation.section, newTranslation.tag, newTranslation.translation);
                        editArg.id = oldTranslation.id;
                        this.EditTranslation(editArg, user);
                    }
                    else
                    {
                        // The guard keeps this branch from ever deleting a default-profile row.
                        if (oldTranslation.profileId != -1) this.RemoveTranslation(oldTranslation.id, user);
                    }
                }
            }

        }

        private int CreateTranslation(Translation translation, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(translation, "translation");
            ValidationUtility.ValidateObject(translation);

            var parameters = GetTranslationParameters(translation, user);
            SqlParameter idParameter = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(idParameter);

            db.FetchSP(SP_INSERT_TRANSLATION, parameters);
            return (int)idParameter.Value;
        }

        /// <summary>
        /// Updates one translation by its id, using the profile, section, tag and text from the
        /// argument. It throws if the procedure reports that no row with that id exists.
        /// </summary>
        private void EditTranslation(Translation translation, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(translation, "translation");
            ValidationUtility.ValidateObject(translation);

            var parameters = GetTranslationParameters(translation, user);

            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, translation.id));

            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExists);

            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSync);

            db.FetchSP(SP_UPDATE_TRANSLATION, parameters);
            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(TRANSLATION_DOES_NOT_EXIST_ERR_FMT, translation.id));
        }

        /// <summary>
        /// Single-ID wrapper that turns a zero row count into a not-found exception naming the
        /// translation ID.
        /// </summary>
        private int RemoveTranslation(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            int rowCount = RemoveTranslation(new List<int> { id }, user);

            if (rowCount == 0)
            {
                throw new EntityDoesNotExistException(String.Format(TRANSLATION_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return rowCount;
        }

        private int RemoveTranslation(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            if (ids.IsNullOrEmpty()) return 0;

            var parameters = new List<SqlParameter>();

            DataTable idList = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            SqlParameter recordCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(recordCount);

            db.FetchSP(SP_DELETE_TRANSLATIONS_BY_IDS, parameters).GetFirstTable();
            return (int)recordCount.Value;
        }

        /// <summary>
        /// Same reconciliation as DelUpsertTranslations, but matched on the style property alone
        /// and comparing values instead of translation text. An unchanged value is skipped, a
        /// change away from the default inserts an override, and a change to an existing override
        /// updates it. A change back to the default value deletes the override. Styles missing from
        /// newStyles are not touched, and newStyles must be non-empty.
        /// </summary>
        private void DelUpsertStyles(Styles newStyles, User user)
        {
            int profileId = newStyles.Select(x => x.profileId).First();
            Styles defaultStyles = this.Get(-1, user).styles;
            Styles currentStyles = this.Get(profileId, user).styles;

            foreach (Style newStyle in newStyles)
            {
                // Taking the exact match out of currentStyles keeps it from being found again for
                // later new styles.
                int match = currentStyles.RemoveAll(x => x.property == newStyle.property && x.value == newStyle.value);
                if (match > 0)
                {
                    //this is a match, no changes
                }
                else
                {
                    // For a property whose default value is v1 with a stored override v2, new
                    // value v3 edits the override row and new value v1 removes it.
                    Style oldStyle = currentStyles.Find(x => x.property == newStyle.property);
                    Style defaultStyle = defaultStyles.Find(x => x.property == newStyle.property);
                    if (oldStyle.profileId == -1 && newStyle.value != oldStyle.value)
                    {
                        this.CreateStyle(new Style(profileId, newStyle.property, newStyle.value), user);
                    }
                    else if (oldStyle.profileId == profileId && newStyle.value != defaultStyle.value)
                    {
                        Style editArg = new Style(profileId, newStyle.property, newStyle.value);
                        editArg.id = oldStyle.id;
                        this.EditStyle(editArg, user);
                    }
                    else
                    {
                        // The guard keeps this branch from ever deleting a default-profile row.
                        if (oldStyle.profileId != -1) this.RemoveStyle(oldStyle.id, user);
                    }
                }
            }

        }

        private int CreateStyle(Style cssEntry, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(cssEntry, "cssEntry");
            ValidationUtility.ValidateObject(cssEntry);

            var parameters = GetStyleParameters(cssEntry, user);
            SqlParameter idParameter = SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(idParameter);

            db.FetchSP(SP_INSERT_STYLE, parameters);
            return (int)idParameter.Value;
        }

        /// <summary>
        /// Checks both outputs in order after the update: a missing row throws not-found, then a
        /// version mismatch reported by the procedure throws the out-of-sync error.
        /// </summary>
        private void EditStyle(Style cssEntry, User user, bool skipRowVersionCheck = false)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(cssEntry, "cssEntry");
            ValidationUtility.ValidateObject(cssEntry);

            var parameters = GetStyleParameters(cssEntry, user);

            parameters.Add(SqlParameterHelper.createSqlParameter("@ID", SqlDbType.Int, cssEntry.id));

            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordExists);

            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            parameters.Add(recordInSync);

            db.FetchSP(SP_UPDATE_STYLE, parameters);
            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, cssEntry.id));
            SqlParameterHelper.ValidateDataSync(recordInSync, string.Format(ENTITY_OUT_OF_SYNC_ERR_FMT, cssEntry.id));
        }

        /// <summary>
        /// Single-ID wrapper that turns a zero row count into a not-found exception.
        /// </summary>
        private int RemoveStyle(int id, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            int rowCount = RemoveStyle(new List<int> { id }, user);

            if (rowCount == 0)
            {
                throw new EntityDoesNotExistException(String.Format(ENTITY_DOES_NOT_EXIST_ERR_FMT, id));
            }
            return rowCount;
        }

        private int RemoveStyle(List<int> ids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");
            ValidationUtility.ValidateArgumentNonNull(ids, "ids");
            if (ids.IsNullOrEmpty()) return 0;

            var parameters = new List<SqlParameter>();

            DataTable idList = DataTableUtility.ListToDataTable(ids, "ID");
            parameters.Add(SqlParameterHelper.createSqlParameter("@IDList", SqlDbType.Structured, idList));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));
            SqlParameter recordCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(recordCount);

            db.FetchSP(SP_DELETE_STYLES_BY_IDS, parameters).GetFirstTable();
            return (int)recordCount.Value;
        }

        /// <summary>
        /// Builds one profile from its row and attaches its merged translations and styles from the
        /// shared result tables. LogoID is read without .Value, so a null logo stays null, and
        /// RowVersion falls back to null. The ID must be set before the two Populate calls, which
        /// filter by it.
        /// </summary>
        private CustomizationProfile FromDbRow(DataRow row, DataTable translationTable, DataTable styleTable)
        {
            CustomizationProfile customizationProfile = new CustomizationProfile();
            customizationProfile.id = row.GetFromDB<int>("PKID").Value;
            customizationProfile.description = row.GetFromDB("Description");
            customizationProfile.logoId = row.GetFromDB<int>("LogoID");
            customizationProfile.createdBy = row.GetFromDB("CreatedBy");
            customizationProfile.createdWhen = row.GetFromDB<DateTime>("CreatedWhen");
            customizationProfile.updatedBy = row.GetFromDB("UpdatedBy");
            customizationProfile.updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen");
            customizationProfile.rowVersion = row.GetFromDB<byte[]>("RowVersion", null);
            customizationProfile.translations = this.PopulateTranslationsFromDataTable(customizationProfile.id, translationTable);
            customizationProfile.styles = this.PopulateStylesFromDataTable(customizationProfile.id, styleTable);
            return customizationProfile;
        }

        /// <summary>
        /// Section and Tag are stored as integers and turned back into enum values with
        /// EnumUtility.GetByIndex; the .Value calls require each column and each conversion to
        /// yield a value.
        /// </summary>
        private Translation TranslationFromDbRow(DataRow row)
        {
            Translation translation = new Translation();
            translation.id = row.GetFromDB<int>("PKID").Value;
            translation.profileId = row.GetFromDB<int>("ProfileID").Value;
            translation.section = EnumUtility.GetByIndex<CustomizationEnums.SECTION>(row.GetFromDB<int>("Section").Value).Value;
            translation.tag = EnumUtility.GetByIndex<CustomizationEnums.TAG>(row.GetFromDB<int>("Tag").Value).Value;
            translation.translation = row.GetFromDB("Translation");
            return translation;
        }

        /// <summary>
        /// Property is stored as an integer and converted the same way as translation sections and
        /// tags.
        /// </summary>
        private Style StyleFromDbRow(DataRow row)
        {
            Style cssEntry = new Style();
            cssEntry.id = row.GetFromDB<int>("PKID").Value;
            cssEntry.profileId = row.GetFromDB<int>("ProfileID").Value;
            cssEntry.property = EnumUtility.GetByIndex<CustomizationEnums.STYLE>(row.GetFromDB<int>("Property").Value).Value;
            cssEntry.value = row.GetFromDB("Value");
            return cssEntry;
        }

        /// <summary>
        /// PublishedProfileID is read with .Value, so every site row the procedure returns must
        /// carry a profile ID.
        /// </summary>
        private SiteProfile SiteProfileFromDbRow(DataRow row)
        {
            SiteProfile siteProfile = new SiteProfile();
            siteProfile.id = row.GetFromDB<int>("PKID").Value;
            siteProfile.siteId = row.GetFromDB("SiteID");
            siteProfile.siteName = row.GetFromDB("SiteName");
            siteProfile.publishedProfileId = row.GetFromDB<int>("PublishedProfileID").Value;
            return siteProfile;
        }

        /// <summary>
        /// Keeps only default rows and the requested profile's rows from the shared table with a
        /// DataTable.Select filter. For profile 7 the filter is "ProfileID IN (-1, 7)"; for the
        /// default profile it becomes "ProfileID IN (-1, -1)".
        /// </summary>
        private Translations PopulateTranslationsFromDataTable(int profileId, DataTable table)
        {
            Translations translations = new Translations();
            string profileConditional = $"ProfileID IN (-1, {profileId})";
            DataRow[] rows = table.Select(profileConditional);
            foreach (DataRow row in rows)
            {
                translations.Add(this.TranslationFromDbRow(row));
            }
            translations = this.ConsolidateTranslationProfiles(translations, profileId);
            return translations;
        }

        /// <summary>
        /// Drops each default row that the requested profile overrides by section and tag, leaving
        /// one entry per overridden pair. Take defaults (S1,T1,"Hello") and (S1,T2,"Bye") plus
        /// profile 7's (S1,T1,"Hi"): profile 7 gets (S1,T2,"Bye") and (S1,T1,"Hi"). For the default
        /// profile the list is returned unchanged.
        /// </summary>
        private Translations ConsolidateTranslationProfiles(Translations translations, int profileRequested) 
        {
            if (profileRequested == -1) return translations;
            // The overrides are copied into their own list first, so the loop does not walk the
            // list it removes from.
            Translations currentTranslations = new Translations(translations.FindAll(x => x.profileId == profileRequested));
            foreach (Translation overridenTranslation in currentTranslations)
            {
                translations.Remove(translations.Find(x => x.profileId == -1 && x.section == overridenTranslation.section && x.tag == overridenTranslation.tag));
            }
            return translations;
        }

        private Styles PopulateStylesFromDataTable(int profileId, DataTable table)
        {
            Styles styles = new Styles();
            string profileConditional = $"ProfileID IN (-1, {profileId})";
            DataRow[] rows = table.Select(profileConditional);
            foreach (DataRow row in rows)
            {
                styles.Add(this.StyleFromDbRow(row));
            }
            styles = this.ConsolidateStyleProfiles(styles, profileId);
            return styles;
        }

        /// <summary>
        /// Same merge as for translations, keyed on the style property: each default row whose
        /// property the requested profile also sets is dropped.
        /// </summary>
        private Styles ConsolidateStyleProfiles(Styles styles, int profileRequested)
        {
            if (profileRequested == -1) return styles;
            Styles currentStyles = new Styles(styles.FindAll(x => x.profileId == profileRequested));
            foreach (Style overridenStyle in currentStyles)
            {
                styles.Remove(styles.Find(x => x.profileId == -1 && x.property == overridenStyle.property));
            }
            return styles;
        }

        /// <summary>
        /// Shared profile columns for insert and update: the description is declared with size 50,
        /// and the requestor string from the user with size 50.
        /// </summary>
        private List<SqlParameter> GetParameters(CustomizationProfile customizationProfile, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@Description", SqlDbType.VarChar, customizationProfile.description, 50));
            parameters.Add(SqlParameterHelper.createSqlParameter("@LogoID", SqlDbType.Int, customizationProfile.logoId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parameters;
        }

        /// <summary>
        /// Section and tag enums are sent as Int parameters. The translation text is given size -1,
        /// the value SqlClient uses for varchar(max), unlike the fixed sizes used elsewhere.
        /// </summary>
        private List<SqlParameter> GetTranslationParameters(Translation translation, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@ProfileID", SqlDbType.Int, translation.profileId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Section", SqlDbType.Int, translation.section));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Tag", SqlDbType.Int, translation.tag));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Translation", SqlDbType.VarChar, translation.translation, -1));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parameters;
        }

        /// <summary>
        /// Property is sent as an Int and the style value with size 200.
        /// </summary>
        private List<SqlParameter> GetStyleParameters(Style cssEntry, User user)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlParameterHelper.createSqlParameter("@ProfileID", SqlDbType.Int, cssEntry.profileId));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Property", SqlDbType.Int, cssEntry.property));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Value", SqlDbType.VarChar, cssEntry.value, 200));
            parameters.Add(SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50));

            return parameters;
        }

        #region SPROCS
        //Customization profile SPROCS
        private const string SP_SELECT_ALL_IDS = "spWS_SelectAllCustomizationProfileIds";
        private const string SP_SELECT_BY_IDS = "spWS_SelectCustomizationProfilesByIds";
        private const string SP_INSERT = "spWS_InsertCustomizationProfile";
        private const string SP_UPDATE = "spWS_UpdateCustomizationProfile";
        private const string SP_DELETE_BY_IDS = "spWS_DeleteCustomizationProfilesByIds";
        /// <summary>
        /// Limit on non-default profiles, enforced by EnforceMaxNumberOfProfiles and placed into
        /// the MAX_ALLOWED_PROFILES_REACHED message.
        /// </summary>
        public const int MAX_NUMBER_OF_ALLOWED_PROFILES = 5;

        //Customization profile error messages
        private const string ENTITY_DOES_NOT_EXIST_ERR_FMT = "No customization profile with ID '{0}' was found";
        private const string ENTITY_OUT_OF_SYNC_ERR_FMT = "The customization profile with ID '{0}' has been modified by another user";
        /// <summary>
        /// Used by both Edit and Remove for any negative ID.
        /// </summary>
        private const string DEFAULT_PROFILE_CANNOT_BE_MODIFIED = "Default customization profile cannot be modified";
        public const string MAX_ALLOWED_PROFILES_REACHED = "You have reached the maximum number of allowed custom profiles. You cannot create additional profiles. Maximum number of allowed custom profiles is {0}.";

        /// <summary>
        /// Renders one (section, tag) pair from enum descriptions; the pairing and duplicate
        /// messages join several of these with commas.
        /// </summary>
        public const string BAD_COMBINATION_FMT = "({0}, {1})";
        public const string INVALID_SECTION_TAG_PAIRING_ERR_FMT = "Invalid (Section, Tag) pairing(s) found in translations: {0}";
        public const string DUPLICATE_SECTION_TAG_PAIRING_ERR_FMT = "Duplicate (Section, Tag) pairing(s) found in translations: {0}";
        public const string DUPLICATE_STYLE_OPTION_ERR_FMT = "Duplicate style option(s) found in CSS properties: {0}";

        //Style SPROCS
        private const string SP_INSERT_STYLE = "spWS_InsertCssEntry";
        private const string SP_UPDATE_STYLE = "spWS_UpdateCssEntry";
        private const string SP_DELETE_STYLES_BY_IDS = "spWS_DeleteCssEntrysByIds";

        private const string STYLE_DOES_NOT_EXIST_ERR_FMT = "No css entry with ID '{0}' was found";

        //CSS formatting
        public const string ROOT = ":root";
        /// <summary>
        /// Formats a CSS custom property declaration, with {0} as the name after the two leading
        /// dashes and {1} as the value.
        /// </summary>
        public const string CSS_FMT = "--{0}: {1};";


        //Publishing SPROCS
        private const string SP_PUBLISH = "spWS_PublishCustomizationProfile";

        //Site Profile SPROCS
        private const string SP_SELECT_ALL_SITE_IDS = "spWS_SelectAllSiteIds";
        private const string SP_SELECT_SITE_PROFILE_BY_SITE_IDS = "spWS_SelectSiteProfilesBySiteIds";

        //Site profile error messages
        public const string SITE_PROFILE_DOES_NOT_EXIST_ERR_FMT = "No site profile with Site ID '{0}' was found";
        #endregion
    }
}
