using System;
using System.Data.Common;
using System.Data.Linq;
using System.Linq;
using log4net;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet;

namespace LordeVan.MiddleTier.DataAccess
{
    /// <summary>
    /// Reads and writes signature records through a LINQ to SQL data context built on each call
    /// from the configured connection string. GetSignature and the two check methods call stored
    /// procedures and copy their rows into result objects. CreateSignature and UpdateSignature
    /// insert or modify a tblSignature row and submit it. Each method opens and disposes its own
    /// context, so calls share no state, and read failures are logged at Warn level before being
    /// rethrown.
    /// </summary>
    public static class SignatureRepository
    {
        #region private members

        private static readonly ILog _log = LogManager.GetLogger(typeof(RouteStopParcelRepository));

        #endregion

        #region public methods

        /// <summary>
        /// Returns the one matching row projected into spGetSignatureResult, or the type's default
        /// when the procedure yields no rows. More than one row makes SingleOrDefault throw, and
        /// that exception is logged and rethrown.
        /// </summary>
        public static spGetSignatureResult GetSignature(byte? type, string pkid)
        {
            spGetSignatureResult Signature;

            using (var ctx = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    var dbBreakResult = from rs in ctx.XInternetGetSignature(type, pkid)
                                        select new spGetSignatureResult
                                        {
                                            PKID = rs.PKID,
                                            Signature = rs.Signature,
                                            MaxWidth = rs.MaxWidth,
                                            MaxHeight = rs.MaxHeight
                                        };

                    // The rows are read here, inside the using block, while the context and its
                    // connection are still open.
                    Signature = dbBreakResult.SingleOrDefault();
                }
                catch (Exception ex)
                {
                    _log.Warn(ex.Message, ex);
                    throw;
                }
            }
            return Signature;
        }

        /// <summary>
        /// Runs the create-check procedure for the given key and type and returns every row as an
        /// ErrorDTO. It only reports the rows and leaves the caller to decide whether to go ahead.
        /// </summary>
        public static System.Collections.Generic.List<ErrorDTO> GetSignatureCreateCheck(int opkid, short type)
        {
            System.Collections.Generic.List<ErrorDTO> Errors;

            using (var ctx = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    var errResults = from p in ctx.XInternetGetSignatureCreateCheck(opkid, type)
                                     select new ErrorDTO { Result = p.Result, ErrMsg = p.ErrMsg, Response1 = p.Response1 };

                    Errors = errResults.ToList();
                }
                catch (Exception ex)
                {
                    _log.Warn(ex.Message, ex);
                    throw;
                }
            }
            return Errors;
        }

        /// <summary>
        /// Follows the same pattern as the create check, but calls the update-check procedure.
        /// </summary>
        public static System.Collections.Generic.List<ErrorDTO> GetSignatureUpdateCheck(int opkid, short type)
        {
            System.Collections.Generic.List<ErrorDTO> Errors;

            using (var ctx = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                try
                {
                    var errResults = from p in ctx.XInternetGetSignatureUpdateCheck(opkid, type)
                                     select new ErrorDTO { Result = p.Result, ErrMsg = p.ErrMsg, Response1 = p.Response1 };

                    Errors = errResults.ToList();
                }
                catch (Exception ex)
                {
                    _log.Warn(ex.Message, ex);
                    throw;
                }
            }
            return Errors;
        }

        /// <summary>
        /// Inserts one new row. It returns true on success and throws on failure instead of
        /// returning false.
        /// </summary>
        public static bool CreateSignature(SignatureDTO signature)
        {
            using (var ctx = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                tblSignature dbSignature = new tblSignature();

                try
                {
                    dbSignature.PKID = signature.PKID;
                    // Convert.ToByte throws if Type is outside 0 to 255 or cannot be converted,
                    // and that exception passes through the bare catch unchanged.
                    dbSignature.Type = Convert.ToByte(signature.Type);
                    dbSignature.Signature = signature.Signature;
                    ctx.tblSignatures.InsertOnSubmit(dbSignature);
                    ctx.SubmitChanges();

                    return true;
                }
                catch (ChangeConflictException ex)
                {
                    // A concurrency conflict during submit is wrapped in a plain Exception, with
                    // the original kept as InnerException.
                    throw new Exception("Conflict occurred.", ex);
                }
                catch
                {
                    throw;
                }
            }
        }

        public static bool UpdateSignature(SignatureDTO signature)
        {
            using (var ctx = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
            {
                // The lookup sits outside the try, so any failure here, including more than one
                // row with this PKID, propagates directly.
                var dbSignature = ctx.tblSignatures.SingleOrDefault(rs => rs.PKID == signature.PKID);

                // Unlike CreateSignature, a missing row is reported as false rather than as an
                // exception.
                if (dbSignature == null)
                    return false;

                try
                {
                    dbSignature.PKID = signature.PKID;
                    dbSignature.Type = Convert.ToByte(signature.Type);
                    dbSignature.Signature = signature.Signature;
                    // The context tracks the fetched row, so SubmitChanges writes the changed
                    // values back as an UPDATE.
                    ctx.SubmitChanges();

                    return true;
                }
                catch (ChangeConflictException ex)
                {
                    throw new Exception("Conflict occurred.", ex);
                }
                catch
                {
                    throw;
                }
            }
        }

        #endregion
    }
}
