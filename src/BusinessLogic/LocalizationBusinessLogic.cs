using LordeVan.MiddleTier.DataAccess;
using log4net;
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.BusinessLogic
{
    public static class LocalizationBusinessLogic
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LocalizationBusinessLogic));

        /// <summary>
        /// This gets a list of localization values for all entities and attributes.
        /// </summary>
        /// <returns></returns>
        public static List<spXI_GetLocalizationValuesResult> GetLocalizationValues()
        {
            try
            {
                return LocalizationRepository.GetLocalizationValues();
            }
            catch (Exception ex)
            {
                // Logged here and then rethrown, so the failure still reaches the caller.
                _log.Warn(ex.Message, ex);
                throw;
            }
        }       
    }
}
