/*
 * Declares one call that sends a request body string, with repeatNumber defaulting to 0, and
 * returns a WebResponse.
 */
using System.Net;

namespace LordeVan.MiddleTier.NextstopServices.Proxies
{
    public interface IAdvancedFindServiceProxy
    {
        WebResponse CreateWebRequestAndRun(string requestBody, int repeatNumber = 0);
    }
}
