using log4net;
using System.Linq;
using System.Collections.Generic;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet;
using System;

namespace LordeVan.MiddleTier.DataAccess
{
	/// <summary>
	/// Handles Route methods with the database
	/// </summary>
	public static class RouteRepository
	{
		/// <summary>
		/// Used for logging
		/// </summary>
		private static readonly ILog _log = LogManager.GetLogger(typeof(RouteRepository));

		/// <summary>
		/// Retrieves all routes from the database
		/// </summary>
		/// <returns>The list of routes</returns>
		public static List<RouteDTO> GetRoutes()
		{
			// Each call opens its own data context; ToList runs inside the using block so rows are
			// read before it is disposed.
			using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				try
				{
					// No filter values are passed to the procedure.
					var qry = dc.XInternetGetRoutes(null, null, null, null, null).Select(r => new RouteDTO { 
						RouteID = r.RouteID, 
						Description = r.Description,
						DriverID = r.DriverID,
						StartTime = DateTime.TryParse(r.Start_Time, out var temp) ? temp : DateTime.MinValue,
						EndTime = DateTime.TryParse(r.End_Time, out temp) ? temp : DateTime.MinValue,
						Completed = r.Completed,
						Exceptions = r.Exceptions,
						FleetID = r.FleetID,
						FleetName = r.FleetName,
						OverParcels = r.OverParcels,
						Short = r.Short,
						Status = r.Status,
						StatusPreferred = r.StatusPreferred,
						Stops = r.Stops,
						TotalParcels = r.TotalParcels});

					return qry.ToList();
				}
				catch (Exception ex)
				{
					// Logged, then rethrown with its original stack.
					_log.Warn(ex.Message, ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Inserts a new route into the database
		/// </summary>
		/// <param name="route">the route to insert</param>
		/// <returns>returns true if the insert succeeded</returns>
		public static bool InsertRoute(RouteDTO route)
		{
			using (SyradexDataDataContext dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				Route rt = RouteFromDTO(route);
				try
				{
					dc.Routes.InsertOnSubmit(rt);
					dc.SubmitChanges();
					return true;
				}
				catch
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Updates a route in the database
		/// </summary>
		/// <param name="updateRoute">the route to update</param>
		/// <returns>returns true if the update succeeded</returns>
		public static bool UpdateRoute(RouteDTO updateRoute)
		{
			using (SyradexDataDataContext dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				Route r = RouteFromDTO(updateRoute);
				try
				{
					// The entity is rebuilt from the DTO and attached as modified, so no read
					// happens before the update.
					dc.Routes.Attach(r, true);
					dc.SubmitChanges();
					return true;
				}
				catch
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Copies only RouteID and DriverID; every other Route member keeps its default.
		/// </summary>
		public static LordeVan.MiddleTier.DataAccess.Route RouteFromDTO(LordeVan.MiddleTier.DataAccess.DataTransferObjects.XInternet.RouteDTO dto)
		{
			Route r = new Route();
			r.RouteID = dto.RouteID;
			r.DriverID = dto.DriverID;
			return r;
		}

		/// <summary>
		/// Gets all routes for the supplied post-date and user Id.
		/// </summary>
		/// <param name="postDate">The post date.</param>
		/// <param name="userId">The user identifier.</param>
		/// <returns>A list of DTOs containing route information.</returns>
		public static List<RouteDTO> GetRoutes(DateTime postDate, string userId)
		{
			using (var dc = new SyradexDataDataContext(BusinessLogicHelperMethods.GetConnectionString()))
			{
				try
				{
					// Filters by post date and user id with the other filters null; stop-level
					// exceptions and parcel counts are filled only in this overload.
					var qry = dc.XInternetGetRoutes(postDate, null, null, null, userId).Select(r => new RouteDTO
					{
						RouteID = r.RouteID,
						Description = r.Description,
						DriverID = r.DriverID,
						StartTime = DateTime.TryParse(r.Start_Time, out var temp) ? temp : DateTime.MinValue,
						EndTime = DateTime.TryParse(r.End_Time, out temp) ? temp : DateTime.MinValue,
						Completed = r.Completed,
						Exceptions = r.Exceptions,
						FleetID = r.FleetID,
						FleetName = r.FleetName,
						OverParcels = r.OverParcels,
						Short = r.Short,
						Status = r.Status,
						StatusPreferred = r.StatusPreferred,
						Stops = r.Stops,
						TotalParcels = r.TotalParcels,
						StopLevelExceptions = r.StopLevelExceptions,
						PickedUpParcels = r.PickedUpParcels,
						DeliveredParcels = r.DeliveredParcels
					});

					return qry.ToList();
				}
				catch (Exception ex)
				{
					_log.Warn(ex.Message, ex);
					throw;
				}
			}
		}
	}
}
