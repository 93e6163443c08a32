/*
 * Adds periodic flushing to the API audit batch processor: a System.Timers.Timer raises Elapsed at
 * a set interval, and the handler processes whatever the inner batch holds, alongside the
 * size-triggered processing inherited from the base. Constructors take the interval either from
 * passed TimerParams or from app settings, falling back to the default if reading the setting
 * throws.
 */
using LordeVan.MiddleTier.BatchProcessing.Interfaces;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Timers;
using LordeVan.MiddleTier.NextstopServices.Proxies.Requests;
using LordeVan.MiddleTier.BatchProcessing.SupportingClasses;
using LordeVan.Utilities;
using log4net;

namespace LordeVan.MiddleTier.BatchProcessing.Impls
{
    /// <summary>A batch processor that periodically processes the batch based on a timer interval, utilizing the <see cref="ApiAuditBatchProcessor"/></summary>
    public class TimedApiAuditBatchProcessor : ApiAuditBatchProcessor, ITimedBatchProcessor<ApiUsageDetail>
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(TimedApiAuditBatchProcessor));
        private static ILog Log => _log;

        /// <summary>
        /// The timer is static, so every instance shares it: each constructed instance adds its own
        /// handler and overwrites Interval, AutoReset and Enabled with its own values.
        /// </summary>
        public static readonly Timer timer = new Timer();
        int API_AUDIT_BATCH_TIMER_FREQUENCY_MILLIS;
        private const string CONFIG_ERR_PREFIX = @"Exception while obtaining config data: ";
        private const string BATCH_TIMER_FREQUENCY_DEBUG_LOG_FMT = @"Set Batch Timer Frequency (ms) to: {0}";

        public TimedApiAuditBatchProcessor() : base()
        {
            Initialize(null);
        }

        /// <summary>
        /// Passing null params means the interval comes from configuration, as in the parameterless
        /// constructor.
        /// </summary>
        public TimedApiAuditBatchProcessor(int maxBatchSize) : this(maxBatchSize, null)
        {
        }

        public TimedApiAuditBatchProcessor(int maxBatchSize, TimerParams parms) : base(maxBatchSize)
        {
            Initialize(parms);
        }

        public void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            // Runs on a timer thread; with an empty queue the action still runs but sends nothing.
            instance.ProcessBatch();
        }

        private void Initialize(TimerParams parms)
        {
            ConfigureTimer(parms);
        }

        private void ConfigureTimer(TimerParams parms = null)
        {
            // Null params give the configured interval with AutoReset and Enabled both true, so
            // the timer starts firing repeatedly at once.
            parms = parms == null ? GetDefaultTimerParams() : parms;
            timer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            timer.Interval = parms.intervalMillis;
            timer.AutoReset = parms.autoReset;
            timer.Enabled = parms.enabled; // <-- must set last, since some properties--such as Interval--cannot be changed while the timer is enabled
        }

        private TimerParams GetDefaultTimerParams()
        {
            PopulateConfigData();
            return new TimerParams(API_AUDIT_BATCH_TIMER_FREQUENCY_MILLIS, true, true);
        }

        private void PopulateConfigData()
        {
            try
            {
                API_AUDIT_BATCH_TIMER_FREQUENCY_MILLIS = AppSettingsUtility.GetValue(ConfigUtility.API_AUDIT_BATCH_TIMER_FREQUENCY_MILLIS_KEY,
                        ConfigUtility.DEFAULT_API_AUDIT_BATCH_TIMER_FREQUENCY_MILLIS, ConfigUtility.API_AUDIT_BATCH_TIMER_FREQUENCY_MILLIS_RANGE);

            }
            catch (Exception ex)
            {
                // On any failure the default interval is used, so construction still succeeds.
                Log.Warn(CONFIG_ERR_PREFIX, ex);
                API_AUDIT_BATCH_TIMER_FREQUENCY_MILLIS = ConfigUtility.DEFAULT_API_AUDIT_BATCH_TIMER_FREQUENCY_MILLIS;
            }
            Log.Debug(string.Format(BATCH_TIMER_FREQUENCY_DEBUG_LOG_FMT, API_AUDIT_BATCH_TIMER_FREQUENCY_MILLIS));
        }
    }
}
