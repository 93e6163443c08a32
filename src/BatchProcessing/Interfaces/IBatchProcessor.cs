namespace LordeVan.MiddleTier.BatchProcessing.Interfaces
{
    /// <summary>
    /// An interface for a class that serves as a generic batch processor.
    /// </summary>
    /// <typeparam name="T">The type of object to be processed in the batch</typeparam>
    public interface IBatchProcessor<T>
    {
        /// <summary>
        /// Adds the specified entry to the private batch dataset
        /// </summary>
        /// <param name="entry">The entry to be added to the batch</param>
        void AddBatchEntry(T entry);
        /// <summary>
        /// Returns a list of all elements currently in this processor's batch
        /// </summary>
        /// <returns>An array of elements (can be null, but not generally helpful)</returns>
        T[] ViewBatchContents();
        /// <summary>
        /// Processes the current batch as defined by the internal logic of this class.
        /// </summary>
        void ProcessBatch();
    }
}
