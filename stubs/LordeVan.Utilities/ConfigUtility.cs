// Stands in for LordeVan.Utilities.ConfigUtility of the maker's utility library (not served by any registry).
// AppSettings key names (each key is the constant's own name) and the defaults the callers imply.
// The callers read them through LordeVan.MiddleTier.Utilities.AppSettingsUtility.GetValue(key, default[, range]).
// No host is fixed here: every service host comes from its setting; without it the host part is empty.
using System;

namespace LordeVan.Utilities
{
    public static class ConfigUtility
    {
        // Caching (CacheUtility.CachingEnabled)
        public const string ENABLE_CACHING_KEY = nameof(ENABLE_CACHING_KEY);

        // Api usage audit batching (BatchProcessor, TimedApiAuditBatchProcessor)
        public const string API_AUDIT_MAX_BATCH_SIZE_KEY = nameof(API_AUDIT_MAX_BATCH_SIZE_KEY);
        public const int DEFAULT_API_AUDIT_MAX_BATCH_SIZE = 100;
        public static readonly Tuple<int, int> API_AUDIT_MAX_BATCH_SIZE_RANGE = Tuple.Create(1, 10000);

        public const string API_AUDIT_BATCH_TIMER_FREQUENCY_MILLIS_KEY = nameof(API_AUDIT_BATCH_TIMER_FREQUENCY_MILLIS_KEY);
        public const int DEFAULT_API_AUDIT_BATCH_TIMER_FREQUENCY_MILLIS = 60000;
        public static readonly Tuple<int, int> API_AUDIT_BATCH_TIMER_FREQUENCY_MILLIS_RANGE = Tuple.Create(1000, 3600000);

        // Bulk re-rating (RatingService): MaxDegreeOfParallelism of Parallel.ForEach
        public const string BULK_ORDER_RERATE_MAX_PARALLELISM_KEY = nameof(BULK_ORDER_RERATE_MAX_PARALLELISM_KEY);
        public const int DEFAULT_BULK_ORDER_RERATE_MAX_PARALLELISM = 4;
        public static readonly Tuple<int, int> MAX_ALLOWED_MAX_PARALLELISM_RANGE_FOR_ORDER_RERATE = Tuple.Create(1, 32);

        public const string BULK_ROUTE_STOP_RERATE_MAX_PARALLELISM_KEY = nameof(BULK_ROUTE_STOP_RERATE_MAX_PARALLELISM_KEY);
        public const int DEFAULT_BULK_ROUTE_STOP_RERATE_MAX_PARALLELISM = 4;
        public static readonly Tuple<int, int> MAX_ALLOWED_MAX_PARALLELISM_RANGE_FOR_ROUTE_STOP_RERATE = Tuple.Create(1, 32);

        // ActiveReports service (ActiveReportsServiceProxy): base URL + path
        public const string ACTIVE_REPORTS_SERVICE_URL_KEY = nameof(ACTIVE_REPORTS_SERVICE_URL_KEY);
        public const string DEFAULT_ACTIVE_REPORTS_SERVICE_URL = "";
        public const string ACTIVE_REPORTS_SERVICE_RECORD_PDF_PATH_KEY = nameof(ACTIVE_REPORTS_SERVICE_RECORD_PDF_PATH_KEY);
        public const string DEFAULT_ACTIVE_REPORTS_SERVICE_RECORD_PDF_PATH = "/GenerateRpxReportPdf";
        public const string ACTIVE_REPORTS_SERVICE_INVOICE_PDF_PATH_KEY = nameof(ACTIVE_REPORTS_SERVICE_INVOICE_PDF_PATH_KEY);
        public const string DEFAULT_ACTIVE_REPORTS_SERVICE_INVOICE_PDF_PATH = "/GenerateInvoiceRpxPdf";
        public const string ACTIVE_REPORTS_SERVICE_DATASET_BYTE_PATH_KEY = nameof(ACTIVE_REPORTS_SERVICE_DATASET_BYTE_PATH_KEY);
        public const string DEFAULT_ACTIVE_REPORTS_SERVICE_DATASET_BYTE_PATH = "/RecordsetByteFromDataTable";
        public const string ACTIVE_REPORTS_SERVICE_RETRIES_KEY = nameof(ACTIVE_REPORTS_SERVICE_RETRIES_KEY);
        public const int DEFAULT_ACTIVE_REPORTS_RETRIES = 3;

        // Google reCAPTCHA (GoogleServiceProxy): the verification address and the secret come from settings only
        public const string RECAPTCHA_VERIFICATION_ADDRESS_KEY = nameof(RECAPTCHA_VERIFICATION_ADDRESS_KEY);
        public const string DEFAULT_RECAPTCHA_VERIFICATION_ADDRESS = "";
        public const string RECAPTCHA_SECRET_KEY_KEY = nameof(RECAPTCHA_SECRET_KEY_KEY);
        public const string DEFAULT_RECAPTCHA_SECRET_KEY = "";

        // Nextstop licensing service (LicensingServiceProxy): {protocol}://{domain}{service path}{call path}
        public const string NEXTSTOP_LICENSING_PROTOCOL_KEY = nameof(NEXTSTOP_LICENSING_PROTOCOL_KEY);
        public const string DEFAULT_NEXTSTOP_LICENSING_PROTOCOL = "https";
        public const string NEXTSTOP_LICENSING_DOMAIN_KEY = nameof(NEXTSTOP_LICENSING_DOMAIN_KEY);
        public const string DEFAULT_NEXTSTOP_LICENSING_DOMAIN = "";
        public const string NEXTSTOP_LICENSING_WEB_SERVICE_PATH_KEY = nameof(NEXTSTOP_LICENSING_WEB_SERVICE_PATH_KEY);
        public const string DEFAULT_NEXTSTOP_LICENSING_WEB_SERVICE_PATH = "";
        public const string NEXTSTOP_LICENSING_API_USAGE_AUDIT_KEY = nameof(NEXTSTOP_LICENSING_API_USAGE_AUDIT_KEY);
        public const string DEFAULT_NEXTSTOP_LICENSING_API_USAGE_AUDIT_PATH = "/ApiUsageAudit";
        public const string NEXTSTOP_LICENSING_CUSTOMER_LOGIN_AUDIT_KEY = nameof(NEXTSTOP_LICENSING_CUSTOMER_LOGIN_AUDIT_KEY);
        public const string DEFAULT_NEXTSTOP_LICENSING_CUSTOMER_LOGIN_AUDIT = "/CustomerLoginAudit";
        public const string NEXTSTOP_LICENSING_DISTANCE_PATH_KEY = nameof(NEXTSTOP_LICENSING_DISTANCE_PATH_KEY);
        public const string DEFAULT_NEXTSTOP_LICENSING_DISTANCE_PATH = "/Distance";
        public const string NEXTSTOP_LICENSING_VALIDATION_PATH_KEY = nameof(NEXTSTOP_LICENSING_VALIDATION_PATH_KEY);
        public const string DEFAULT_NEXTSTOP_LICENSING_STREET_VALIDATION_PATH = "/AddressValidation";

        // Advanced-Find SOAP service (AdvancedFindServiceProxy): {protocol}://{domain}{service path}
        public const string ADVANCED_FIND_PROTOCOL_KEY = nameof(ADVANCED_FIND_PROTOCOL_KEY);
        public const string DEFAULT_ADVANCED_FIND_PROTOCOL = "https";
        public const string ADVANCED_FIND_DOMAIN_KEY = nameof(ADVANCED_FIND_DOMAIN_KEY);
        public const string DEFAULT_ADVANCED_FIND_DOMAIN = "";
        public const string ADVANCED_FIND_WEB_SERVICE_PATH_KEY = nameof(ADVANCED_FIND_WEB_SERVICE_PATH_KEY);
        public const string DEFAULT_ADVANCED_FIND_WEB_SERVICE_PATH = "";

        // Google Cloud Print (CloudPrintService): the service's base URL
        public const string GOOGLE_CLOUD_PRINT_URL_KEY = nameof(GOOGLE_CLOUD_PRINT_URL_KEY);
        public const string DEFAULT_GOOGLE_CLOUD_PRINT_URL = "https://www.google.com/cloudprint";

        // Folder of the product's configuration files (DistanceService); the same folder BusinessLogicHelperMethods reads Azure.config from
        public const string DEFAULT_APP_CONFIG_FILE_LOCATION = @"C:\ProgramData\Alrora\Configuration\";
    }
}
