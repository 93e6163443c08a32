// Stands in for LordeVan.Utilities.Database.DatabaseUtility of the maker's utility library (not published), which
// decrypted a report format's SQL script and ran it on the product's database. Its encryption is not known, so the
// script is sent as given to the database named by the "RemoteServer" app setting (the SQL Server stand-in, which
// records it in its calls.log).
using System;
using System.Configuration;

namespace LordeVan.Utilities.Database
{
    public static class DatabaseUtility
    {
        private const string CONNECTION_SETTING = "RemoteServer";

        public static void DecryptAndRunSqlScript(string sqlScript, string description, decimal version)
        {
            if (string.IsNullOrWhiteSpace(sqlScript)) return;
            string connectionString = ConfigurationManager.AppSettings[CONNECTION_SETTING];
            if (string.IsNullOrWhiteSpace(connectionString))
                throw new ConfigurationErrorsException(string.Format("The app setting '{0}' is not set.", CONNECTION_SETTING));
            new General.dbUtility(connectionString).FetchNonSP(string.Format("-- {0} ({1}){2}{3}", description, version, Environment.NewLine, sqlScript));
        }
    }
}
