/*
 * Resolves and caches the SQL Server connection string for the middle tier, derives the database
 * instance name, and passes internet-user customer lookups through with logging and rethrow.
 * GetConnectionString tries three sources in order: the RemoteServer app setting, an Azure.config
 * instance entry chosen from the Windows account name, and registry values read through
 * SyradexRegistryKeys. The first result found is kept in a static field that all callers share for
 * the life of the process. GetInstanceName and the hosted branch of GetConnectionString both build
 * the instance segment by running GetDBInstanceName on the current Windows identity.
 */
using System;
using System.IO;
using System.Linq;
using System.Transactions;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier .DataAccess.DataTransferObjects;
using LordeVan .MiddleTier .DataAccess.DataTransferObjects .XInternet;
using LordeVan.MiddleTier.DataAccess.Models;
using log4net;
using LordeVan.Utilities.CloudUtils;
using System.Configuration;

namespace LordeVan.MiddleTier.BusinessLogic
{
    public  class BusinessLogicHelperMethods
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(BusinessLogicHelperMethods));

        public static string GetInternetUserCustomers(string inetUserID, string connectionString)
        {
            try
            {
                return InetUserBusinessLogic.GetInternetUserCustomers(inetUserID);
            }
            catch (Exception ex)
            {
                // Logs at warning level and rethrows with throw; so the caller still receives the
                // original exception and stack trace.
                _log.Warn(ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// Process-wide cache of the resolved string. It is only assigned inside the lock and, once
        /// non-empty, is never recomputed.
        /// </summary>
        private static string connectionString = string.Empty;
        private readonly static object lockObj = new object();
        public static String GetConnectionString()
        {
            // Fast path that skips the lock. The check is repeated inside the lock so that two
            // threads arriving together resolve the string only once.
            if (!String.IsNullOrEmpty(connectionString))
            {
                return connectionString;
            }

            lock (lockObj)
            {
                if (String.IsNullOrEmpty(connectionString))
                {
                    string remoteConnectionString = ConfigurationManager.AppSettings["RemoteServer"];

                    if (!String.IsNullOrEmpty(remoteConnectionString))
                    {
                        connectionString = remoteConnectionString;
                        return connectionString;
                    }

                    string myname = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                    string[] splitname = myname.Split('-');

                    // Any exception while reading or querying the Azure config is swallowed, so
                    // resolution falls through to the registry; a null instance entry does the
                    // same.
                    try
                    {
                        string azureConfigFileLocation = @"C:\ProgramData\Alrora\Configuration\Azure.config";
                        string localAzureFileLoc = Path.Combine(Directory.GetCurrentDirectory(), "Azure.config");
                        // A copy of Azure.config in the current working directory takes precedence
                        // over the fixed ProgramData location.
                        if (File.Exists(localAzureFileLoc))
                        {
                            azureConfigFileLocation = localAzureFileLoc;
                        }

                        string instance = "GEN";
                        // The account name picks the Azure instance only when splitting on '-'
                        // gives exactly two parts. For example, 'DOMAIN\app-T01' selects 'T01',
                        // while 'DOMAIN\app' or 'a-b-c' falls back to 'GEN'.
                        if (splitname.Length == 2)
                        {
                            instance = splitname[1];
                        }

                        var azureUtils = new AzureUtilities();
                        azureUtils.LoadConfig(azureConfigFileLocation);
                        var instanceInfo = azureUtils.config.instanceInfo[instance];

                        if (instanceInfo != null)
                        {
                            connectionString = instanceInfo.dotNetDbConnectionString;
                            return connectionString;
                        }
                    }
                    catch { }

                    // Constructing SyradexRegistryKeys throws when the registry key lacks
                    // SYRADEXHosted, Server or InitCatalog. That exception leaves this method with
                    // the cache still empty, so the next call tries every source again.
                    SyradexRegistryKeys syradexKeys = new SyradexRegistryKeys();

                    string instanceName = string.Empty;
                    if (syradexKeys.isSyradexHosted)
                    {
                        instanceName = "\\instanceNameHere";
                    }

                    // For hosted systems the data source gets a backslash instance segment whose
                    // literal text is replaced just below. For example, server 'DB01' and account
                    // id '_42' yield 'Data Source=DB01\SYRADEX_42;Initial Catalog=...', followed
                    // by either credentials or integrated security.
                    string tmpConnectionString = "Data Source=" + syradexKeys.server + instanceName + ";Initial Catalog=" + syradexKeys.catalog + ";" + syradexKeys.security;
                    if (syradexKeys.isSyradexHosted)
                    {
                        myname = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                        string myID = GetDBInstanceName(myname);
                        tmpConnectionString = tmpConnectionString.Replace("instanceNameHere", "SYRADEX" + myID);
                    }
                    connectionString = tmpConnectionString;
                }
                return connectionString;
            }
        }

        public static string GetInstanceName()
        {
            // Reads the registry only. It returns the same instance segment the hosted connection
            // string uses, or the bare registry server name when the system is not hosted.
            SyradexRegistryKeys syradexKeys = new SyradexRegistryKeys();
            string instanceName = string.Empty;

            if (syradexKeys.isSyradexHosted)
            {
                string myname = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                string myID = GetDBInstanceName(myname);
                instanceName = "SYRADEX" + myID;
            }
            else
            {
                instanceName = syradexKeys.server;
            }
            return instanceName;
        }


        public static string GetDBInstanceName(string str)
        {
            string dBName = string.Empty;
            // Keeps only digits and the characters . _ @ # $ from the input, then caps the result
            // at 128 characters. 'DOMAIN\svc_42' becomes '_42', and null or whitespace input gives
            // an empty string.
            if (!string.IsNullOrWhiteSpace(str))
                dBName = new string(str.Where(x => x == '.' || x == '_' || x == '@' || x == '#' || x == '$' || char.IsDigit(x)).ToArray());
            return dBName.Substring(0, dBName.Length < 128 ? dBName.Length : 128);
        }
    }
}
