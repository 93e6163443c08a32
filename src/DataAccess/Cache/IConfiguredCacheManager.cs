namespace LordeVan.MiddleTier.DataAccess.Cache
{
    /// <summary>
    /// Interface defining an interable cache manager. Any number of these cache managers are to be iterated and pushed to configured
    /// when the program fires up.
    /// </summary>
    public interface IConfiguredCacheManager: ICacheManager
    {
        /// <summary>
        /// Reset the configured cache manager to force a refresh of the cache for all instances of the cache manager in use.
        /// </summary>
        /// <typeparam name="T">No type needed, but this method can be overridden to retrieve that type and act based on that type if configured</typeparam>
        /// <param name="desiredCacheType">A convient type parameter to signify what the desired state is. The default value for this value is generally Enabled</param>
        void Reset<T>(T desiredCacheType);
    }

}
