using HttpStandIns;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Proxies;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.Security;
using System;
using System.Configuration;
using System.Linq;
using System.Security.Authentication;
using Xunit;
using static LordeVan.MiddleTier.Tests.PlatformTests;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>Sign-in, tokens, passwords and reCAPTCHA.</summary>
    public class SignInTests
    {
        private static readonly Lazy<RecaptchaStandIn> recaptcha = new Lazy<RecaptchaStandIn>(() =>
            new RecaptchaStandIn("http://127.0.0.1:18082/", new Uri(ConfigurationManager.AppSettings["RECAPTCHA_VERIFICATION_ADDRESS_KEY"]).AbsolutePath,
                ConfigurationManager.AppSettings["RECAPTCHA_SECRET_KEY_KEY"]));

        [Fact]
        public void TokenLookupGivesTheSignedInUserOfEachKind()
        {
            AuthenticatedEntity inet = UserUtilities.GetAuthenticatedEntityByToken("tok-inet-A1");
            AuthenticatedEntity worker = UserUtilities.GetAuthenticatedEntityByToken("tok-worker-B2");

            Assert.Equal(501, inet.PKID);
            Assert.Equal(AuthenticationEnums.AUTHENTICATION_TYPES.INTERNET_USER, inet.UserType);
            var inetAuth = Assert.IsType<InternetUserAuthentication>(inet.AuthenticatedUser);
            Assert.Equal("webshop", inetAuth.UserID);
            Assert.True(inetAuth.isSuperUser);
            Assert.Equal(AuthenticationEnums.AUTHENTICATION_TYPES.WORKER, worker.UserType);
            Assert.Equal(7, Assert.IsType<WorkerAuthentication>(worker.AuthenticatedUser).workerId);
            // An unknown token gives null, not an exception.
            Assert.Null(UserUtilities.GetAuthenticatedEntityByToken("tok-never-issued"));
        }

        [Fact]
        public void InternetUserSignsInWithTheHashedPasswordOnly()
        {
            InternetUserDTO signedIn = null;
            // Collects any hashed-password update made during sign-in.
            var rehash = CallsDuring("spWS_UpdateInetUserHashedPassword", () => signedIn = InetUserBusinessLogic.GetInternetUserWithAuthentication("webshop", "Secret#1"));

            Assert.Equal("webshop", signedIn.UserID);
            Assert.True(signedIn.CanViewRoutes);
            Assert.False(signedIn.CanModifyRouteStops);
            Assert.Empty(rehash);   // already hashed: nothing to store
            // The password check is case-sensitive: "secret#1" fails where "Secret#1" passes.
            Assert.Null(InetUserBusinessLogic.GetInternetUserWithAuthentication("webshop", "secret#1"));
            // A wrong old password returns false instead of throwing.
            Assert.False(new InetUserService().ChangePassword("webshop", "Wrong#1", "NewSecret#2"));
        }

        [Fact]
        public void AClearTextAdditionalPasswordIsAcceptedAndStoredHashed()
        {
            // The additional password is stored in clear, is accepted, and is written back once as
            // a "$s2$" hash.
            var stored = CallsDuring("spWS_UpdateInetUserHashedAdditionalPassword",
                () => Assert.NotNull(InetUserBusinessLogic.GetInternetUserWithAuthentication("webshop", "survey-2019")));

            string line = Assert.Single(stored);
            Assert.Contains("@USER_ID='webshop'", line);
            Assert.Contains("@HASHED_PW='$s2$", line);
        }

        [Fact]
        public void TokenIsIssuedForTheRightPasswordAndOnlyItsHashIsStored()
        {
            var auth = new AuthenticationService();
            string token = null;
            // Only the token's hash reaches spWS_InsertToken. UserType is 0 here, 1 for drivers
            // and 2 for dispatchers.
            var inserted = CallsDuring("spWS_InsertToken", () => token = auth.CreateInternetUserToken("webshop", "Secret#1"));

            string line = Assert.Single(inserted);
            Assert.Contains($"@TokenHash='{Crypto.createTokenHash(token)}'", line);
            Assert.DoesNotContain(token, line);
            Assert.Contains("@UserType=0", line);

            // The failed attempt is recorded before the AuthenticationException reaches the
            // caller.
            var attempts = CallsDuring("spWS_RecordLoginAttempt", () =>
                Assert.Throws<AuthenticationException>(() => auth.CreateInternetUserToken("webshop", "Secret#2")));
            Assert.Contains("@Succeeded=0", Assert.Single(attempts));
        }

        [Fact]
        public void PasswordResetByTokenStoresTheNewHashAndDispatchersAreRefused()
        {
            var service = new UserService();
            var stored = CallsDuring("spWS_UpdateInetUserHashedPassword", () => service.ForgotPasswordReset("reset-inet-1", "Brand#New1"));
            Assert.Contains("@USER_ID='webshop'", Assert.Single(stored));

            // A dispatcher's reset token is not supported, and an unknown reset token is reported
            // as missing.
            Assert.Throws<NotImplementedException>(() => service.ForgotPasswordReset("reset-xd-1", "Brand#New1"));
            Assert.Throws<EntityDoesNotExistException>(() => service.ForgotPasswordReset("reset-unknown", "Brand#New1"));
            // Too-short and empty passwords are refused for drivers and workers.
            Assert.Throws<DataValidationException>(() => new AuthenticationService().SetDriverPassword(4, "abc"));
            Assert.Throws<DataValidationException>(() => new AuthenticationService().SetWorkerPassword(7, ""));
        }

        [Fact]
        public void DispatcherSignsInWithTheStoredPasswordAndCarriesTheStoredPermissions()
        {
            var auth = new AuthenticationService();
            // The stored password is "Desk#46001", so the lower-case first letter fails.
            Assert.Throws<AuthenticationException>(() => auth.CreateXdUserToken(new XdUserAuthenticationRequest("signin-disp", "desk#46001", "push-9")));

            AuthenticatedEntity entity = null;
            var inserted = CallsDuring("spWS_InsertToken", () => entity = auth.CreateAndValidateXdUserAuth("signin-disp", "Desk#46001"));
            string line = Assert.Single(inserted);
            // The entity's TokenHash carries the value that is hashed again for storage. That
            // value itself must not appear in the call.
            Assert.Contains($"@TokenHash='{Crypto.createTokenHash(entity.TokenHash)}'", line);
            Assert.DoesNotContain(entity.TokenHash, line);
            Assert.Contains("@UserType=2", line);

            // the recursive permissions (those the dispatcher's own checks read), with the recursive on-screen display flag
            var signedIn = Assert.IsType<XdUserAuthentication>(entity.AuthenticatedUser);
            Assert.True(signedIn.permissions["Orders"]);
            Assert.False(signedIn.permissions["EditOrders"]);
            Assert.True(signedIn.permissions["OSD"]);

            // a live token gives its user back without the password
            AuthenticatedEntity live = auth.CreateAndValidateXdUserAuth("signin-disp", null, "tok-signin-46001");
            Assert.Equal(46001, live.PKID);
            Assert.False(Assert.IsType<XdUserAuthentication>(live.AuthenticatedUser).permissions["EditOrders"]);
        }

        [Fact]
        public void DriverSignsInOnlyWhenActiveAndWithTheRightPassword()
        {
            var auth = new AuthenticationService();
            // A wrong-case password fails. Driver 46003 is refused as not active.
            Assert.Throws<AuthenticationException>(() => auth.CreateDriverToken(46001, "road#46001", "android", "9.1", "push-1"));
            Assert.Contains("not active", Assert.Throws<AuthenticationException>(() => auth.CreateDriverToken(46003, "Road#46003", "android", "9.1", "push-1")).Message);

            string token = null;
            var inserted = CallsDuring("spWS_InsertToken", () => token = auth.CreateDriverToken(46001, "Road#46001", "android", "9.1", "push-1"));
            string line = Assert.Single(inserted);
            Assert.Contains($"@TokenHash='{Crypto.createTokenHash(token)}'", line);
            Assert.Contains("@UserType=1", line);
            // The device details are stored as JSON, with TestInfo written as null.
            Assert.Contains("\"DriverID\":46001,\"TestInfo\":null,\"DeviceType\":\"android\",\"AppVersion\":\"9.1\",\"PushToken\":\"push-1\"", line);

            // a password still stored in clear is accepted once and stored hashed
            AuthenticatedEntity entity = null;
            var rehash = CallsDuring("spWS_UpdateDriverHashedPassword", () => entity = auth.CreateAndValidateDriverAuth(46002, "road46002", "ios", "9.2", "push-2"));
            Assert.Contains("@DRIVER_ID=46002", Assert.Single(rehash));
            Assert.Contains("@HASHED_PW='$s2$", rehash[0]);
            Assert.Equal(46002, Assert.IsType<DriverAuthentication>(entity.AuthenticatedUser).DriverID);

            // The token decides the user. Driver 46001 is passed but token 46002 yields PKID
            // 46002.
            AuthenticatedEntity live = auth.CreateAndValidateDriverAuth(46001, null, null, null, null, "tok-signin-46002");
            Assert.Equal(46002, live.PKID);
        }

        [Fact]
        public void RecaptchaPassesOnlyATokenMadeForTheClient()
        {
            string secret = ConfigurationManager.AppSettings["RECAPTCHA_SECRET_KEY_KEY"];
            var stand = recaptcha.Value;
            var proxy = new GoogleServiceProxy();

            // A token is bound to both the secret and the client address. A different address or a
            // guessed secret fails.
            Assert.True(proxy.DoCaptchaVerification(RecaptchaStandIn.TokenFor(secret, "198.51.100.7"), "198.51.100.7"));
            Assert.False(proxy.DoCaptchaVerification(RecaptchaStandIn.TokenFor(secret, "198.51.100.7"), "198.51.100.8"));
            Assert.False(proxy.DoCaptchaVerification(RecaptchaStandIn.TokenFor("guessed-secret", "198.51.100.7"), "198.51.100.7"));
            // The proxy sends the configured secret on every verification.
            Assert.Equal(secret, stand.Requests.Last().Query["secret"]);
        }
    }
}
