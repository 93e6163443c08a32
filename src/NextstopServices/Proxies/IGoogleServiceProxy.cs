/*
 * Declares a single token check returning a bool, with clientIP optional and null by default.
 */
namespace LordeVan.MiddleTier.NextstopServices.Proxies
{
    public interface IGoogleServiceProxy
    {
        bool DoCaptchaVerification(string token, string clientIP = null);
    }
}
