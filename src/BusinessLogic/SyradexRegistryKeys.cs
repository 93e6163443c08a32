using System;
using System.Text;
using Microsoft.Win32;

namespace LordeVan.MiddleTier.BusinessLogic
{
    /// <summary>
    /// SyradexRegistryKeys provides access to the server, catalog, isSyradexHosted and the security settings in the registries.
    /// </summary>
    /// <remarks> SyradexRegistryKeys gets server, catalog information from the registry and gets security setting, security string to establish connection strings.</remarks>

    public class SyradexRegistryKeys
    {
        private const string KEY_LOCATION = @"SOFTWARE\Alrora Technology";
        private const string KEY_LOCATION_6432 = @"SOFTWARE\Wow6432Node\Alrora Technology";

        private RegistryKey _syradexKey;
        private bool? _isSyradexHosted;

        private string _server;
        private string _catalog;
        private string _security;

        /// <summary>
        /// SyradexRegistryKeys
        /// </summary>
        /// <returns>Ensures connection to Alrora Technology key in the registry.</returns>
        public SyradexRegistryKeys()
        {
            try
            {
                _syradexKey = null;

                // The plain path is tried before the Wow6432Node path; the first key holding all
                // required values wins.
                RegistryKey localMachine32Key = Registry.LocalMachine.OpenSubKey(KEY_LOCATION);
                RegistryKey localMachine64Key = Registry.LocalMachine.OpenSubKey(KEY_LOCATION_6432);

                // ValidateKey throws when a key exists but lacks a required value, so a partly
                // filled plain key never falls through to the Wow6432Node key. The constructor
                // then rewraps that error as "Problem with Alrora Technology key".
                if (ValidateKey(localMachine32Key))
                {
                    _syradexKey = localMachine32Key;
                }
                else if (ValidateKey(localMachine64Key))
                {
                    _syradexKey = localMachine64Key;
                }
            }
            catch (ObjectDisposedException ode)
            {
                throw new Exception("Unable to read Alrora Technology key.  Key is closed and cannot be read.", ode);
            }
            catch (System.Security.SecurityException se)
            {
                throw new Exception("Security problem accessing Alrora Technology registry key.", se);
            }
            catch (Exception e)
            {
                throw new Exception("Problem with Alrora Technology key in registry.", e);
            }
        }

        /// <summary>
        /// Returns false only for a missing key. An existing key must hold SYRADEXHosted, Server
        /// and InitCatalog, or the exception lists every one that is absent.
        /// </summary>
        private bool ValidateKey(RegistryKey key)
        {
            if (key == null) return false;

            bool syradexHosted = key.GetValue("SYRADEXHosted") != null;
            bool server = key.GetValue("Server") != null;
            bool catalog = key.GetValue("InitCatalog") != null;

            if (!syradexHosted || !server || !catalog)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("No registry values set for ");
                sb.Append(syradexHosted ? string.Empty : " 'SYRADEXHosted'");
                sb.Append(server ? string.Empty : " 'Server'");
                sb.Append(catalog ? string.Empty : " 'InitCatalog'");
                sb.Append(".");

                throw new Exception(sb.ToString());
            }
            return syradexHosted && server && catalog;
        }


        /// <summary>
        /// Boolean to see if the system is hosted by alrora.
        /// </summary>
        /// <value>True / False</value>

        public bool isSyradexHosted
        {
            get
            {
                if (!_isSyradexHosted.HasValue)
                {
                    // Trimmed and compared case-insensitively: only "1" or "true" count as hosted,
                    // and any other value means not hosted. The value is read once per instance.
                    string hosted = _syradexKey.GetValue("SYRADEXHosted").ToString().Trim().ToLower();

                    if (hosted == "1" || hosted == "true")
                    {
                        _isSyradexHosted = true;
                    }
                    else
                    {
                        _isSyradexHosted = false;
                    }
                }
                return _isSyradexHosted.Value;
            }
        }

        /// <summary>
        /// String of the Microsoft SQl server name or IP.
        /// </summary>
        /// <value> Examples: Localhost/instanceName , Server/ databaseName , Subnet/IPAddress </value>
        public string server
        {
            get
            {
                // Read lazily and cached for the life of this object; a new SyradexRegistryKeys
                // re-reads the registry.
                if (_server == null)
                {
                    _server = _syradexKey.GetValue("Server").ToString().Trim();
                }
                return _server;
            }
        }


        /// <summary>
        /// String of the Microsoft SQL catalog name in the server.
        /// </summary>
        /// <value>Examples: Syradex_9.0</value>

        public string catalog
        {
            get
            {
                if (_catalog == null)
                {
                    _catalog = _syradexKey.GetValue("InitCatalog").ToString().Trim();
                }
                return _catalog;
            }
        }

        /// <summary>
        /// String of the security settings for the Microsoft SQL server.
        /// </summary>
        /// <value>Examples: User Id=Username; Password=Password; / Integrated Security=SSPI</value>
        public string security
        {
            get
            {
                if (_security == null)
                {
                    string user = _syradexKey.GetValue("User")?.ToString().Trim();
                    string password = _syradexKey.GetValue("Password")?.ToString().Trim();

                    // SQL authentication is used only when both User and Password are non-empty.
                    // Otherwise Windows integrated security applies. The result is appended last
                    // to the connection string, so it needs no trailing separator.
                    if (!String.IsNullOrEmpty(user) && !string.IsNullOrEmpty(password))
                    {
                        _security = "User Id=" + user + ";" + "Password=" + password + ";";
                    }
                    else
                    {
                        _security = "Integrated Security=SSPI";
                    }
                }
                return _security;
            }
        }
    }
}
