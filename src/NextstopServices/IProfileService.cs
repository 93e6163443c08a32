/*
 * Declares reads of global profile settings and of values taken from them, such as the server
 * postal code, card processing method, pieces/weight calculation method and license key
 * permissions, plus an Edit that returns bool and getters for the RapidShip message, logo and
 * update URL.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.Utility;
using System;
using LordeVan.Library.DataAccess;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IProfileService
    {
        string getRapidShipMessage();

        /// <summary>
        /// The Obsolete attribute makes every caller of this getter raise a compiler warning that
        /// points to the customization profile service for logos.
        /// </summary>
        [Obsolete("Only used by Rapidship Client. Use CustomizationProfileService to retrieve logo for Rapidship instead.")]
        byte[] getRapidShipLogo();
        string getRapidShipUpdateURL();
        string GetServerPostalCode();
        bool Edit(GlobalProfile profile, User user);
        ProfileEnums.CREDIT_CARD_PROCESSING_METHOD GetCreditCardProcessingMethod();
        ProfileEnums.PIECES_WEIGHT_CALC_METHOD GetPiecesWeightCalculationMethod(TopLevelEnums.TYPE_SELECTOR type);
        /// <summary>
        /// applyCache defaults to true, so callers that do not name it get the default path.
        /// </summary>
        GlobalProfile GetGlobalProfile(bool applyCache = true);
        LicenseKeyPermissions GetLicenseKeyPermissions();
    }
}
