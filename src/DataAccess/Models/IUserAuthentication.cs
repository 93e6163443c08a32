using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    /// <summary>
    /// Represents a user authenticated object instance
    /// </summary>
    public interface IUserAuthentication
    {
        string GetUserString();

        /// <summary>
        /// Has a setter, so the whole permission map can be swapped out, not only edited.
        /// </summary>
        Dictionary<string, bool> permissions { get; set; }
    }
}
