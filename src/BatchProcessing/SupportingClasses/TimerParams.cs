using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.BatchProcessing.SupportingClasses
{
    /// <summary>Parameters associated with configuring a Timer</summary>
    public class TimerParams
    {
        /// <summary>The frequency, in <b>milliseconds</b>, that the Timer will trigger callbacks for external functions</summary>
        public double intervalMillis { get; }
        /// <summary>Whether or not the timer sets the enabled property to false between two <b>Elapsed</b> events (true) or every interval (false)</summary>
        public bool autoReset { get; }
        /// <summary>Whether or not the timer should begin enabled</summary>
        public bool enabled { get; }

        /// <param name="intervalMillis">the time, in <b>milliseconds</b>, between the <b>Elapsed</b> events</param>
        /// <param name="autoReset">whether or not the timer sets the enabled property to false between two <b>Elapsed</b> events (true) or every interval (false)</param>
        /// <param name="enabled">whether or not the timer will raise the <b>Elapsed</b> event</param>
        public TimerParams(double intervalMillis, bool autoReset, bool enabled)
        {
            // The interval is validated before any field is assigned. System.Timers.Timer also
            // rejects a non-positive Interval.
            ValidationUtility.ValidatePositiveDoubleVal(intervalMillis, nameof(intervalMillis));
            this.intervalMillis = intervalMillis;
            // With AutoReset false, System.Timers.Timer raises Elapsed once and then stops until
            // it is enabled again.
            this.autoReset = autoReset;
            this.enabled = enabled;
        }
    }
}
