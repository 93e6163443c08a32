/*
 * Groups a driver authentication result: the driver, a checked-in flag, mobile option settings,
 * dispatch addresses, a token and a version string.
 */
using System.Collections.Generic;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class DriverAuthenticationResponse : SyradexBase
    {
        public DriverAuthenticationResponse(){}

        public List<string> dispatchAddress { get; set; }

        public Driver driver { get; set; }

        public bool checkedIn { get; set; }

        public MobileOptionSet driverConfigSettings { get; set; }

        public string token { get; set; }

        public string xdVersion { get; set; }
    }
}
