using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;

namespace LordeVan.MiddleTier.DataAccess
{
	/// <summary>
	/// Handles Fleet methods with the database
	/// </summary>
	public static class FleetRepository
	{
		/// <summary>
		/// Retrieves all fleets from the database
		/// </summary>
		/// <returns>The list of fleets</returns>
		public static List<FleetDTO> GetFleets()
		{
			using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				// The projection runs in the query, so only FleetID and Description are read.
				var qryFleets = from f in dc.Fleets
								select new FleetDTO()
								{
									FleetID = f.FleetID,
									Description = f.Description
								};

				return qryFleets.ToList();
			}
		}

		/// <summary>
		/// Creates a new Fleet in the database
		/// </summary>
		/// <param name="fleet">The Fleet to create</param>
		/// <returns>The created Fleet, with its new id</returns>
		public static FleetDTO CreateFleet(FleetDTO fleet)
		{
			using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				Fleet convertedFleet = FleetFromDTO(fleet);

				dc.Fleets.InsertOnSubmit(convertedFleet);
				dc.SubmitChanges();

				// The DTO is built after SubmitChanges, so it carries any values the submit wrote
				// back to the entity, such as a generated id.
				return FleetToDTO(convertedFleet);
			}
		}

		/// <summary>
		/// Updates an existing Fleet in the database
		/// </summary>
		/// <param name="fleet">The Fleet to update</param>
		/// <returns>True if successful</returns>
		public static bool UpdateFleet(FleetDTO fleet)
		{
			using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				// The fleet is attached as modified without an original copy. LINQ to SQL allows
				// this only when the mapping has a version member or no update checks; otherwise
				// Attach throws.
				dc.Fleets.Attach(FleetFromDTO(fleet), true);

				try
				{
					dc.SubmitChanges();
					return true;
				}
				catch (System.Data.Linq.ChangeConflictException ex)
				{
					// Only concurrency conflicts are wrapped, and the original exception is kept
					// as the inner exception. Any other error propagates as is.
					throw new Exception("Conflict occurred.", ex);
				}
			}
		}

		/// <summary>
		/// Updates existing Fleets in the database
		/// </summary>
		/// <param name="fleets">The Fleets to update</param>
		/// <returns>True if successful</returns>
		public static bool UpdateFleets(List<FleetDTO> fleets)
		{
			using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			using (TransactionScope ts = new TransactionScope())
			{
				// All fleets are updated together. If Complete is not reached, disposing the scope
				// rolls the work back.
				dc.Fleets.AttachAll(FleetListFromDTOList(fleets), true);

				try
				{
					dc.SubmitChanges();
					ts.Complete();
					return true;
				}
				catch (System.Data.Linq.ChangeConflictException ex)
				{
					throw new Exception("Conflict occurred.", ex);
				}
			}
		}

		/// <summary>
		/// Deletes a Fleet in the database
		/// </summary>
		/// <param name="fleet">The Fleet to delete</param>
		public static void DeleteFleet(FleetDTO fleet)
		{
			using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				var convertedFleet = FleetFromDTO(fleet);

				try
				{
					// The fleet must be attached before DeleteOnSubmit, because deleting an
					// untracked entity throws.
					dc.Fleets.Attach(convertedFleet);
					dc.Fleets.DeleteOnSubmit(convertedFleet);
					dc.SubmitChanges();
				}
				catch (System.Data.Linq.ChangeConflictException ex)
				{
					throw new Exception("Conflict occurred.", ex);
				}
			}
		}

		/// <summary>
		/// Deletes a Fleet in the database by Id
		/// </summary>
		/// <param name="fleetID">The Id of the Fleet to delete</param>
		public static void DeleteFleetByID(int fleetID)
		{
			using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				// Single throws when no fleet has this id, so an unknown id fails instead of doing
				// nothing.
				var fleet = dc.Fleets.Single(f => f.FleetID == fleetID);

				dc.Fleets.DeleteOnSubmit(fleet);
				dc.SubmitChanges();
			}
		}

		/// <summary>
		/// Makes changes to the Fleets table.
		/// </summary>
		/// <param name="created">The Fleets to create.</param>
		/// <param name="updated">The Fleets to update.</param>
		/// <param name="deleted">The Fleets to delete.</param>
		/// <returns>True if successful.</returns>
		public static bool SubmitFleetChanges(List<FleetDTO> created, List<FleetDTO> updated, List<FleetDTO> deleted)
		{
			// Null lists are treated as empty, so any of the three may be omitted.
			List<Fleet> fCreated = FleetListFromDTOList(created);
			List<Fleet> fUpdated = FleetListFromDTOList(updated);
			List<Fleet> fDeleted = FleetListFromDTOList(deleted);

			using (TransactionScope ts = new TransactionScope())
			using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				try
				{
					// Inserts, updates and deletes are sent in one SubmitChanges inside one
					// transaction. If any of them fails, none of the changes is kept.
					dc.Fleets.InsertAllOnSubmit(fCreated);

					dc.Fleets.AttachAll(fUpdated, true);

					// Deleted fleets are attached unmodified first, because DeleteAllOnSubmit
					// needs tracked entities.
					dc.Fleets.AttachAll(fDeleted);
					dc.Fleets.DeleteAllOnSubmit(fDeleted);

					dc.SubmitChanges();
					ts.Complete();
					return true;
				}
				catch (System.Data.Linq.ChangeConflictException ex)
				{
					throw new Exception("Conflict occurred.", ex);
				}
			}
		}

		private static List<Fleet> FleetListFromDTOList(List<FleetDTO> fleets)
		{
			// A null list maps to an empty list rather than throwing.
			return (fleets ?? new List<FleetDTO>()).Select(FleetFromDTO).ToList();
		}

		private static Fleet FleetFromDTO(FleetDTO fleet)
		{
			return new Fleet()
			{
				FleetID = fleet.FleetID,
				Description = fleet.Description
			};
		}

		private static FleetDTO FleetToDTO(Fleet fleet)
		{
			return new FleetDTO()
			{
				FleetID = fleet.FleetID,
				Description = fleet.Description
			};
		}
	}
}
