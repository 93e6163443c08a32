#pragma warning disable 1591

namespace LordeVan.MiddleTier.DataAccess
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Linq.Expressions;
	using System;

	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="syradexData")]
	public partial class SyradexDataDataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    #endregion
		
		public SyradexDataDataContext() : 
				base(global::LordeVan.MiddleTier.Properties.Settings.Default.syradexDataConnectionString, mappingSource)
		{
			OnCreated();
		}
		
		public SyradexDataDataContext(string connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public SyradexDataDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public SyradexDataDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public SyradexDataDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}

		
		public System.Data.Linq.Table<Route> Routes
		{
			get
			{
				return this.GetTable<Route>();
			}
		}
		
		public System.Data.Linq.Table<ContractStop> ContractStops
		{
			get
			{
				return this.GetTable<ContractStop>();
			}
		}
		
		public System.Data.Linq.Table<Customer> Customers
		{
			get
			{
				return this.GetTable<Customer>();
			}
		}
		
		public System.Data.Linq.Table<CustomerContract> CustomerContracts
		{
			get
			{
				return this.GetTable<CustomerContract>();
			}
		}
		
		public System.Data.Linq.Table<Driver> Drivers
		{
			get
			{
				return this.GetTable<Driver>();
			}
		}
		
		public System.Data.Linq.Table<OrderRouteStopsParcel> OrderRouteStopsParcels
		{
			get
			{
				return this.GetTable<OrderRouteStopsParcel>();
			}
		}
		
		public System.Data.Linq.Table<OrderRouteStopsParcelAssigned> OrderRouteStopsParcelAssigneds
		{
			get
			{
				return this.GetTable<OrderRouteStopsParcelAssigned>();
			}
		}
		
		public System.Data.Linq.Table<InternetUsers> InternetUsers
		{
			get
			{
				return this.GetTable<InternetUsers>();
			}
		}
		
		public System.Data.Linq.Table<Test> Tests
		{
			get
			{
				return this.GetTable<Test>();
			}
		}
		
		public System.Data.Linq.Table<Fleet> Fleets
		{
			get
			{
				return this.GetTable<Fleet>();
			}
		}
		
		public System.Data.Linq.Table<ParcelTypeTranslation> ParcelTypeTranslations
		{
			get
			{
				return this.GetTable<ParcelTypeTranslation>();
			}
		}
		
		public System.Data.Linq.Table<ParcelType> ParcelTypes
		{
			get
			{
				return this.GetTable<ParcelType>();
			}
		}
		
		public System.Data.Linq.Table<Queue> Queues
		{
			get
			{
				return this.GetTable<Queue>();
			}
		}
		
		public System.Data.Linq.Table<OrderRouteStop> OrderRouteStops
		{
			get
			{
				return this.GetTable<OrderRouteStop>();
			}
		}
		
		public System.Data.Linq.Table<Parcel> Parcels
		{
			get
			{
				return this.GetTable<Parcel>();
			}
		}
		
		public System.Data.Linq.Table<ParcelAssigned> ParcelAssigneds
		{
			get
			{
				return this.GetTable<ParcelAssigned>();
			}
		}
		
		public System.Data.Linq.Table<tblSignature> tblSignatures
		{
			get
			{
				return this.GetTable<tblSignature>();
			}
		}
		
		public System.Data.Linq.Table<Worker> Workers
		{
			get
			{
				return this.GetTable<Worker>();
			}
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetPostedRouteStops")]
		public ISingleResult<OrderRouteStop> XInternetGetPostedRouteStops([global::System.Data.Linq.Mapping.ParameterAttribute(Name="RouteID", DbType="VarChar(10)")] string routeID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="Postdate", DbType="DateTime")] System.Nullable<System.DateTime> postdate, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="UserID", DbType="VarChar(50)")] string userID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="CustIDs", DbType="VarChar(8000)")] string custIDs)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), routeID, postdate, userID, custIDs);
			return ((ISingleResult<OrderRouteStop>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spGetInternetUserCustomers")]
		public ISingleResult<spGetInternetUserCustomersResult> spGetInternetUserCustomers([global::System.Data.Linq.Mapping.ParameterAttribute(Name="UserID", DbType="VarChar(50)")] string userID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), userID);
			return ((ISingleResult<spGetInternetUserCustomersResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetLocalizationValues")]
		public ISingleResult<spXI_GetLocalizationValuesResult> spGetLocalizationValues()
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())));
			return ((ISingleResult<spXI_GetLocalizationValuesResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spGetSignature")]
		public ISingleResult<spGetSignatureResult> XInternetGetSignature([global::System.Data.Linq.Mapping.ParameterAttribute(Name="Type", DbType="TinyInt")] System.Nullable<byte> type, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="PKID", DbType="VarChar(100)")] string pKID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), type, pKID);
			return ((ISingleResult<spGetSignatureResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.GetTimezone", IsComposable=true)]
		public string GetTimezone([global::System.Data.Linq.Mapping.ParameterAttribute(Name="Date", DbType="DateTime")] System.Nullable<System.DateTime> date, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="Zip", DbType="VarChar(5)")] string zip)
		{
			return ((string)(this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), date, zip).ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.getSYRADEXTimeZoneBias")]
		public int getSYRADEXTimeZoneBias()
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())));
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spParcelTypes_ON_OFF")]
		public int ParcelTypesOnOff([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ParcelTypeID", DbType="Int")] System.Nullable<int> parcelTypeID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="AddAll", DbType="Bit")] System.Nullable<bool> addAll)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), parcelTypeID, addAll);
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spListParcelTypes")]
		public ISingleResult<spListParcelTypesResult> ListParcelTypes([global::System.Data.Linq.Mapping.ParameterAttribute(Name="XMobile", DbType="Bit")] System.Nullable<bool> xMobile)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), xMobile);
			return ((ISingleResult<spListParcelTypesResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spDeleteParcelType")]
		public ISingleResult<spDeleteParcelTypeResult> DeleteParcelType([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ParcelTypeID", DbType="Int")] System.Nullable<int> parcelTypeID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="CustID", DbType="VarChar(100)")] string custID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), parcelTypeID, custID);
			return ((ISingleResult<spDeleteParcelTypeResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spParcelTypesOnOffMultiple")]
		public int ParcelTypesOnOffMultiple([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ParcelTypeIDs", DbType="VarChar(500)")] string parcelTypeIDs, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="AddAll", DbType="Bit")] System.Nullable<bool> addAll)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), parcelTypeIDs, addAll);
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spGetPermissionsRecursive")]
		public ISingleResult<spGetPermissionsRecursiveResult> GetPermissionsForUser([global::System.Data.Linq.Mapping.ParameterAttribute(Name="UserID", DbType="VarChar(50)")] string userID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), userID);
			return ((ISingleResult<spGetPermissionsRecursiveResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spGetParcelTypeTranslations")]
		public ISingleResult<spGetParcelTypeTranslationsResult> GetParcelTypeTranslations([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ParcelTypeID", DbType="TinyInt")] System.Nullable<byte> parcelTypeID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="Translation", DbType="VarChar(100)")] string translation, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="CustID", DbType="Int")] System.Nullable<int> custID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), parcelTypeID, translation, custID);
			return ((ISingleResult<spGetParcelTypeTranslationsResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetPostedRouteStop")]
		public ISingleResult<OrderRouteStop> XInternetGetPostedRouteStop([global::System.Data.Linq.Mapping.ParameterAttribute(Name="PKID", DbType="Int")] System.Nullable<int> pKID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="UserID", DbType="VarChar(50)")] string userID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), pKID, userID);
			return ((ISingleResult<OrderRouteStop>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetRoutes")]
		public ISingleResult<spXI_GetRoutesResult> XInternetGetRoutes([global::System.Data.Linq.Mapping.ParameterAttribute(Name="Postdate", DbType="DateTime")] System.Nullable<System.DateTime> postdate, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="OverRideStart", DbType="Bit")] System.Nullable<bool> overRideStart, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="OverRideEnd", DbType="Bit")] System.Nullable<bool> overRideEnd, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="AvgSpeed", DbType="Money")] System.Nullable<decimal> avgSpeed, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="UserID", DbType="VarChar(50)")] string userID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), postdate, overRideStart, overRideEnd, avgSpeed, userID);
			return ((ISingleResult<spXI_GetRoutesResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetParcelsAssignedByDateRange")]
		public ISingleResult<spXI_GetParcelsAssignedByDateRangeResult> spXI_GetParcelsAssignedByDateRange([global::System.Data.Linq.Mapping.ParameterAttribute(Name="Type", DbType="TinyInt")] System.Nullable<byte> type, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="BeginDate", DbType="DateTime")] System.Nullable<System.DateTime> beginDate, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="EndDate", DbType="DateTime")] System.Nullable<System.DateTime> endDate, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="DriverID", DbType="Int")] System.Nullable<int> driverID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="UserID", DbType="VarChar(50)")] string userID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), type, beginDate, endDate, driverID, userID);
			return ((ISingleResult<spXI_GetParcelsAssignedByDateRangeResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetParcelDetails")]
		public ISingleResult<spXI_GetParcelDetailsResult> XInternetGetParcelDetails([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ParcelID", DbType="Int")] System.Nullable<int> parcelID, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="Decimal(19,2)")] System.Nullable<decimal> ORSID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), parcelID, ORSID);
			return ((ISingleResult<spXI_GetParcelDetailsResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetPostedRouteStopsByDateRange")]
		public ISingleResult<spXI_GetPostedRouteStopsByDateRangeResult> spXI_GetPostedRouteStopsByDateRange([global::System.Data.Linq.Mapping.ParameterAttribute(Name="Postdate", DbType="DateTime")] System.Nullable<System.DateTime> postdate, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="EndPostdate", DbType="DateTime")] System.Nullable<System.DateTime> endPostdate, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="UserID", DbType="VarChar(50)")] string userID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="DriverID", DbType="Int")] System.Nullable<int> driverID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), postdate, endPostdate, userID, driverID);
			return ((ISingleResult<spXI_GetPostedRouteStopsByDateRangeResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetPostedRouteStop")]
		public ISingleResult<spXI_GetPostedRouteStopResult> spXI_GetPostedRouteStop([global::System.Data.Linq.Mapping.ParameterAttribute(Name="PKID", DbType="Int")] System.Nullable<int> pKID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="UserID", DbType="VarChar(50)")] string userID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), pKID, userID);
			return ((ISingleResult<spXI_GetPostedRouteStopResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetParcelsAssigned")]
		public ISingleResult<spXI_GetParcelsAssignedResult> XInternetGetParcelsAssigned([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ORSID", DbType="Decimal(19,2)")] System.Nullable<decimal> oRSID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="Type", DbType="TinyInt")] System.Nullable<byte> type)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), oRSID, type);
			return ((ISingleResult<spXI_GetParcelsAssignedResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spInsertQueue")]
		public int InsertQueue([global::System.Data.Linq.Mapping.ParameterAttribute(Name="OrderRouteStopsPKID", DbType="Decimal(19,2)")] System.Nullable<decimal> orderRouteStopsPKID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="ActionType", DbType="Int")] System.Nullable<int> actionType, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="BeginProcessingTime", DbType="DateTime")] System.Nullable<System.DateTime> beginProcessingTime, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="ConfigType", DbType="VarChar(15)")] string configType, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="Data", DbType="Text")] string data, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="ContentType", DbType="VarChar(100)")] string contentType, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="URL", DbType="VarChar(1000)")] string uRL, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="RemoteUsername", DbType="VarChar(50)")] string remoteUsername, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="RemotePassword", DbType="VarChar(50)")] string remotePassword, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="RemoteDirectory", DbType="VarChar(200)")] string remoteDirectory, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="RemoteTempDirectory", DbType="VarChar(200)")] string remoteTempDirectory)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), orderRouteStopsPKID, actionType, beginProcessingTime, configType, data, contentType, uRL, remoteUsername, remotePassword, remoteDirectory, remoteTempDirectory);
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.getSYRADEXDate", IsComposable=true)]
		public System.Nullable<System.DateTime> GetSyradexDate()
		{
			return ((System.Nullable<System.DateTime>)(this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod()))).ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetParcelExist")]
		public ISingleResult<spXI_GetParcelExistResult> XInternetGetParcelExist([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ParcelID", DbType="Int")] System.Nullable<int> parcelID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), parcelID);
			return ((ISingleResult<spXI_GetParcelExistResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetStopExist")]
		public ISingleResult<spXI_GetStopExistResult> XInternetGetStopExist([global::System.Data.Linq.Mapping.ParameterAttribute(Name="PKID", DbType="Int")] System.Nullable<int> pKID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), pKID);
			return ((ISingleResult<spXI_GetStopExistResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetParcelCreateCheck")]
		public ISingleResult<spXI_GetParcelCreateCheckResult1> XInternetGetParcelCreateCheck([global::System.Data.Linq.Mapping.ParameterAttribute(Name="OPKID", DbType="Int")] System.Nullable<int> oPKID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="PPKID", DbType="Int")] System.Nullable<int> pPKID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), oPKID, pPKID);
			return ((ISingleResult<spXI_GetParcelCreateCheckResult1>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetParcelAssignedCreateCheck")]
		public ISingleResult<spXI_GetParcelAssignedCreateCheckResult> XInternetGetParcelAssignedCreateCheck([global::System.Data.Linq.Mapping.ParameterAttribute(Name="OPKID", DbType="Int")] System.Nullable<int> oPKID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="PPKID", DbType="Int")] System.Nullable<int> pPKID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="PAPKID", DbType="Int")] System.Nullable<int> pAPKID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="RemotePPKID", DbType="Int")] System.Nullable<int> remotePPKID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), oPKID, pPKID, pAPKID, remotePPKID);
			return ((ISingleResult<spXI_GetParcelAssignedCreateCheckResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetParcelExistForAssigned")]
		public ISingleResult<spXI_GetParcelExistForAssignedResult> XInternetGetParcelExistForAssigned([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ParcelID", DbType="Int")] System.Nullable<int> parcelID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="ORSID", DbType="Decimal(19,2)")] System.Nullable<decimal> oRSID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="RemotePPKID", DbType="Int")] System.Nullable<int> remotePPKID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="ODRType", DbType="TinyInt")] System.Nullable<byte> oDRType)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), parcelID, oRSID, remotePPKID, oDRType);
			return ((ISingleResult<spXI_GetParcelExistForAssignedResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_UpdateRouteParcelAssignment")]
		public ISingleResult<spXI_UpdateRouteParcelAssignmentResult1> XInternetUpdateRouteParcelAssignment([global::System.Data.Linq.Mapping.ParameterAttribute(Name="PostDate", DbType="DateTime")] System.Nullable<System.DateTime> postDate, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="TopRouteStopID", DbType="Int")] System.Nullable<int> topRouteStopID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="ParcelID", DbType="Int")] System.Nullable<int> parcelID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), postDate, topRouteStopID, parcelID);
			return ((ISingleResult<spXI_UpdateRouteParcelAssignmentResult1>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetSignatureCreateCheck")]
		public ISingleResult<spXI_GetSignatureCreateCheckResult1> XInternetGetSignatureCreateCheck([global::System.Data.Linq.Mapping.ParameterAttribute(Name="OPKID", DbType="Int")] System.Nullable<int> oPKID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="Type", DbType="SmallInt")] System.Nullable<short> type)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), oPKID, type);
			return ((ISingleResult<spXI_GetSignatureCreateCheckResult1>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetSignatureUpdateCheck")]
		public ISingleResult<spXI_GetSignatureUpdateCheckResult> XInternetGetSignatureUpdateCheck([global::System.Data.Linq.Mapping.ParameterAttribute(Name="OPKID", DbType="Int")] System.Nullable<int> oPKID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="Type", DbType="SmallInt")] System.Nullable<short> type)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), oPKID, type);
			return ((ISingleResult<spXI_GetSignatureUpdateCheckResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetWorkerExists")]
		public ISingleResult<spXI_GetWorkerExistsResult> XInternetGetWorkerExists([global::System.Data.Linq.Mapping.ParameterAttribute(Name="WorkerId", DbType="Int")] System.Nullable<int> workerId)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), workerId);
			return ((ISingleResult<spXI_GetWorkerExistsResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetDriverExists")]
		public ISingleResult<spXI_GetDriverExistsResult> XInternetGetDriverExists([global::System.Data.Linq.Mapping.ParameterAttribute(Name="DriverId", DbType="Int")] System.Nullable<int> driverId)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), driverId);
			return ((ISingleResult<spXI_GetDriverExistsResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetOrderStatusCodes")]
		public ISingleResult<spXI_GetOrderStatusCodesResult> spXI_GetOrderStatusCodes([global::System.Data.Linq.Mapping.ParameterAttribute(Name="OrderID", DbType="Decimal(19,2)")] System.Nullable<decimal> orderID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="Type", DbType="TinyInt")] System.Nullable<byte> type)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), orderID, type);
			return ((ISingleResult<spXI_GetOrderStatusCodesResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetPostedRouteStops")]
		public ISingleResult<spXI_GetPostedRouteStopsResult> spXI_GetPostedRouteStops([global::System.Data.Linq.Mapping.ParameterAttribute(Name="RouteID", DbType="VarChar(10)")] string routeID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="Postdate", DbType="DateTime")] System.Nullable<System.DateTime> postdate, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="UserID", DbType="VarChar(50)")] string userID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="CustIDs", DbType="VarChar(8000)")] string custIDs)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), routeID, postdate, userID, custIDs);
			return ((ISingleResult<spXI_GetPostedRouteStopsResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.spXI_GetPostedRouteStopsETA")]
		public ISingleResult<spXI_GetPostedRouteStopsETAResult> spXI_GetPostedRouteStopsETA([global::System.Data.Linq.Mapping.ParameterAttribute(Name="RouteIDs", DbType="VarChar(MAX)")] string routeIDs, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="Postdate", DbType="DateTime")] System.Nullable<System.DateTime> postdate, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="UserID", DbType="VarChar(50)")] string userID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="CustIDs", DbType="VarChar(MAX)")] string custIDs)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), routeIDs, postdate, userID, custIDs);
			return ((ISingleResult<spXI_GetPostedRouteStopsETAResult>)(result.ReturnValue));
		}
	}
}
#pragma warning restore 1591
