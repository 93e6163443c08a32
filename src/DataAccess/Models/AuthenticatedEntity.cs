using LordeVan.MiddleTier.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using LordeVan.Utilities.JSON;
using LordeVan.Utilities.General;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class AuthenticatedEntity : SyradexBase
    {
        #region Properties
        public int PKID { get; set; } // The Primary key from the DB tables
        public string UserID { get; set; } // This is the name of the user that is authenticated
        public string TokenHash { get; set; } // This is a simple string of encrypted data we have generated and stored in the cache
        public AuthenticationEnums.AUTHENTICATION_TYPES UserType { get; set; } // The kind of user, used to read the authenticated user back



        private object _authenticatedUser;
        // The user this object authenticates
        public object AuthenticatedUser 
        {
            get 
            {
                switch (this.UserType) 
                {
                    case AuthenticationEnums.AUTHENTICATION_TYPES.DRIVER:
                        // If the user has already been deserialized, which becomes possible when the property is used multiple times, then re-serializing
                        // will cause it to throw an error.  This will stop that from happening.
                        if (this._authenticatedUser != null && this._authenticatedUser.GetType() != typeof(DriverAuthentication))
                            this._authenticatedUser = this._authenticatedUser.ToString().DeserializeJson<DriverAuthentication>();
                        break;
                    case AuthenticationEnums.AUTHENTICATION_TYPES.INTERNET_USER:
                        if (this._authenticatedUser != null && this._authenticatedUser.GetType() != typeof(InternetUserAuthentication))
                            this._authenticatedUser = this._authenticatedUser.ToString().DeserializeJson<InternetUserAuthentication>();
                        break;
                    case AuthenticationEnums.AUTHENTICATION_TYPES.DISPATCHER:
                        if (this._authenticatedUser != null && this._authenticatedUser.GetType() != typeof(XdUserAuthentication))
                            this._authenticatedUser = this._authenticatedUser.ToString().DeserializeJson<XdUserAuthentication>();
                        break;
                    case AuthenticationEnums.AUTHENTICATION_TYPES.WORKER:
                        if (this._authenticatedUser != null && this._authenticatedUser.GetType() != typeof(WorkerAuthentication))
                            this._authenticatedUser = this._authenticatedUser.ToString().DeserializeJson<WorkerAuthentication>();
                        break;
                }
                return this._authenticatedUser;
            }
            set 
            {
                this._authenticatedUser = value;
            }
        }
        public DateTime LoginTime { get; set; } // The date/time the authentication was generated, stored in GMT time
        public DateTime ExpirationTime { get; set; } // The date/time the authentication will expire, stored in GMT time
        #endregion
        #region Constructors
        public AuthenticatedEntity() : base() { }
        #endregion
    }

    public class DriverAuthentication : SyradexBase, IUserAuthentication
    {
        #region Properties
        public int DriverID { get; set; } // Certainly used for the drivers
        public string TestInfo { get; set; } // String flag determining whether this request comes from an automated test
        public string DeviceType { get; set; }
        public string AppVersion { get; set; }
        public string PushToken { get; set; }
        public Dictionary<string, bool> permissions { get; set; } = new Dictionary<string, bool>();
        #endregion
        #region Constructors
        public DriverAuthentication() : base() { }
        #endregion

        #region Methods
        public string GetUserString()
        {
            return DriverID.ToString();
        }
        #endregion
    }

    public class InternetUserAuthentication : SyradexBase, IUserAuthentication
    {
        #region Properties
        public string UserID { get; set; }
        public string TestInfo { get; set; } // String flag determining whether this request comes from an automated test
        public bool isSuperUser { get; set; }
        public Dictionary<string, bool> permissions { get; set; }
        #endregion

        #region Constructors
        public InternetUserAuthentication() : base()
        {
            this.permissions = new Dictionary<string, bool>();
        }
        #endregion

        #region Methods
        public string GetUserString()
        {
            return this.UserID;
        }
        #endregion
    }

    public class WorkerAuthentication : SyradexBase, IUserAuthentication
    {
        #region Properties
        public int workerId { get; set; }
        public Dictionary<string, bool> permissions { get; set; } = new Dictionary<string, bool>();
        #endregion

        #region Constructors
        public WorkerAuthentication() { }
        #endregion

        #region Methods
        public string GetUserString()
        {
            return this.workerId.ToString();
        }
        #endregion
    }
    public class XdUserAuthentication : SyradexBase, IUserAuthentication
    {
        #region Properties
        public string userID { get; set; }
        public string deviceType { get; set; }
        public string appVersion { get; set; }
        public string pushToken { get; set; }
        public Dictionary<string, bool> permissions { get; set; } = new Dictionary<string, bool>();
        public bool isSuperUser { get; set; }
        #endregion

        #region Constructors
        public XdUserAuthentication() : base() { }
        #endregion

        #region Methods
        public string GetUserString()
        {
            return this.userID;
        }
        #endregion
    }


    public class XdUserAuthenticationRequest : SyradexBase
    {
        #region Properties
        public string userID { get; set; }
        public string password { get; set; }
        public string pushToken { get; set; }
        public string deviceType { get; set; }
        public string appVersion { get; set; }
        #endregion

        #region Constructors
        public XdUserAuthenticationRequest() : base()
        {
            this.password = string.Empty;
            this.userID = string.Empty;
            this.pushToken = string.Empty;
        }

        public XdUserAuthenticationRequest(string userID, string password, string pushToken) 
        {
            this.password = password;
            this.pushToken = pushToken;
            this.userID = userID;
        }

        #endregion
    }

}
