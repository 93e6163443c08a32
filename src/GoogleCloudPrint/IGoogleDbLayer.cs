using LordeVan.Utilities.General.GoogleAuth;
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.GoogleCloudPrint
{
    /// <summary>This interface handles the interaction between the application and the database.</summary>
    /// <remarks>Separating this interface out allows the interaction with the database to be stubbed.</remarks>
    public interface IGoogleDbLayer
    {
        /// <summary>This method saves the hash of the plaintext token.</summary>
        /// <remarks>Google handles the generation of the token.</remarks>
        /// <param name="token">Token information returned by the Google.</param>
        /// <param name="user">This is used to log who called this method.</param>
        /// <returns>Returns true if stored successfully; otherwise false.</returns>
        bool SaveGoogleTokenResponse(GoogleTokenResponse token, User user);
        /// <summary>This method retrieves the saved Google token info from the database.</summary>
        /// <returns>Interpretation of the token returned from Google.</returns>
        GoogleTokenResponse GetGoogleTokenResponse();
    }
}
