using log4net;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XDispatch;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;

namespace LordeVan.MiddleTier.DataAccess
{
    /// <summary>
    /// Every method opens its own data context and disposes it before returning, so no entity or
    /// query outlives the call.
    /// </summary>
    public static class ParcelTypeRepository
    {
        /// <summary>
        /// Gets all parcel types
        /// </summary>
        /// <returns>All parcel types</returns>
        public static List<ParcelTypeDTO> GetParcelTypes()
        {
            using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    // The projection runs in SQL. DimWtDenominator maps to
                    // DimensionalWeightDenominator and timestamp to Timestamp;
                    // ParcelTypeListFromDTOList maps the same pairs back, so a new column must be
                    // added in both places.
                    var parcelTypesQry = from pt in dc.ParcelTypes
                                         select new ParcelTypeDTO() { ParcelTypeID = pt.ParcelTypeID, 
                                                                      Description = pt.Description,
                                                                      StandardHeight = pt.StandardHeight,
                                                                      StandardLength = pt.StandardLength,
                                                                      StandardWeight = pt.StandardWeight,
                                                                      StandardWidth = pt.StandardWidth,
                                                                      AllowXTracking = pt.AllowXTracking,
                                                                      DimensionalWeightDenominator = pt.DimWtDenominator,															  
                                                                      UpdatedWhen = pt.UpdatedWhen,
                                                                      Timestamp = pt.timestamp};

                    // ToList runs the query while the context is still open. Returning the query
                    // itself would fail once the using block disposes the context.
                    return parcelTypesQry.ToList();
                }

                catch (Exception ex)
                {
                    // The error is logged at Debug only, and "throw;" rethrows it with its
                    // original stack trace.
                    _log.Debug(ex.Message, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Get the translations for all parcel types
        /// </summary>
        public static List<ParcelTypeTranslationDTO> GetAllParcelTypeTranslations()
        {
            using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    var parcelTypeTranslations = from ptt in dc.ParcelTypeTranslations
                                             select new ParcelTypeTranslationDTO()
                                             {
                                                ParcelTypeID = ptt.ParcelTypeID,
                                                Translation = ptt.Translation,
                                                CustID = ptt.CustID
                                             };
                    return parcelTypeTranslations.ToList();
                }

                catch (Exception ex)
                {
                    _log.Debug(ex.Message, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Get the translations for a parcel type
        /// </summary>
        public static List<ParcelTypeTranslationDTO> GetParcelTypeTranslations(byte? parcelTypeId)
        {
            using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    // Only the parcel type filter is supplied; the other two procedure arguments
                    // are always null here.
                    var parcelTypeTranslations = dc.GetParcelTypeTranslations(parcelTypeId, null, null)
                                             .Select(ptt => new ParcelTypeTranslationDTO()
                                             {
                                                ParcelTypeID = ptt.ParcelTypeID,
                                                Translation = ptt.Translation,
                                                CustID = ptt.CustID
                                             });
                    return parcelTypeTranslations.ToList();
                }

                catch (Exception ex)
                {
                    _log.Debug(ex.Message, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes a parcel type
        /// </summary>
        /// <param name="parcelTypeID">The id of the parcel type to delete</param>
        /// <returns>True if successful</returns>
        public static bool DeleteParcelType(int parcelTypeID)
        {
            using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    // The method never returns false. Any failure in the procedure surfaces as an
                    // exception.
                    dc.DeleteParcelType(parcelTypeID, null);
                    return true;
                }

                catch (Exception ex)
                {
                    _log.Debug(ex.Message, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Submits changes to "ParcelTypes" table
        /// </summary>
        /// <param name="inserted">The list of inserted parcel type DTOs</param>
        /// <param name="updated">The list of updated parcel type DTOs</param>
        /// <param name="deleted">The list of deleted parcel type DTOs</param>
        /// <returns>True if successful</returns>
        public static bool SubmitParcelTypeChanges(List<ParcelTypeDTO> inserted, List<ParcelTypeDTO> updated, List<ParcelTypeDTO> deleted)
        {
            // The scope exists before SubmitChanges opens the connection, so that connection
            // enlists in it and all three kinds of change commit or roll back together.
            TransactionScope ts = new TransactionScope();
            SyradexDataDataContext dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString());

            // These conversions run before the try block. A null list throws here, unlogged,
            // before anything is submitted, so pass empty lists for "no changes".
            List<ParcelType> insertedParcelTypes = ParcelTypeListFromDTOList(inserted);
            List<ParcelType> updatedParcelTypes = ParcelTypeListFromDTOList(updated);
            List<ParcelType> deletedParcelTypes = ParcelTypeListFromDTOList(deleted);

            try
            {
                dc.ParcelTypes.InsertAllOnSubmit(insertedParcelTypes);

                // With asModified set to true, the rows are updated without first being loaded.
                // LINQ to SQL allows this only if the entity has a version member or no update
                // checks. If timestamp is that member, a stale value from the DTO makes
                // SubmitChanges throw ChangeConflictException.
                dc.ParcelTypes.AttachAll(updatedParcelTypes, true);

                // LINQ to SQL rejects DeleteAllOnSubmit for entities the context is not tracking,
                // so the deleted rows are attached first.
                dc.ParcelTypes.AttachAll(deletedParcelTypes);
                dc.ParcelTypes.DeleteAllOnSubmit(deletedParcelTypes);

                // One SubmitChanges sends the inserts, updates and deletes together.
                dc.SubmitChanges();
                // Complete is reached only after SubmitChanges succeeds. Without it, disposing the
                // scope rolls everything back.
                ts.Complete();
            }
            catch (Exception ex)
            {
                _log.Debug(ex.Message, ex);
                throw;
            }
            finally
            {
                // The scope is disposed before the context. It commits only if Complete was
                // called.
                if (ts != null) { ts.Dispose(); }
                if (dc != null) { dc.Dispose(); }
            }
            return true;
        }

        /// <summary>
        /// Submits changes to "ParcelTypeTranslations" table
        /// </summary>
        /// <param name="inserted">The list of inserted parcel type translation DTOs</param>
        /// <param name="updated">The list of updated parcel type translation DTOs</param>
        /// <param name="deleted">The list of deleted parcel type translation DTOs</param>
        /// <returns>True if successful</returns>
        public static bool SubmitParcelTypeTranslationsChanges(List<ParcelTypeTranslationDTO> inserted, List<ParcelTypeTranslationDTO> updated, List<ParcelTypeTranslationDTO> deleted)
        {
            // The same pattern as SubmitParcelTypeChanges: the ambient scope must exist before
            // SubmitChanges opens the connection.
            TransactionScope ts = new TransactionScope();
            SyradexDataDataContext dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString());

            // A null list throws here, before the try block, and is not logged.
            List<ParcelTypeTranslation> insertedParcelTypeTranslations = ParcelTypeTranslationsListFromDTOList(inserted);
            List<ParcelTypeTranslation> updatedParcelTypeTranslations = ParcelTypeTranslationsListFromDTOList(updated);
            List<ParcelTypeTranslation> deletedParcelTypeTranslations = ParcelTypeTranslationsListFromDTOList(deleted);

            try
            {
                dc.ParcelTypeTranslations.InsertAllOnSubmit(insertedParcelTypeTranslations);

                // Attaching as modified depends on the entity's mapping accepting updates of rows
                // the context never loaded.
                dc.ParcelTypeTranslations.AttachAll(updatedParcelTypeTranslations, true);

                // Deleted rows are attached first, because DeleteAllOnSubmit refuses untracked
                // entities.
                dc.ParcelTypeTranslations.AttachAll(deletedParcelTypeTranslations);
                dc.ParcelTypeTranslations.DeleteAllOnSubmit(deletedParcelTypeTranslations);

                dc.SubmitChanges();
                // If this line is not reached, disposing the scope in the finally block rolls back
                // every change.
                ts.Complete();
            }
            catch (Exception ex)
            {
                _log.Debug(ex.Message, ex);
                throw;
            }
            finally
            {
                if (ts != null) { ts.Dispose(); }
                if (dc != null) { dc.Dispose(); }
            }
            return true;
        }

        /// <summary>
        /// Toggles the values of a list of parcel types for multiple customers
        /// </summary>
        /// <param name="parcelTypeIDs">The list of parcel types</param>
        /// <param name="add">Whether to add or remove the parcel type from the relevant customers</param>
        /// <returns>True if successful</returns>
        public static bool AddOrRemoveParcelTypesOnAllCustomers(List<int> parcelTypeIDs, bool add)
        {
            using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    // Ids are sent as one comma-separated string; for example, [3, 7] becomes
                    // "3,7" and an empty list becomes "". A null list throws here.
                    dc.ParcelTypesOnOffMultiple(string.Join(",", parcelTypeIDs.ToArray()), add);
                    return true;
                }

                catch (Exception ex)
                {
                    _log.Debug(ex.Message, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Remove a parcel type from all customers, primarily for checks when deleting a parcel type.
        /// </summary>
        /// <param name="parcelTypeID">The parceltype to remove</param>
        /// <returns>True if successful</returns>
        public static bool RemoveParcelTypeFromAllCustomers(int parcelTypeID)
        {
            using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    // Only the remove direction is ever requested from this method.
                    dc.ParcelTypesOnOff(parcelTypeID, false);
                    return true;
                }

                catch (Exception ex)
                {
                    _log.Debug(ex.Message, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Converts a list of parcel type DTOs to a list of ParcelType objects
        /// </summary>
        /// <param name="dtoList">The list of parcel type DTOs to convert</param>
        /// <returns>The list of converted ParcelType Objects</returns>
        private static List<ParcelType> ParcelTypeListFromDTOList(List<ParcelTypeDTO> dtoList)
        {
            // New entity instances are built, detached from any context, so a fresh context can
            // attach or insert them. Timestamp and UpdatedWhen are copied so updates carry the
            // values the client read.
            var converted = from p in dtoList
                            select new ParcelType()
                            {
                                ParcelTypeID = p.ParcelTypeID,
                                Description = p.Description,
                                StandardLength = p.StandardLength,
                                StandardWidth = p.StandardWidth,
                                StandardHeight = p.StandardHeight,
                                StandardWeight = p.StandardWeight,
                                AllowXTracking = p.AllowXTracking,
                                DimWtDenominator = p.DimensionalWeightDenominator,								
                                UpdatedWhen = p.UpdatedWhen,
                                timestamp = p.Timestamp
                            };
            return converted.ToList();
        }

        /// <summary>
        /// Converts a list of parcel type translation DTOs to a list of ParcelTypeTranslation objects
        /// </summary>
        /// <param name="dtoList">The list of parcel type translation DTOs to convert</param>
        /// <returns>The list of converted ParcelTypeTranslation Objects</returns>
        private static List<ParcelTypeTranslation> ParcelTypeTranslationsListFromDTOList(List<ParcelTypeTranslationDTO> dtoList)
        {
            var converted = from p in dtoList
                            select new ParcelTypeTranslation()
                            {
                                CustID = p.CustID,
                                Translation = p.Translation,
                                ParcelTypeID = Convert.ToByte(p.ParcelTypeID),
                            };
            return converted.ToList();
        }

        /// <summary>
        /// Used for logging
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(ParcelTypeRepository));
    }
}
