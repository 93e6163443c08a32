using LordeVan.MiddleTier.BatchProcessing.Interfaces;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using log4net;
using LordeVan.Utilities;

namespace LordeVan.MiddleTier.BatchProcessing.BaseClasses
{
    /// <summary>A simple batch processor for entries of type <b><typeparamref name="T"/></b></summary>
    public class BatchProcessor<T> : IBatchProcessor<T>, IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(BatchProcessor<T>));
        private static ILog Log => _log;

        /// <summary>
        /// Entries leave only through DequeueBatch, one TryDequeue at a time, so two drains running
        /// together split the items and never share one.
        /// </summary>
        protected readonly ConcurrentQueue<T> batch = new ConcurrentQueue<T>();
        /// <summary>
        /// Taken only by the size-triggered drain in AddBatchEntry. ProcessBatch called directly or
        /// from Dispose does not take it.
        /// </summary>
        private readonly object lockObj = new object();

        private int TRIGGER_BATCH_PROCESSING_MAX_SIZE;
        /// <summary>The action to be used when a triggered batch processing is <see cref="ProcessBatch">dequeued</see></summary>
        protected readonly Action<IList<T>> processBatchAction;

        private bool disposed = false;

        /// <param name="processBatchAction">the action used when the batch processor is triggered</param>
        public BatchProcessor(Action<IList<T>> processBatchAction)
        {
            ValidationUtility.ValidateArgumentNonNull(processBatchAction, "Action delegate to process batch");

            this.processBatchAction = processBatchAction;
            // Without an explicit size, the trigger size comes from app settings.
            PopulateConfigData();
        }

        /// <inheritdoc cref="BatchProcessor{T}(Action{IList{T}})"/>
        /// <param name="maxBatchSize">the amount of entries before the action is triggered</param>
        public BatchProcessor(Action<IList<T>> processBatchAction, int maxBatchSize)
        {
            ValidationUtility.ValidateArgumentNonNull(processBatchAction, "Action delegate to process batch");
            ValidationUtility.ValidateArgumentNonNull(maxBatchSize, nameof(maxBatchSize));

            this.processBatchAction = processBatchAction;
            // This constructor uses the given size and never reads app settings.
            this.TRIGGER_BATCH_PROCESSING_MAX_SIZE = maxBatchSize;
        }

        /// <summary>Appends an individual entry to the batch</summary>
        /// <remarks>If the batch threshold is reached, then the batch will trigger</remarks>
        /// <param name="entry">the individual entry to be added</param>
        public void AddBatchEntry(T entry)
        {
            Log.Debug($"Adding Batch Entry. Total Size = {batch.Count}, TriggerSize={TRIGGER_BATCH_PROCESSING_MAX_SIZE}");
            batch.Enqueue(entry);
            // This check runs without the lock so most adds skip locking. It is repeated under the
            // lock because another thread may have drained the queue in between.
            if (batch.Count >= TRIGGER_BATCH_PROCESSING_MAX_SIZE)
            {
                lock (lockObj)
                {
                    // ensure multiple threads don't trigger batch processing back-to-back
                    if (batch.Count >= TRIGGER_BATCH_PROCESSING_MAX_SIZE)
                    {
                        Log.Debug("Batch Processing Size reached - triggering dequeue");
                        // The action runs on this thread while the lock is held, so other adders
                        // that reach the threshold wait until it returns.
                        ProcessBatch();
                    }
                }
            }
        }

        /// <summary>Converts the batch queue into a list</summary>
        /// <returns>the entire batch queue as a list</returns>
        public T[] ViewBatchContents()
        {
            return batch.ToArray();
        }

        /// <summary>Triggers the stored <b>action</b> and processes the entire batch queue contents</summary>
        public void ProcessBatch()
        {
            IList<T> itemList = DequeueBatch();
            Log.Debug($"Processing {itemList.Count} batch entries: ");
            // Invoked even with an empty list, for example when the queue was already drained.
            processBatchAction.Invoke(itemList);
        }

        /// <summary>Processes the batch contents if the entire queue has not already been dequeued before being disposed</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Processes the batch contents if the entire queue has not already been dequeued before being disposed</summary>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing, so the remaining entries are processed at most
            // once.
            if (disposed) return;

            if(disposing)
            {
                // Only an explicit Dispose drains. The finalizer path leaves queued entries
                // unprocessed.
                ProcessBatch();
            }
            disposed = true;
        }

        /// <inheritdoc cref="Dispose(bool)"/>
        ~BatchProcessor()
        {
            Dispose(false);
        }

        /// <summary>Transfers the current contents from the <see cref="batch"/> queue onto a new <see cref="IList{T}"/> reference</summary>
        /// <returns>a new <see cref="IList{T}"/>, populated with the contents of <see cref="batch"/> as they were when this method is called</returns>
        private IList<T> DequeueBatch()
        {
            IList<T> workList = new List<T>();
            if (!batch.IsEmpty)
            {
                // The count is read once, so the loop stops at the items present now and entries
                // added meanwhile wait for the next batch. The loop also ends early if TryDequeue
                // fails because another thread took the rest.
                int itemCount = batch.Count;
                for (int i = 0; i < itemCount && batch.TryDequeue(out T msg); i++) {
                    workList.Add(msg);
                }
            }
            return workList;
        }

        private void PopulateConfigData()
        {
            TRIGGER_BATCH_PROCESSING_MAX_SIZE = AppSettingsUtility.GetValue(ConfigUtility.API_AUDIT_MAX_BATCH_SIZE_KEY,
                        ConfigUtility.DEFAULT_API_AUDIT_MAX_BATCH_SIZE, ConfigUtility.API_AUDIT_MAX_BATCH_SIZE_RANGE);
        }
    }
}
