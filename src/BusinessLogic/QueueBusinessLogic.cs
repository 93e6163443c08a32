using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LordeVan.MiddleTier.BusinessLogic
{
    /// <summary>
    /// Thin wrapper over QueueRepository. Each catch rethrows unchanged.
    /// </summary>
    public static class QueueBusinessLogic
    {
        /// <summary>
        /// This gets a list of all Queues for this customer. The customer is defined by the database.
        /// </summary>
        /// <returns></returns>
        public static List<QueueDTO> GetQueues()
        {
            try
            {
                return QueueRepository.GetQueues();
            }
            catch { throw; }
        }

        /// <summary>
        /// This creates a Queue for this customer. The customer is defined by the database.
        /// </summary>
        /// <returns></returns>
        public static int CreateQueue(QueueDTO queue)
        {
            try
            {
                // The repository result is converted to int here, so callers always receive a
                // plain int id.
                return Convert.ToInt32(QueueRepository.CreateQueue(queue));
            }
            catch { throw; }
        }

        /// <summary>
        /// This updates a Queue for this customer. The customer is defined by the database.
        /// </summary>
        /// <returns></returns>
        public static bool UpdateQueue(QueueDTO queue)
        {
            try
            {
                return QueueRepository.UpdateQueue(queue);
            }
            catch { throw; }
        }

        /// <summary>
        /// This updates a list of Queues for this customer. The customer is defined by the database. 
        /// </summary>
        /// <returns></returns>
        public static bool UpdateQueues(List<QueueDTO> queues)
        {
            try
            {
                return QueueRepository.UpdateQueues(queues);
            }
            catch { throw; }
        }

        /// <summary>
        /// This deletes a Queue from the database.
        /// </summary>
        /// <param name="queue"></param>
        /// <returns></returns>
        public static void DeleteQueue(QueueDTO queue)
        {
            try
            {
                QueueRepository.DeleteQueue(queue);
            }
            catch { throw; }
        }
        
        /// <summary>
        /// This deletes a Queue from the database.
        /// </summary>
        /// <param name="queueID"></param>
        /// <returns></returns>
        public static void DeleteQueueByID(int queueID)
        {
            try
            {
                QueueRepository.DeleteQueueByID(queueID);
            }
            catch(Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// This submits created, updated and deleted Queues
        /// </summary>
        /// <returns></returns>
        public static bool SubmitQueueChanges(List<QueueDTO> created, List<QueueDTO> updated, List<QueueDTO> deleted)
        {
            try
            {
                return QueueRepository.SubmitQueueChanges(created, updated, deleted); 
            }
            catch { throw; }
        }


    }
}
