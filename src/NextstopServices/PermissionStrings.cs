namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Names used in a dispatcher (XD) user's permission XML
    /// </summary>
    public static class PermissionStrings
    {
        /// <summary>
        /// These are the element names looked up in the permission XML, so each value must match
        /// the XML spelling and case exactly. Being const, every value is compiled into calling
        /// assemblies, which must be rebuilt after a value changes.
        /// </summary>
        public const string ALLOWEDBUSINESSUNITS = "AllowedBusinessUnits";
        public const string ALLOWEDCUSTOMPROCEDURES = "AllowedCustomProcedures";
        public const string ALLOWEDFLEETS = "AllowedFleets";
        public const string ALLOWEDQUERYGROUPS = "AllowedQueryGroups";
        public const string BUSINESSUNITS = "BusinessUnits";
        public const string CUSTOMPROCEDURES = "CustomProcedures";
        public const string CUSTOM_REPORTS = "CustomReports";
        public const string DATABASE_BACKUP_SETTINGS = "DatabaseBackupSettings";
        public const string DATABASE_BACKUP_SETTINGS_EDIT = "DatabaseBackupSettingsEdit";
        public const string DISPATCH = "Dispatch";
        public const string FIND = "Find";
        public const string MAIL_STARTAGENT = "Mail_StartAgent";
        public const string MAIL_STARTSTOP = "Mail_StartStop";
        public const string OSD = "OSD";
        public const string SETCXTREPORTSPASSWORD = "SetCXTReportsPassword";
        public const string TROUBLESHOOTING = "Troubleshooting";

        public const string LASTRUNVERSION = "LastRunVersion";
    }
}
