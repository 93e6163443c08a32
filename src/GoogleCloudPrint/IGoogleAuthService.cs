using LordeVan.Utilities.General.GoogleAuth;
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.GoogleCloudPrint
{
    /// <summary>This interface handles the functionality needed to be able to authenticate with Google.</summary>
    /// <remarks>Google Cloud Print requires the user of the application to authenticate.</remarks>
    public interface IGoogleAuthService
    {
        /// <summary>This method saves the plaintext token along with the hash.</summary>
        /// <param name="token">The Google token response.</param>
        /// <param name="user">This is used to log who called this method.</param>
        void SaveAuthToken(GoogleTokenResponse token, User user);
        
        /// <summary>This method is used to refresh the oAuth2 token from Google.</summary>
        /// <param name="user">This is used to log who called this method.</param>
        void RefreshToken(User user);

        /// <summary>This method checks to see if the token from Google needs to be refreshed.</summary>
        /// <returns>Returns true if the token needs to be refreshed; otherwise false.</returns>
        bool CheckIfTokenExpired();
    }
}
