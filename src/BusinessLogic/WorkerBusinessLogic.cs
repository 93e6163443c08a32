/*
 * Creates or updates a worker record according to the database existence check, and turns every
 * unexpected check result into an exception.
 */
using System;
using System.Linq;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet;
using LordeVan.MiddleTier.BusinessLogic;
using log4net;
using System.Transactions;

namespace LordeVan.MiddleTier.BusinessLogic
{
    public static class WorkerBusinessLogic
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(RouteStopBusinessLogic));

        public static Boolean CreateWorker(WorkerDTO worker)
        {
            bool retVal = false;

            // Only the first entry returned by the existence check is examined; a null entry is
            // reported as a database access error.
            ErrorDTO GetWorkerExistsRetVal = WorkerRepository.GetWorkerExists(worker.WorkerID)[0];

            if (GetWorkerExistsRetVal == null)
            {
                throw new Exception("There was an error accessing the database");
            }
            else if (GetWorkerExistsRetVal.Result == 0)
            {
                // Result 0 means the check itself failed, and its ErrMsg becomes the exception
                // message.
                throw new Exception(GetWorkerExistsRetVal.ErrMsg);
            }
            else
            {
                try
                {

                    // Response1 chooses the action through exact, case-sensitive matches on INSERT
                    // or UPDATE. Any other combination, such as Result 2 or Response1 'DELETE',
                    // falls through to the exception below.
                    if (GetWorkerExistsRetVal.Response1 == "INSERT" && GetWorkerExistsRetVal.Result == 1)
                    {
                        retVal = WorkerRepository.CreateWorker(worker);
                    }
                    else if (GetWorkerExistsRetVal.Response1 == "UPDATE" && GetWorkerExistsRetVal.Result == 1)
                    {
                        retVal = WorkerRepository.UpdateWorker(worker);
                    }
                    else
                    {
                        throw new Exception("Error processing results from sql: " + GetWorkerExistsRetVal.Result.ToString() + GetWorkerExistsRetVal.Response1.ToString() + GetWorkerExistsRetVal.ErrMsg.ToString());
                    }
                }
                catch
                {
                    throw;
                }
            }
            return retVal;
        }
    }
}
