using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet;
using log4net;
using System;

namespace LordeVan.MiddleTier.BusinessLogic
{
    /// <summary>
    /// Thin layer over SignatureRepository. Create and update run a database check first and turn a
    /// failed check into an exception.
    /// </summary>
    public static class SignatureBusinessLogic
    {
        #region "Logging Properties"
        /// <summary>The log4 net declaration</summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(SignatureBusinessLogic));
        #endregion

        /// <summary>
        /// This method returns a signature for a given type and pkid
        /// </summary>
        /// <param name="type">The type of signature to get</param>
        /// <param name="pkid">The pkid of the signature</param>
        /// <returns>Signature pointer to a data transfer object</returns>
        public static spGetSignatureResult GetSignature(byte? type, string pkid)
        {
            try
            {
                return SignatureRepository.GetSignature(type, pkid);
            }
            catch (Exception ex)
            {
                _log.Warn(ex.Message, ex);
                // throw; keeps the original stack trace, so callers still see the repository's
                // exception after it is logged.
                throw;
            }
        }

        /// <summary>
        /// This method creates a signature
        /// </summary>
        /// <param name="signature">The signature to be created</param>
        /// <returns>True if the signature was created, otherwise false</returns>
        public static bool CreateSignature(SignatureDTO signature)
        {
            //confirm that the pkid is valid
            ErrorDTO errorDTO = SignatureRepository.GetSignatureCreateCheck(signature.PKID, signature.Type)[0];
            //if the errorDTO is null then an error occurred retrieving from the database
            if (errorDTO == null)
            {
                throw new Exception("There was an error accessing the database");
            }

            //if the result is 0 then the signature cannot be created
            if (errorDTO.Result == 0)
            {
                // The row's ErrMsg becomes the exception message as stored.
                throw new Exception(errorDTO.ErrMsg);
            }

            //continue to create the signature
            try
            {
                // Reached only when the check row exists and its Result is not 0, so a false
                // return comes only from the repository.
                return SignatureRepository.CreateSignature(signature);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same flow as CreateSignature, but the pre-check is GetSignatureUpdateCheck, so that
        /// check decides whether the update proceeds.
        /// </summary>
        public static bool UpdateSignature(SignatureDTO signature)
        {
            //confirm that the pkid is valid
            ErrorDTO errorDTO = SignatureRepository.GetSignatureUpdateCheck(signature.PKID, signature.Type)[0];
            //if the errorDTO is null then an error occurred retrieving from the database
            if (errorDTO == null)
            {
                throw new Exception("There was an error accessing the database");
            }

            //if the result is 0 then no signature exists so do not update
            if (errorDTO.Result == 0)
            {
                throw new Exception(errorDTO.ErrMsg);
            }

            //continue to update the signature
            try
            {
                return SignatureRepository.UpdateSignature(signature);
            }
            catch
            {
                throw;
            }
        }
    }
}
