using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface IUserService
    {
        /// <summary>
        /// ForgotPasswordReset takes the reset token and the new password.
        /// </summary>
        void SendPasswordResetEmail(string emailAddress, string ipAddress, User.UserType userType);

        void ForgotPasswordReset(string passwordResetToken, string newPassword);
    }
}
