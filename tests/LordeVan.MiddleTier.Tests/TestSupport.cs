using HttpStandIns;
using System;
using Xunit;

// The tests share the SQL Server stand-in's data folder, the configured cache and the local HTTP stand-ins.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>The HTTP stand-ins that the URL settings of App.config point at, started on first use.</summary>
    public static class StandIns
    {
        /// <summary>
        /// Lazy, so port 18081 is bound only when a test first reads Licensing.
        /// </summary>
        private static readonly Lazy<LicensingServerStandIn> licensing =
            new Lazy<LicensingServerStandIn>(() => new LicensingServerStandIn("http://127.0.0.1:18081/"));

        public static LicensingServerStandIn Licensing => licensing.Value;
    }
}
