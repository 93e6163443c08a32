using System.Timers;

namespace LordeVan.MiddleTier.BatchProcessing.Interfaces
{
    /// <summary>
    /// A sub-interface of a batch processor defining a timed batch processor.
    /// </summary>
    /// <typeparam name="T">The type of object to be processed in the batch</typeparam>
    public interface ITimedBatchProcessor<T>: IBatchProcessor<T>
    {
        /// <summary>
        /// Defines available actions of a timed batch processor class.
        /// </summary>
        /// <param name="source">The originating source of the timed event (i.e. the timer that started it's clock)</param>
        /// <param name="e">Event args that contain a time stamp defining when the event occurred</param>
        void OnTimedEvent(object source, ElapsedEventArgs e);
    }
}
