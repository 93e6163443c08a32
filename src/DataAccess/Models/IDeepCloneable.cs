namespace LordeVan.MiddleTier.DataAccess.Models
{
    /// <summary>
    /// Generates the clone of the underlying data class, this is used extensively on our DALs and Managers to allow passing and returning cloned objects
    /// so we do not have any changes made to the highly cached objects, because our cache objects are also static of data and we are employing the 
    /// singleton DESIGN patterns for our managers, the cached objects are as even more static of data so no-one can alter any of the data that resides in 
    /// the managers cache.  :)
    /// </summary>
    public interface IDeepCloneable
    {
        /// <summary>
        /// Returns object, so every caller has to cast the result back to the concrete type it
        /// cloned.
        /// </summary>
        object DeepClone();
    }
}
