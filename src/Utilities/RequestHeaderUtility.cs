using System.Linq;
using System.ServiceModel.Web;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.MiddleTier.Utilities {
    public class RequestHeaderUtility {
        /// <summary>
        /// Header values are compared with each member's description text. For RapidshipClient that
        /// text comes from its Description attribute.
        /// </summary>
        public enum CallingApplication {
            CXTWCF = 0,
            MOS = 1,
            NSM = 2,
            XDW = 3,
            [System.ComponentModel.Description("Rapidship Client")]
            RapidshipClient = 4,
            Rapidship = 5,
            XImport = 6
        }

        #region obtaining the calling application
        /// <summary>
        /// A method for getting the Calling Application from the Header Values.
        /// </summary>
        /// <returns>Returns a String of the form 'Calling Application' which is set inside of the WEB.CONFIG file.</returns>
        public static string GetCallingApplication() {
            // Returns null when there is no web operation context, as outside a WCF web request,
            // or when the header is absent.
            return WebOperationContext.Current?.IncomingRequest?.Headers?["CallingApplication"];
        }

        /// <summary>
        /// A method for getting the calling application which defaults to CXTWCF in the case the header value
        /// is null or incorrect.
        /// </summary>
        /// <returns>string</returns>
        public static string GetValidCallingApplicationOrDefault() {
            // A missing or unrecognized header falls back to the member name "CXTWCF".
            return CallingApplicationIsValid() ? GetCallingApplication() : RequestHeaderUtility.CallingApplication.CXTWCF.ToString();
        }

        /// <summary>
        /// A method for checking and seeing if a particular application matches the calling application
        /// </summary>
        /// <param name="app"></param>
        /// <returns>Bool, True if the calling app param is the calling app</returns>
        public static bool CallingApplicationMatches(CallingApplication app) {
            return GetValidCallingApplicationOrDefault().Equals(app.GetDescription());
        }

        /// <summary>
        /// A method for checking if any of the params listed matches the calling application
        /// </summary>
        /// <param name="apps"></param>
        /// <returns></returns>
        public static bool CallingApplicationMatches(params CallingApplication[] apps) {
            var callingApp = GetValidCallingApplicationOrDefault();

            // Passing no apps always returns false.
            return apps.Any<CallingApplication>( x => x.GetDescription().Equals(callingApp) );
        }

        /// <summary>
        /// A method for checking if the calling application is valid
        /// </summary>
        /// <returns>bool, true if it is valid, false if null or invalid</returns>
        public static bool CallingApplicationIsValid() {
            // The header counts as valid only when its text maps to a CallingApplication
            // description.
            return EnumUtility.GetByDescription<CallingApplication>( GetCallingApplication() ) != null;
        }
        #endregion obtaining the calling application

        #region obtaining the application version

        /// <summary>
        /// A method for getting the request Application version from the Header Values
        /// </summary>
        /// <returns></returns>
        public static string GetCallingApplicationVersion() {
            // The version header is returned as sent, without validation, and is null under the
            // same conditions as the calling application header.
            return WebOperationContext.Current?.IncomingRequest?.Headers?["Version"];
        }
        #endregion obtaining the application version
    }
}
