/*
 * Loads parcels and their assignments from stored procedures, looked up by barcode, master
 * barcode, order IDs or route stop IDs, and trims the results to what the calling user may read.
 * Every lookup goes through GetParcels, which runs a procedure and reads parcels from the first
 * result table, assignments from the second and, when requested, assignment items from the third.
 * Assignments are grouped by parcel ID before the parcels are built, so each parcel gets its
 * assignments in one pass. Order and stop lookups drop unreadable IDs before querying, while
 * barcode lookups filter parcels afterwards by resolving their parents through a separate
 * procedure. Users with elevated privileges skip all filtering.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using ExpressMapper;

namespace LordeVan.MiddleTier.NextstopServices
{
  public class ParcelLookupService : IParcelLookupService
  {
    /// <summary>
    /// Database access used for every procedure call in this class; it is set once by a
    /// constructor.
    /// </summary>
    private IdbUtility _syradex;

    public ParcelLookupService()
    {
      // Builds the database utility from the connection string supplied by the business-logic
      // helper.
      _syradex = new dbUtility(BusinessLogic.BusinessLogicHelperMethods.GetConnectionString());
    }

    /// <summary>
    /// Stores the given utility as is; every lookup below goes through it.
    /// </summary>
    public ParcelLookupService(IdbUtility syradex)
    {
      _syradex = syradex;
    }

    public const string SP_GET_PARCEL_BY_BARCODE = "spWS_GetParcelByBarcode";

    public Parcels GetParcelsFromBarcode(string barcode, User user)
    {
      var returnObj = GetParcels(SP_GET_PARCEL_BY_BARCODE,
          new List<Parameter> { new Parameter("Barcode", SqlDbType.VarChar, barcode, 100) }, user);

      // Elevated users see every returned parcel, so the extra parent lookup is skipped.
      if (user.HasElevatedPrivileges) return returnObj;
      // Resolves each returned parcel's parent in one extra procedure call; with no parcels it
      // returns an empty list without querying.
      var allParentInfo = GetParentIdsFromParcelIds(returnObj.Select(p => p.id).ToArray());

      return new Parcels(returnObj.Where(p =>
      {
        // A parcel with no parent row is dropped. ON_DEMAND parents are checked as orders and any
        // other type as a route stop, whose decimal ID is cast to int.
        var parentInfo = allParentInfo.FirstOrDefault(x => x.parcelId == p.id);
        if (parentInfo == null)
          return false;
        if (parentInfo.parentType == TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)
          return user.OnDemandOrderIsAllowed(parentInfo.parentId).canRead;
        else
          return user.GetRouteStopPermissions((int)parentInfo.parentId).canRead;
      }));
    }

    public const string SP_GET_PARCELS_BY_MASTER_BARCODE = "spWS_GetParcelsByMasterBarcode";

    public Parcels GetParcelsFromMasterBarcode(string masterBarcode, string workOrderId, User user)
    {
      // The master barcode parameter is sized at 50 characters, while the work order ID is passed
      // without a size.
      var returnObj = GetParcels(SP_GET_PARCELS_BY_MASTER_BARCODE,
          new List<Parameter> { new Parameter("@MasterBarcode", SqlDbType.VarChar, masterBarcode, 50),  new Parameter("@WorkOrderID", SqlDbType.VarChar, workOrderId) }, user);

      if (user.HasElevatedPrivileges) return returnObj;
      var allParentInfo = GetParentIdsFromParcelIds(returnObj.Select(p => p.id).ToArray());

      // Same parent-based read filter as the single-barcode lookup.
      return new Parcels(returnObj.Where(p =>
      {
        var parentInfo = allParentInfo.FirstOrDefault(x => x.parcelId == p.id);
        if (parentInfo == null)
          return false;
        if (parentInfo.parentType == TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)
          return user.OnDemandOrderIsAllowed(parentInfo.parentId).canRead;
        else
          return user.GetRouteStopPermissions((int)parentInfo.parentId).canRead;
      }));
    }

    public const string SP_GET_PARCELS_FOR_ORDERS = "spWS_GetParcelsForOrders";
    public Parcels GetParcelsFromOrders(IEnumerable<decimal?> orders, User user, bool includeParcelAssignmentItems = false)
    {
      // OfType<decimal> drops null entries, because a null decimal? is not a decimal; for example
      // {5, null, 5, 7} becomes {5, 5, 7}.
      var distinctNonNullOrders = orders.OfType<decimal>();
      // If nothing is left after dropping nulls, an empty result is returned and no procedure
      // runs.
      if (distinctNonNullOrders.IsNullOrEmpty())
        return new Parcels();

      // Removes duplicates and materialises the list, so {5, 5, 7} becomes {5, 7} and each order
      // is checked and sent once.
      distinctNonNullOrders = distinctNonNullOrders.Distinct().ToList();

      // Unreadable orders are removed before the query, so their parcels are never fetched. The
      // filter is deferred and runs at the ToList call below; if every order is filtered out, the
      // table parameter is sent with no rows.
      if (!user.HasElevatedPrivileges)
        distinctNonNullOrders = distinctNonNullOrders.Where(o => user.OnDemandOrderIsAllowed(o).canRead);

      // The IDs become a one-column table named ID, which is what the structured parameter
      // carries.
      DataTable orderIds = DataTableUtility.ListToDataTable(distinctNonNullOrders.ToList(), "ID");

      return GetParcels(SP_GET_PARCELS_FOR_ORDERS,
          new List<Parameter> { new Parameter("OrderIDs", SqlDbType.Structured, orderIds) }, user, includeParcelAssignmentItems);
    }

    public const string SP_GET_PARCELS_FOR_ROUTES = "spWS_GetParcelsForRoutes";
    public Parcels GetParcelsFromRouteStops(IEnumerable<int> stops, User user, bool includeParcelAssignmentItems = false)
    {
      // A null argument is rejected here, so the emptiness check below only returns early for an
      // empty sequence.
      ValidationUtility.ValidateArgumentNonNull(stops, "stops");
      if (stops.IsNullOrEmpty())
        return new Parcels();

      // Same deduplication as the order lookup, so each stop is checked and sent once.
      stops = stops.Distinct().ToList();

      if (!user.HasElevatedPrivileges)
      {
        // Stops the user cannot read are removed before querying; the filter runs when the list is
        // built below.
        stops = stops.Where(s => user.GetRouteStopPermissions(s).canRead);
      }

      DataTable stopIds = DataTableUtility.ListToDataTable(stops.ToList(), "ID");

      return GetParcels(SP_GET_PARCELS_FOR_ROUTES,
          new List<Parameter> { new Parameter("StopIDs", SqlDbType.Structured, stopIds) }, user, includeParcelAssignmentItems);
    }

    /// <summary>
    /// The user is passed only to decide whether exception fields are filled on each assignment.
    /// When includeParcelAssignmentItems is true, the procedure must return a third table at index
    /// 2.
    /// </summary>
    private Parcels GetParcels(string storedProcedure, List<Parameter> parameters,
        User user, bool includeParcelAssignmentItems = false)
    {
      var allParcelsForQuery = new Parcels();
      using (var ds = _syradex.FetchSP(storedProcedure, parameters))
      {
        ParcelAssignmentItemService assignmentItemService = null;
        ParcelAssignmentItems allQueriedItems = null;
        Dictionary<int?, List<ParcelAssignment>> assignmentsPerParcel =
            new Dictionary<int?, List<ParcelAssignment>>();

        if (includeParcelAssignmentItems)
        {
          assignmentItemService = new ParcelAssignmentItemService();
          // Items are read once from the third table and then searched per assignment in the loop
          // below.
          allQueriedItems = assignmentItemService.PopulateAssignmentItemsFromTable(ds.Tables[2]);
        }

        //Add all assignments to the dictionary keyed by parcel, adding items if needed
        foreach (DataRow row in ds.Tables[1].Rows)
        {
          ParcelAssignment assignment = GetParcelAssignmentFromDB(row, user);

          if (includeParcelAssignmentItems)
          {
            // Scans all queried items for each assignment, matching on assignment ID; an
            // assignment with no matches keeps items unset rather than getting an empty
            // collection.
            var renderedArray =
                allQueriedItems.Where(x => x.parcelAssignmentId == assignment.id).ToList();

            if (!renderedArray.IsNullOrEmpty())
            {
              assignment.items = new ParcelAssignmentItems();
              assignment.items.AddRange(renderedArray);
            }
          }

          // Creates the list the first time a parcel ID is seen, so assignments for one parcel
          // stay in the order their rows arrive.
          if (!assignmentsPerParcel.ContainsKey(assignment.parcelId))
          {
            assignmentsPerParcel.Add(assignment.parcelId, new List<ParcelAssignment>());
          }
          assignmentsPerParcel[assignment.parcelId].Add(assignment);
        }

        //Add all parcels, and put its assignments from the dictionary on it
        foreach (DataRow row in ds.Tables[0].Rows)
        {
          // Parcels are added in the order of the first result table.
          Parcel parcel = GetParcelFromDB(row);
          // A parcel with no assignment rows keeps assignments unset.
          if (assignmentsPerParcel.ContainsKey(parcel.id))
          {
            parcel.assignments = assignmentsPerParcel[parcel.id].ToArray();
          }
          allParcelsForQuery.Add(parcel);
        }
      }
      return allParcelsForQuery;
    }

    /// <summary>
    /// Nullable columns map DBNull to null. The direct casts unbox, so each column's database type
    /// must match exactly, for example smallint for the dimension columns and int for Weight, or
    /// the cast throws InvalidCastException.
    /// </summary>
    private Parcel GetParcelFromDB(DataRow parcelRow)
    {
      Parcel retObj = new Parcel
      {
        id = (int)parcelRow["PKID"],
        parentType = EnumUtility.GetByIndex<TopLevelEnums.TYPE_SELECTOR>((byte)parcelRow["Type"]),
        parentId = (parcelRow["OrderID"] is DBNull) ? default(decimal?) : (decimal?)parcelRow["OrderID"],
        type = (parcelRow["ParcelType"] is DBNull) ? default(byte?) : (byte?)parcelRow["ParcelType"],
        typeDescription = parcelRow.GetFromDB("TypeDesc"),
        length = (parcelRow["ParcelLength"] is DBNull) ? default(short?) : (short?)parcelRow["ParcelLength"],
        width = (parcelRow["ParcelWidth"] is DBNull) ? default(short?) : (short?)parcelRow["ParcelWidth"],
        height = (parcelRow["ParcelHeight"] is DBNull) ? default(short?) : (short?)parcelRow["ParcelHeight"],
        weight = (parcelRow["Weight"] is DBNull) ? default(int?) : (int?)parcelRow["Weight"],
        pieces = (parcelRow["Pieces"] is DBNull) ? default(int?) : (int?)parcelRow["Pieces"],
        description = parcelRow.GetFromDB("Description"),
        reference = parcelRow.GetFromDB("Reference"),
        reference2 = parcelRow.GetFromDB("Reference2"),
        dimWtDenominator = (parcelRow["DimWtDenominator"] is DBNull) ? default(int?) : (int?)parcelRow["DimWtDenominator"],
        comment = parcelRow.GetFromDB("Comment"),
        customerParcelId = parcelRow.GetFromDB("CustomerParcelID"),
        customerMasterParcelId = parcelRow.GetFromDB("CustomerMasterParcelID"),

        customerReference1 = parcelRow.GetFromDB("CustomerReference1"),
        customerReference2 = parcelRow.GetFromDB("CustomerReference2"),

        remotePpkid = (parcelRow["RemotePPKID"] is DBNull) ? default(int?) : (int?)parcelRow["RemotePPKID"],
        remoteExported = (parcelRow["RemoteExported"] is DBNull) ? default(bool?) : (bool?)parcelRow["RemoteExported"],
        updatedWhen = (parcelRow["UpdatedWhen"] is DBNull) ? default(DateTime?) : (DateTime?)parcelRow["UpdatedWhen"],
        createdWhen = (parcelRow["CreatedWhen"] is DBNull) ? default(DateTime?) : (DateTime?)parcelRow["CreatedWhen"],
        consolidatedBarcode = parcelRow.GetFromDB("ConsolidationBarcode"),
        updatedBy = parcelRow.GetFromDB("UpdatedBy"),
        createdBy = parcelRow.GetFromDB("CreatedBy"),
        rowVersion = parcelRow.GetFromDB<byte[]>("RowVersion", null),
        refrigeration = EnumUtility.GetByIndex<ParcelEnums.PARCEL_REFRIGERATION_TYPE>(parcelRow.GetFromDB<int>("refrigeration"))
      };
      return retObj;
    }


    private ParcelAssignment GetParcelAssignmentFromDB(DataRow parcelAssignmentRow, User user)
    {
      ParcelAssignment retObj = new ParcelAssignment()
      {
        id = (int)parcelAssignmentRow["PKID"],
        parcelParentType = EnumUtility.GetByIndex((byte) parcelAssignmentRow["ODRType"], TopLevelEnums.TYPE_SELECTOR.ON_DEMAND),
        type = (parcelAssignmentRow["Type"] is DBNull) ? default(ParcelEnums.PARCEL_ASSIGNMENT_TYPE?) : EnumUtility.GetByIndex<ParcelEnums.PARCEL_ASSIGNMENT_TYPE>((byte) parcelAssignmentRow["Type"]),
        parcelParentId = (parcelAssignmentRow["OrderID"] is DBNull) ? default(decimal?) : (decimal?)parcelAssignmentRow["OrderID"],
        parcelId = (parcelAssignmentRow["ParcelID"] is DBNull) ? default(int?) : (int?)parcelAssignmentRow["ParcelID"],

        createdWhen = (parcelAssignmentRow["CreatedWhen"] is DBNull) ? default(DateTime?) : (DateTime?)parcelAssignmentRow["CreatedWhen"],
        creationType = (parcelAssignmentRow["CreationType"] is DBNull) ? default(ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE?) : EnumUtility.GetByIndex<ParcelEnums.PARCEL_ASSIGNMENT_CREATION_TYPE>((int)parcelAssignmentRow["CreationType"]),
        scannedWhen = (parcelAssignmentRow["ScannedWhen"] is DBNull) ? default(DateTime?) : (DateTime?)parcelAssignmentRow["ScannedWhen"],

        scannedBy = parcelAssignmentRow.GetFromDB("ScannedBy"),
        comment = parcelAssignmentRow.GetFromDB("Comment"),
        manualScan = (parcelAssignmentRow["ManualScan"] is DBNull) ? default(ParcelEnums.MANUAL_SCAN?) : (ParcelEnums.MANUAL_SCAN?)(byte)parcelAssignmentRow["ManualScan"],

        expectedStopScanSeq = (parcelAssignmentRow["ExpectedStopScanSeq"] is DBNull) ? default(int?) : (int?)parcelAssignmentRow["ExpectedStopScanSeq"],

        //Remote Tracking
        remotePAPKID = (parcelAssignmentRow["RemotePAPKID"] is DBNull) ? default(int?) : (int?)parcelAssignmentRow["RemotePAPKID"],
        remoteExported = (parcelAssignmentRow["RemoteExported"] is DBNull) ? default(bool?) : (bool?)parcelAssignmentRow["RemoteExported"],

        updatedWhen = (parcelAssignmentRow["UpdatedWhen"] is DBNull) ? default(DateTime?) : (DateTime?)parcelAssignmentRow["UpdatedWhen"],
        updatedBy = parcelAssignmentRow.GetFromDB("UpdatedBy"),
        createdBy = parcelAssignmentRow.GetFromDB("CreatedBy"),

        originZip = parcelAssignmentRow.GetFromDBIfExists("OriginZip", default(string)),
        destZip = parcelAssignmentRow.GetFromDB("DestZip"),

        rowVersion = parcelAssignmentRow.GetFromDB<byte[]>("RowVersion", null)
      };

      //Exception Matrix
      bool showException = user == null || !(user.IsDriver || user.IsInetUser)
          || (user.IsDriver && parcelAssignmentRow.GetFromDBIfExists<bool>("MobileDisplay", true))
          || (user.IsInetUser && parcelAssignmentRow.GetFromDBIfExists<bool>("InternetDisplay", true));
      // Exception fields are filled when there is no user or the user is neither a driver nor an
      // internet user. Drivers get them only when MobileDisplay is true, and internet users only
      // when InternetDisplay is true, with true passed as the value to use when the column is
      // absent. A driver whose row has MobileDisplay false gets null exceptionId and
      // exceptionDesc.
      if (showException)
      {
        retObj.exceptionId = parcelAssignmentRow.GetFromDBIfExists("ExceptionID", default(string));
        retObj.exceptionDesc = parcelAssignmentRow.GetFromDBIfExists("ExceptionDesc", default(string));
      }
      return retObj;
    }

    /// <summary>
    /// Duplicates are removed so each parcel ID is sent once; an empty input returns an empty list
    /// without a database call.
    /// </summary>
    private List<ParentIdFromParcelObj> GetParentIdsFromParcelIds(params int[] parcelIds)
    {
      // Verify non null, non empty parcelIds
      List<int> distinctParcelIdList = parcelIds.Distinct().ToList();
      if (distinctParcelIdList.IsNullOrEmpty())
        return new List<ParentIdFromParcelObj>();

      List<ParentIdFromParcelObj> returnObj = new List<ParentIdFromParcelObj>();

      //Converting data
      DataTable parcelIdsDataTableForQuery = DataTableUtility.ListToDataTable(distinctParcelIdList, "ID");
      List<SqlParameter> sqlParameters = new List<SqlParameter>();
      // Unlike the lookups above, this call builds a SqlParameter through the helper, with an
      // @-prefixed name.
      sqlParameters.Add(SqlParameterHelper.createSqlParameter("@ParcelIds", SqlDbType.Structured, parcelIdsDataTableForQuery));


      using (DataSet ds = _syradex.FetchSP(SP_GET_PARENT_IDS_FROM_PARCEL_IDS, sqlParameters))
      {
        //Transforming from DB
        var resultTable = ds?.GetFirstTable();
        if (resultTable != null)
        {
          foreach (DataRow row in resultTable.Rows)
          {
            returnObj.Add(new ParentIdFromParcelObj(row));
          }
        }
      }

      return returnObj;
    }

    private const string SP_GET_PARENT_IDS_FROM_PARCEL_IDS = "spWS_GetParentIdsFromParcelIds";
  }

  /// <summary>
  /// One row from the parent-ID procedure, giving a parcel's parent type and parent ID, used by the
  /// barcode lookups to check read permission.
  /// </summary>
  internal class ParentIdFromParcelObj
  {
    public ParentIdFromParcelObj()
    {
    }

    public ParentIdFromParcelObj(DataRow row) : this()
    {
      // The stored value is read through Value, so a NULL ParcelId or ParentId throws
      // InvalidOperationException.
      parcelId = row.GetFromDB<int>("ParcelId").Value;
      // If the lookup yields no enum value, GetValueOrDefault gives the enum's zero value.
      parentType = EnumUtility.GetByIndex<TopLevelEnums.TYPE_SELECTOR>(row.GetFromDB<byte>("ParentType"))
        .GetValueOrDefault();
      parentId = row.GetFromDB<decimal>("ParentId").Value;
    }

    public int parcelId { get; set; }
    public TopLevelEnums.TYPE_SELECTOR parentType { get; set; }
    public decimal parentId { get; set; }
  }
}
