/*
 * Holds five feature flags and a creation time; ToBinaryString packs the flags into a
 * five-character string of 0s and 1s.
 */
using System;
using System.Text;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class LicenseKeyPermissions : SyradexBase
    {
        public LicenseKeyPermissions()
        {
            createdWhen = DateTime.Now;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so createdWhen is stamped with local time
        /// before the flags are set.
        /// </summary>
        public LicenseKeyPermissions(bool enableXDispatch, bool enableXInternet, bool enableXRoute, bool enableXStream, bool enableXMobileAndXTracking) : this()
        {
            xDispatchEnabled = enableXDispatch;
            xInternetEnabled = enableXInternet;
            xRouteEnabled = enableXRoute;
            xStreamEnabled = enableXStream;
            xMobileAndXTrackingEnabled = enableXMobileAndXTracking;
        }

        public bool xDispatchEnabled { get; set; }
        public bool xInternetEnabled { get; set; }
        public bool xRouteEnabled { get; set; }
        public bool xStreamEnabled { get; set; }
        public bool xMobileAndXTrackingEnabled { get; set; }
        public DateTime createdWhen { get; set; }

        /// <summary>
        /// Convert.ToInt32 turns each flag into 1 or 0 in a fixed order: dispatch, internet, route,
        /// stream, then mobile-and-tracking. For example, (true, false, true, false, true) gives
        /// "10101". createdWhen is not included.
        /// </summary>
        public string ToBinaryString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Convert.ToInt32(this.xDispatchEnabled));
            sb.Append(Convert.ToInt32(this.xInternetEnabled));
            sb.Append(Convert.ToInt32(this.xRouteEnabled));
            sb.Append(Convert.ToInt32(this.xStreamEnabled));
            sb.Append(Convert.ToInt32(this.xMobileAndXTrackingEnabled));
            return sb.ToString();
        }
    }
}
