using log4net;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;

namespace LordeVan.MiddleTier.DataAccess
{
    /// <summary>
    /// Handles Queue methods with the database
    /// </summary>
	public static class QueueRepository
	{
		/// <summary>
		/// Retrieves all queues from the database
		/// </summary>
		/// <returns>The list of queues</returns>
		public static List<QueueDTO> GetQueues()
		{
			using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				try
				{
					var qryQueues = from f in dc.Queues
									select new QueueDTO()
									{
										ActionType = f.ActionType,
										AddedToQueueTime = f.AddedToQueueTime,
										BeginProcessingTime = f.BeginProcessingTime,
										Data = f.Data,
										OrderID = f.OrderID,
										QueueID = f.QueueID,
										URL = f.URL,
										SOAPAction = f.SOAPAction,
										NumAttempts = f.NumAttempts,
										LastResult = f.LastResult,
										RemoteUsername = f.RemoteUsername,
										RemotePassword = f.RemotePassword,
										RemoteDirectory = f.RemoteDirectory,
										RemoteFilename = f.RemoteFilename,
										RemoteTempDirectory = f.RemoteTempDirectory,
										ContentType = f.ContentType,
										Success = f.Success,
										Debug = f.Debug,
										ConfigType = f.ConfigType,
									};

					// The list is materialized before the using block disposes the context.
					return qryQueues.ToList();
				}
				catch (Exception)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Updates an existing Queue in the database
		/// </summary>
		/// <param name="Queue">The Queue to update</param>
		/// <returns>True if successful</returns>
		public static bool UpdateQueue(QueueDTO Queue)
		{
			// The converted entity carries QueueID, which Attach uses as the key of the row to
			// update.
			Queue convertedQueue = QueueFromDTO(Queue);

			// Attach runs outside the try block, so its errors escape unwrapped.
			using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				//Attaching table and updating
				dc.Queues.Attach(convertedQueue, true);

				try
				{
					dc.SubmitChanges();
					return true;
				}
				catch (System.Data.Linq.ChangeConflictException ex)
				{
					// Conflicts reach callers as a plain Exception with the
					// ChangeConflictException as InnerException. Code catching
					// ChangeConflictException itself will not see it.
					throw new Exception("Conflict occurred.", ex);
				}
				catch
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Updates existing Queues in the database
		/// </summary>
		/// <param name="Queues">The Queues to update</param>
		/// <returns>True if successful</returns>
		public static bool UpdateQueues(List<QueueDTO> Queues)
		{
			List<Queue> convertedQueues = QueueListFromDTOList(Queues);

			// The context is created before the scope, but its connection opens only at
			// SubmitChanges, inside the scope, so it still enlists.
			using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			using (TransactionScope ts = new TransactionScope())
			{
				//Attaching table and updating
				dc.Queues.AttachAll(convertedQueues, true);
				try
				{
					dc.SubmitChanges();
					// Without Complete, disposing the scope rolls the updates back.
					ts.Complete();
					return true;
				}
				catch (System.Data.Linq.ChangeConflictException ex)
				{
					throw new Exception("Conflict occurred.", ex);
				}
				catch
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Creates a new Queue in the database
		/// </summary>
		/// <param name="Queue">The Queue to update</param>
		/// <returns>The id of the new Queue</returns>
		public static int CreateQueue(QueueDTO Queue)
		{
			int queueId = 0;
			using (var dynDataContext = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				var con = QueueFromDTO(Queue);

				try
				{
					// Only these fields reach InsertQueue. QueueID, AddedToQueueTime, NumAttempts,
					// LastResult, Success, SOAPAction, RemoteFilename and Debug from the DTO are
					// ignored on create.
					queueId = dynDataContext.InsertQueue(con.OrderID, con.ActionType, con.BeginProcessingTime, con.ConfigType, con.Data, con.ContentType, con.URL, con.RemoteUsername, con.RemotePassword,
							con.RemoteDirectory, con.RemoteTempDirectory);
				}
				catch { throw; }
			}

			return queueId;
		}

		/// <summary>
		/// Deletes a Queue in the database
		/// </summary>
		/// <param name="Queue">The Queue to delete</param>
		public static void DeleteQueue(QueueDTO Queue)
		{
			using (var dynDataContext = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				var convertedQueue = QueueFromDTO(Queue);

				try
				{
					// The entity is rebuilt from the DTO and attached by its QueueID, so
					// DeleteOnSubmit accepts it without a prior load.
					dynDataContext.Queues.Attach(convertedQueue);
					dynDataContext.Queues.DeleteOnSubmit(convertedQueue);
					// ContinueOnConflict attempts every pending change and collects the conflicts,
					// throwing ChangeConflictException only at the end.
					dynDataContext.SubmitChanges(System.Data.Linq.ConflictMode.ContinueOnConflict);
				}
				catch (System.Data.Linq.ChangeConflictException ex)
				{
					throw new Exception("Conflict occurred.", ex);
				}
				catch
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Deletes a Queue in the database by Id
		/// </summary>
		/// <param name="QueueID">The Id of the Queue to delete</param>
		public static void DeleteQueueByID(int QueueID)
		{
			using (var dynDataContext = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				// The row is loaded first, outside the try block. An unknown id throws
				// InvalidOperationException from Single.
				var convertedQueue = dynDataContext.Queues.Single(q => q.QueueID == QueueID);

				try
				{
					dynDataContext.Queues.DeleteOnSubmit(convertedQueue);
					dynDataContext.SubmitChanges();
				}
				catch
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Makes changes to the Queues table.
		/// </summary>
		/// <param name="created">The Queues to create.</param>
		/// <param name="updated">The Queues to update.</param>
		/// <param name="deleted">The Queues to delete.</param>
		/// <returns>True if successful.</returns>
		public static bool SubmitQueueChanges(List<QueueDTO> created, List<QueueDTO>  updated, List<QueueDTO> deleted)
		{
			// Conversion happens before the transaction starts. A null list throws
			// NullReferenceException in QueueListFromDTOList.
			List<Queue> qCreated = QueueListFromDTOList(created);
			List<Queue> qUpdated = QueueListFromDTOList(updated);
			List<Queue> qDeleted = QueueListFromDTOList(deleted);

			using (TransactionScope ts = new TransactionScope())
			using (SyradexDataDataContext dc = new SyradexDataDataContext())
			{
				try
				{
					dc.Queues.InsertAllOnSubmit(qCreated);

					dc.Queues.AttachAll(qUpdated, true);

					dc.Queues.AttachAll(qDeleted);
					dc.Queues.DeleteAllOnSubmit(qDeleted);

					dc.SubmitChanges();
					// Complete only follows a successful SubmitChanges. Otherwise, leaving the
					// using block rolls back the creates, updates and deletes together.
					ts.Complete();
					return true;
				}
				catch (System.Data.Linq.ChangeConflictException ex)
				{
					throw new Exception("Conflict occurred.", ex);
				}
				catch { throw; }
			}
		}

		/// <summary>
		/// Converts a list of Queue DTOs to a list of Queue objects
		/// </summary>
		/// <param name="Queues">The list of Queue DTOs to convert</param>
		/// <returns>The list of converted Queue Objects</returns>
		private static List<Queue> QueueListFromDTOList(List<QueueDTO> Queues)
		{
			List<Queue> convertedQueues = new List<Queue>();
			foreach (QueueDTO dto in Queues)
			{
				Queue convertedQueue = QueueFromDTO(dto);
				convertedQueues.Add(convertedQueue);
			}
			return convertedQueues;
		}

		/// <summary>
		/// Converts a Queue DTO to a Queue object
		/// </summary>
		/// <param name="Queue">The Queue DTO to convert</param>
		/// <returns>The converted Queue Object</returns>
		private static Queue QueueFromDTO(QueueDTO Queue)
		{
			// This mapping is field-for-field with the GetQueues projection. A column added to one
			// must be added to the other, or updates through Attach will overwrite it with
			// defaults.
			Queue convertedQueue = new Queue()
			{
				ActionType = Queue.ActionType,
				AddedToQueueTime = Queue.AddedToQueueTime,
				Data = Queue.Data,
				OrderID = Queue.OrderID,
				QueueID = Queue.QueueID,
				URL = Queue.URL,
				SOAPAction = Queue.SOAPAction,
				NumAttempts = Queue.NumAttempts,
				LastResult = Queue.LastResult,
				RemoteUsername = Queue.RemoteUsername,
				RemotePassword = Queue.RemotePassword,
				RemoteDirectory = Queue.RemoteDirectory,
				RemoteFilename = Queue.RemoteFilename,
				RemoteTempDirectory = Queue.RemoteTempDirectory,
				ContentType = Queue.ContentType,
				Success = Queue.Success,
				Debug = Queue.Debug,
				BeginProcessingTime = Queue.BeginProcessingTime,
				ConfigType = Queue.ConfigType,
			};
			return convertedQueue;
		}
		
	}
}
