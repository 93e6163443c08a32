/*
 * Maps one row of the dbo.tblOrderRouteStops table to a LINQ to SQL entity: each private field is
 * the storage behind one mapped column, and each public property wraps that field in a setter that
 * reports changes. A setter given a value different from the current one runs the same steps in a
 * fixed order: the property's OnXChanging hook, the shared PropertyChanging event, the field
 * assignment, PropertyChanged with the property name, then the OnXChanged hook. Every column is
 * marked UpdateCheck.Never, so conflict detection on update rests on the rowversion Timestamp
 * column alone, while PKID and Timestamp are produced by the database and copied back. Partial
 * hook methods let another part of the class react to creation and to each change.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;
namespace LordeVan.MiddleTier.DataAccess
{
    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.tblOrderRouteStops")]
	public partial class OrderRouteStop : INotifyPropertyChanging, INotifyPropertyChanged
	{
        /// <summary>
        /// One instance is shared by every object and every property of this class.
        /// PropertyChanging is always raised with this empty property name, so a listener learns
        /// that this object is about to change but not which column. Reusing a single args object
        /// means a set costs no allocation for this event.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        /// <summary>
        /// The fields below are named by the Storage setting on each ColumnAttribute. LINQ to SQL
        /// writes these fields directly when it loads a row, so loading a stop does not go through
        /// the setters, does not raise the change events and does not run the partial hooks.
        /// </summary>
        private int _PKID;
        /// <summary>
        /// Nullable fields start as null on a new object, while the non-nullable value fields (int,
        /// bool, DateTime) start at 0, false and DateTime.MinValue until they are assigned or
        /// loaded.
        /// </summary>
        private System.Nullable<int> _ContractStopID;
        private System.Nullable<decimal> _StampID;
        private System.DateTime _PostDate;
        private int _BillingStatus;
        private int _SettlementStatus;
        private string _BillingGroup;
        /// <summary>
        /// String fields start as null, and this includes the fields whose columns are declared NOT
        /// NULL with CanBeNull=false, so those must be assigned before the object is inserted.
        /// </summary>
        private string _RouteID;
        private System.Nullable<int> _Sequence;
        private bool _OverRideCommission;
        private System.Nullable<int> _Pieces;
        private System.Nullable<int> _Weight;
        private string _Reference1;
        private string _Reference2;
        private System.Nullable<decimal> _Rate;
        private System.Nullable<decimal> _Settlement;
        private System.Nullable<int> _DriverID;
        private System.Nullable<int> _InvoiceBatch;
        private System.Nullable<int> _InvoiceNumber;
        private string _Name;
        private string _Address;
        private string _City;
        private string _State;
        private string _Zip;
        private string _Plus4;
        private System.Nullable<byte> _StopType;
        private System.Nullable<byte> _Validated;
        private System.Nullable<decimal> _PiecesCharge;
        private System.Nullable<decimal> _WeightCharge;
        private int _CustID;
        private System.Nullable<System.DateTime> _CompletedTime;
        private string _POD;
        private System.Nullable<decimal> _MiscQty1;
        private System.Nullable<decimal> _MiscQty2;
        private System.Nullable<int> _MiscItem1;
        private System.Nullable<int> _MiscItem2;
        private System.Nullable<decimal> _MiscCharge1;
        private System.Nullable<decimal> _MiscCharge2;
        private System.Nullable<int> _ContractID;
        private string _StopNotes;
        private System.Nullable<byte> _StopClass;
        private string _UpdatedBy;
        private System.Nullable<byte> _OverRideDetail;
        private string _CurrentLongRemarks;
        private string _CurrentShortRemarks;
        private System.Nullable<int> _RouteSurchargeItem;
        private System.Nullable<decimal> _RouteSurchargePrice;
        private System.Nullable<System.DateTime> _StopTimePreferredOverride;
        private System.Nullable<decimal> _Lat;
        private System.Nullable<decimal> _Lon;
        private System.Nullable<byte> _CompletionType;
        private bool _IsActive;
        private System.Nullable<int> _ImportPKID;
        private string _UserField1;
        private string _UserField2;
        private string _UserField3;
        private string _UserField4;
        private string _UserField5;
        private string _UserField6;
        private string _EmailPod;
        private System.Nullable<System.DateTime> _StopTimeMin;
        private System.Nullable<System.DateTime> _StopTimeMax;
        private System.Nullable<System.DateTime> _ETA;
        private System.Nullable<System.DateTime> _ArrivalTime;
        private System.Nullable<System.DateTime> _UpdatedWhen;
        private string _XMobileSecondaryLookup;
        private string _CustomerRouteID;
        private string _CustomerStopID;
        private string _CustomerAccountID;
        private System.Nullable<bool> _IsParent;
        private System.Nullable<int> _ParentStop;
        private System.Nullable<int> _OverrideGLAccountID;
        private System.Nullable<System.DateTime> _OriginalPostDate;
        private System.Nullable<decimal> _BookedAmount;
        /// <summary>
        /// Holds the rowversion bytes that the database assigns. On a new, unsaved object it is
        /// null until the first insert returns a value.
        /// </summary>
        private System.Data.Linq.Binary _Timestamp;
        private string _Address2;
        private string _CreatedBy;
        private System.Nullable<System.DateTime> _CreatedWhen;
        private string _RateChartOverrideLookup;
        private string _BOL;
        private System.Nullable<int> _RemoteOPKID;

    #region Extensibility Method Definitions
    /// <summary>
    /// Runs once from the constructor, after all field initializers. If no other part of the class
    /// gives this partial method a body, the call does nothing. It is the only hook that can give
    /// new stops starting values other than the type defaults.
    /// </summary>
    partial void OnCreated();
    /// <summary>
    /// Each column has a Changing and Changed pair. Changing receives the proposed value while the
    /// field still holds the old one, and Changed runs after the field is assigned and
    /// PropertyChanged has been raised. Partial methods return void, so a Changing hook can block a
    /// change only by throwing, which leaves the field and both events untouched. Neither hook runs
    /// when the new value equals the current one.
    /// </summary>
    partial void OnPKIDChanging(int value);
    partial void OnPKIDChanged();
    partial void OnContractStopIDChanging(System.Nullable<int> value);
    partial void OnContractStopIDChanged();
    partial void OnStampIDChanging(System.Nullable<decimal> value);
    partial void OnStampIDChanged();
    partial void OnPostDateChanging(System.DateTime value);
    partial void OnPostDateChanged();
    partial void OnBillingStatusChanging(int value);
    partial void OnBillingStatusChanged();
    partial void OnSettlementStatusChanging(int value);
    partial void OnSettlementStatusChanged();
    partial void OnBillingGroupChanging(string value);
    partial void OnBillingGroupChanged();
    partial void OnRouteIDChanging(string value);
    partial void OnRouteIDChanged();
    partial void OnSequenceChanging(System.Nullable<int> value);
    partial void OnSequenceChanged();
    partial void OnOverRideCommissionChanging(bool value);
    partial void OnOverRideCommissionChanged();
    partial void OnPiecesChanging(System.Nullable<int> value);
    partial void OnPiecesChanged();
    partial void OnWeightChanging(System.Nullable<int> value);
    partial void OnWeightChanged();
    partial void OnReference1Changing(string value);
    partial void OnReference1Changed();
    partial void OnReference2Changing(string value);
    partial void OnReference2Changed();
    partial void OnRateChanging(System.Nullable<decimal> value);
    partial void OnRateChanged();
    partial void OnSettlementChanging(System.Nullable<decimal> value);
    partial void OnSettlementChanged();
    partial void OnDriverIDChanging(System.Nullable<int> value);
    partial void OnDriverIDChanged();
    partial void OnInvoiceBatchChanging(System.Nullable<int> value);
    partial void OnInvoiceBatchChanged();
    partial void OnInvoiceNumberChanging(System.Nullable<int> value);
    partial void OnInvoiceNumberChanged();
    partial void OnNameChanging(string value);
    partial void OnNameChanged();
    partial void OnAddressChanging(string value);
    partial void OnAddressChanged();
    partial void OnCityChanging(string value);
    partial void OnCityChanged();
    partial void OnStateChanging(string value);
    partial void OnStateChanged();
    partial void OnZipChanging(string value);
    partial void OnZipChanged();
    partial void OnPlus4Changing(string value);
    partial void OnPlus4Changed();
    partial void OnStopTypeChanging(System.Nullable<byte> value);
    partial void OnStopTypeChanged();
    partial void OnValidatedChanging(System.Nullable<byte> value);
    partial void OnValidatedChanged();
    partial void OnPiecesChargeChanging(System.Nullable<decimal> value);
    partial void OnPiecesChargeChanged();
    partial void OnWeightChargeChanging(System.Nullable<decimal> value);
    partial void OnWeightChargeChanged();
    partial void OnCustIDChanging(int value);
    partial void OnCustIDChanged();
    partial void OnCompletedTimeChanging(System.Nullable<System.DateTime> value);
    partial void OnCompletedTimeChanged();
    partial void OnPODChanging(string value);
    partial void OnPODChanged();
    partial void OnMiscQty1Changing(System.Nullable<decimal> value);
    partial void OnMiscQty1Changed();
    partial void OnMiscQty2Changing(System.Nullable<decimal> value);
    partial void OnMiscQty2Changed();
    partial void OnMiscItem1Changing(System.Nullable<int> value);
    partial void OnMiscItem1Changed();
    partial void OnMiscItem2Changing(System.Nullable<int> value);
    partial void OnMiscItem2Changed();
    partial void OnMiscCharge1Changing(System.Nullable<decimal> value);
    partial void OnMiscCharge1Changed();
    partial void OnMiscCharge2Changing(System.Nullable<decimal> value);
    partial void OnMiscCharge2Changed();
    partial void OnContractIDChanging(System.Nullable<int> value);
    partial void OnContractIDChanged();
    partial void OnStopNotesChanging(string value);
    partial void OnStopNotesChanged();
    partial void OnStopClassChanging(System.Nullable<byte> value);
    partial void OnStopClassChanged();
    partial void OnUpdatedByChanging(string value);
    partial void OnUpdatedByChanged();
    partial void OnOverRideDetailChanging(System.Nullable<byte> value);
    partial void OnOverRideDetailChanged();
    partial void OnCurrentLongRemarksChanging(string value);
    partial void OnCurrentLongRemarksChanged();
    partial void OnCurrentShortRemarksChanging(string value);
    partial void OnCurrentShortRemarksChanged();
    partial void OnRouteSurchargeItemChanging(System.Nullable<int> value);
    partial void OnRouteSurchargeItemChanged();
    partial void OnRouteSurchargePriceChanging(System.Nullable<decimal> value);
    partial void OnRouteSurchargePriceChanged();
    partial void OnStopTimePreferredOverrideChanging(System.Nullable<System.DateTime> value);
    partial void OnStopTimePreferredOverrideChanged();
    partial void OnLatChanging(System.Nullable<decimal> value);
    partial void OnLatChanged();
    partial void OnLonChanging(System.Nullable<decimal> value);
    partial void OnLonChanged();
    partial void OnCompletionTypeChanging(System.Nullable<byte> value);
    partial void OnCompletionTypeChanged();
    partial void OnIsActiveChanging(bool value);
    partial void OnIsActiveChanged();
    partial void OnImportPKIDChanging(System.Nullable<int> value);
    partial void OnImportPKIDChanged();
    partial void OnUserField1Changing(string value);
    partial void OnUserField1Changed();
    partial void OnUserField2Changing(string value);
    partial void OnUserField2Changed();
    partial void OnUserField3Changing(string value);
    partial void OnUserField3Changed();
    partial void OnUserField4Changing(string value);
    partial void OnUserField4Changed();
    partial void OnUserField5Changing(string value);
    partial void OnUserField5Changed();
    partial void OnUserField6Changing(string value);
    partial void OnUserField6Changed();
    partial void OnEmailPodChanging(string value);
    partial void OnEmailPodChanged();
    partial void OnStopTimeMinChanging(System.Nullable<System.DateTime> value);
    partial void OnStopTimeMinChanged();
    partial void OnStopTimeMaxChanging(System.Nullable<System.DateTime> value);
    partial void OnStopTimeMaxChanged();
    partial void OnETAChanging(System.Nullable<System.DateTime> value);
    partial void OnETAChanged();
    partial void OnArrivalTimeChanging(System.Nullable<System.DateTime> value);
    partial void OnArrivalTimeChanged();
    partial void OnUpdatedWhenChanging(System.Nullable<System.DateTime> value);
    partial void OnUpdatedWhenChanged();
    partial void OnXMobileSecondaryLookupChanging(string value);
    partial void OnXMobileSecondaryLookupChanged();
    partial void OnCustomerRouteIDChanging(string value);
    partial void OnCustomerRouteIDChanged();
    partial void OnCustomerStopIDChanging(string value);
    partial void OnCustomerStopIDChanged();
    partial void OnCustomerAccountIDChanging(string value);
    partial void OnCustomerAccountIDChanged();
    partial void OnIsParentChanging(System.Nullable<bool> value);
    partial void OnIsParentChanged();
    partial void OnParentStopChanging(System.Nullable<int> value);
    partial void OnParentStopChanged();
    partial void OnOverrideGLAccountIDChanging(System.Nullable<int> value);
    partial void OnOverrideGLAccountIDChanged();
    partial void OnOriginalPostDateChanging(System.Nullable<System.DateTime> value);
    partial void OnOriginalPostDateChanged();
    partial void OnBookedAmountChanging(System.Nullable<decimal> value);
    partial void OnBookedAmountChanged();
    /// <summary>
    /// These two hooks run only when code assigns Timestamp through its setter. A value that LINQ
    /// to SQL writes into _Timestamp through the Storage mapping does not reach them.
    /// </summary>
    partial void OnTimestampChanging(System.Data.Linq.Binary value);
    partial void OnTimestampChanged();
    partial void OnAddress2Changing(string value);
    partial void OnAddress2Changed();
    partial void OnCreatedByChanging(string value);
    partial void OnCreatedByChanged();
    partial void OnCreatedWhenChanging(System.Nullable<System.DateTime> value);
    partial void OnCreatedWhenChanged();
    partial void OnRateChartOverrideLookupChanging(string value);
    partial void OnRateChartOverrideLookupChanged();
    partial void OnBOLChanging(string value);
    partial void OnBOLChanged();
    partial void OnRemoteOPKIDChanging(System.Nullable<int> value);
    partial void OnRemoteOPKIDChanged();
    #endregion
    #region Constructors
		/// <summary>
		/// The constructor takes no arguments, which LINQ to SQL needs in order to create entities
		/// when it materializes query results. It leaves every field at its default and then hands
		/// control to OnCreated.
		/// </summary>
		public OrderRouteStop()
		{
            this.OnCreated();
		}
    #endregion
		/// <summary>
		/// The primary key is filled by the table's IDENTITY column. IsDbGenerated leaves it out of
		/// the INSERT, and AutoSync.OnInsert copies the new key back into _PKID after SubmitChanges
		/// inserts the row, so a new object reports 0 until then. LINQ to SQL uses this key to
		/// match the object to its row for later updates and deletes.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PKID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public int PKID
		{
			get
			{
				return this._PKID;
			}
			set
			{
				// Every setter in this class uses this guard. Assigning the current value again
				// does nothing: no hooks, no events, and nothing for change tracking to record.
				if ((this._PKID != value))
				{
					this.OnPKIDChanging(value);
					// This event is raised before the assignment so that a listener, such as a
					// DataContext tracking this object, can still read and keep the old value.
					// Once the next line runs, the old value is gone.
					this.SendPropertyChanging();
					this._PKID = value;
					// Data-binding listeners match on this exact string, so it must stay identical
					// to the property name for a UI bound to PKID to refresh.
					this.SendPropertyChanged("PKID");
					this.OnPKIDChanged();
				}
			}
		}
		
		/// <summary>
		/// Lifted != on Nullable&lt;int&gt; treats null and null as equal. Assigning null when the
		/// value is already null therefore raises nothing, while going from null to 5 or from 5 to
		/// null raises both events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContractStopID", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> ContractStopID
		{
			get
			{
				return this._ContractStopID;
			}
			set
			{
				if ((this._ContractStopID != value))
				{
					this.OnContractStopIDChanging(value);
					this.SendPropertyChanging();
					this._ContractStopID = value;
					this.SendPropertyChanged("ContractStopID");
					this.OnContractStopIDChanged();
				}
			}
		}
		
		/// <summary>
		/// The database column holds up to 17 digits before the point and 2 after. The setter does
		/// not check the scale or the range; it only compares the new value with the old one.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StampID", DbType="Decimal(19,2)", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> StampID
		{
			get
			{
				return this._StampID;
			}
			set
			{
				if ((this._StampID != value))
				{
					this.OnStampIDChanging(value);
					this.SendPropertyChanging();
					this._StampID = value;
					this.SendPropertyChanged("StampID");
					this.OnStampIDChanged();
				}
			}
		}
		
		/// <summary>
		/// This is a non-nullable DateTime that defaults to DateTime.MinValue (0001-01-01), which
		/// lies below SQL Server datetime's lower bound of 1753-01-01. A new stop needs PostDate
		/// set before it is inserted. DateTime equality compares ticks only, so a value that
		/// differs from the old one only in Kind raises no events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PostDate", DbType="DateTime NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public System.DateTime PostDate
		{
			get
			{
				return this._PostDate;
			}
			set
			{
				if ((this._PostDate != value))
				{
					this.OnPostDateChanging(value);
					this.SendPropertyChanging();
					this._PostDate = value;
					this.SendPropertyChanged("PostDate");
					this.OnPostDateChanged();
				}
			}
		}
		
		/// <summary>
		/// This is a non-nullable int, so a stop inserted without setting it stores 0. LINQ to SQL
		/// sends the value it holds, and a database default on the column does not replace it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BillingStatus", DbType="Int NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public int BillingStatus
		{
			get
			{
				return this._BillingStatus;
			}
			set
			{
				if ((this._BillingStatus != value))
				{
					this.OnBillingStatusChanging(value);
					this.SendPropertyChanging();
					this._BillingStatus = value;
					this.SendPropertyChanged("BillingStatus");
					this.OnBillingStatusChanged();
				}
			}
		}
		
		/// <summary>
		/// As with BillingStatus, an unset value goes to the database as 0, and the guard fires
		/// only on a real numeric change, for example from 0 to 2.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SettlementStatus", DbType="Int NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public int SettlementStatus
		{
			get
			{
				return this._SettlementStatus;
			}
			set
			{
				if ((this._SettlementStatus != value))
				{
					this.OnSettlementStatusChanging(value);
					this.SendPropertyChanging();
					this._SettlementStatus = value;
					this.SendPropertyChanged("SettlementStatus");
					this.OnSettlementStatusChanged();
				}
			}
		}
		
		/// <summary>
		/// The column allows 50 characters, but the setter does not check length, so an oversized
		/// string is only caught when the database receives it. String != is ordinal and
		/// case-sensitive, so changing "abc" to "ABC" counts as a change and raises both events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BillingGroup", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string BillingGroup
		{
			get
			{
				return this._BillingGroup;
			}
			set
			{
				if ((this._BillingGroup != value))
				{
					this.OnBillingGroupChanging(value);
					this.SendPropertyChanging();
					this._BillingGroup = value;
					this.SendPropertyChanged("BillingGroup");
					this.OnBillingGroupChanged();
				}
			}
		}
		
		/// <summary>
		/// The column is NOT NULL and at most 10 characters, and CanBeNull=false tells LINQ to SQL
		/// to expect a value. Because _RouteID starts as null and the setter accepts null, a route
		/// code must be assigned before insert.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RouteID", DbType="VarChar(10) NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
		public string RouteID
		{
			get
			{
				return this._RouteID;
			}
			set
			{
				if ((this._RouteID != value))
				{
					this.OnRouteIDChanging(value);
					this.SendPropertyChanging();
					this._RouteID = value;
					this.SendPropertyChanged("RouteID");
					this.OnRouteIDChanged();
				}
			}
		}
		
		/// <summary>
		/// This nullable int distinguishes "no position" (null) from position 0. Because the guard
		/// treats them as different, a change from null to 0 raises both events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Sequence", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> Sequence
		{
			get
			{
				return this._Sequence;
			}
			set
			{
				if ((this._Sequence != value))
				{
					this.OnSequenceChanging(value);
					this.SendPropertyChanging();
					this._Sequence = value;
					this.SendPropertyChanged("Sequence");
					this.OnSequenceChanged();
				}
			}
		}
		
		/// <summary>
		/// This is a Bit NOT NULL column mapped to bool. A new stop starts at false and inserts
		/// false unless the property is set.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OverRideCommission", DbType="Bit NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public bool OverRideCommission
		{
			get
			{
				return this._OverRideCommission;
			}
			set
			{
				if ((this._OverRideCommission != value))
				{
					this.OnOverRideCommissionChanging(value);
					this.SendPropertyChanging();
					this._OverRideCommission = value;
					this.SendPropertyChanged("OverRideCommission");
					this.OnOverRideCommissionChanged();
				}
			}
		}
		
		/// <summary>
		/// Pieces may be null, meaning no count was given, which is distinct from 0 pieces.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Pieces", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> Pieces
		{
			get
			{
				return this._Pieces;
			}
			set
			{
				if ((this._Pieces != value))
				{
					this.OnPiecesChanging(value);
					this.SendPropertyChanging();
					this._Pieces = value;
					this.SendPropertyChanged("Pieces");
					this.OnPiecesChanged();
				}
			}
		}
		
		/// <summary>
		/// Weight is a nullable int, so fractional weights cannot be held here; a value such as
		/// 12.5 must be rounded by the caller before it is assigned.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Weight", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> Weight
		{
			get
			{
				return this._Weight;
			}
			set
			{
				if ((this._Weight != value))
				{
					this.OnWeightChanging(value);
					this.SendPropertyChanging();
					this._Weight = value;
					this.SendPropertyChanged("Weight");
					this.OnWeightChanged();
				}
			}
		}
		
		/// <summary>
		/// This is a free-text reference of at most 50 characters in the database. An empty string
		/// and null are different values to the guard, so changing one into the other raises
		/// events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Reference1", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string Reference1
		{
			get
			{
				return this._Reference1;
			}
			set
			{
				if ((this._Reference1 != value))
				{
					this.OnReference1Changing(value);
					this.SendPropertyChanging();
					this._Reference1 = value;
					this.SendPropertyChanged("Reference1");
					this.OnReference1Changed();
				}
			}
		}
		
		/// <summary>
		/// Reference2 follows the same rules as Reference1: VarChar(50), nullable, compared
		/// ordinally.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Reference2", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string Reference2
		{
			get
			{
				return this._Reference2;
			}
			set
			{
				if ((this._Reference2 != value))
				{
					this.OnReference2Changing(value);
					this.SendPropertyChanging();
					this._Reference2 = value;
					this.SendPropertyChanged("Reference2");
					this.OnReference2Changed();
				}
			}
		}
		
		/// <summary>
		/// Money keeps four decimal places and covers ±922,337,203,685,477.5807. A nullable decimal
		/// lets "no rate" (null) differ from a rate of 0.00.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Rate", DbType="Money", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> Rate
		{
			get
			{
				return this._Rate;
			}
			set
			{
				if ((this._Rate != value))
				{
					this.OnRateChanging(value);
					this.SendPropertyChanging();
					this._Rate = value;
					this.SendPropertyChanged("Rate");
					this.OnRateChanged();
				}
			}
		}
		
		/// <summary>
		/// Settlement is stored as Money like Rate. In memory the two are independent decimal
		/// fields, and setting one does not touch the other.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Settlement", DbType="Money", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> Settlement
		{
			get
			{
				return this._Settlement;
			}
			set
			{
				if ((this._Settlement != value))
				{
					this.OnSettlementChanging(value);
					this.SendPropertyChanging();
					this._Settlement = value;
					this.SendPropertyChanged("Settlement");
					this.OnSettlementChanged();
				}
			}
		}
		
		/// <summary>
		/// The driver reference is a nullable int, so a stop can exist with no driver.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DriverID", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> DriverID
		{
			get
			{
				return this._DriverID;
			}
			set
			{
				if ((this._DriverID != value))
				{
					this.OnDriverIDChanging(value);
					this.SendPropertyChanging();
					this._DriverID = value;
					this.SendPropertyChanged("DriverID");
					this.OnDriverIDChanged();
				}
			}
		}
		
		/// <summary>
		/// InvoiceBatch is null until a value is assigned; nothing in the setter ties it to
		/// InvoiceNumber.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InvoiceBatch", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> InvoiceBatch
		{
			get
			{
				return this._InvoiceBatch;
			}
			set
			{
				if ((this._InvoiceBatch != value))
				{
					this.OnInvoiceBatchChanging(value);
					this.SendPropertyChanging();
					this._InvoiceBatch = value;
					this.SendPropertyChanged("InvoiceBatch");
					this.OnInvoiceBatchChanged();
				}
			}
		}
		
		/// <summary>
		/// InvoiceNumber is a nullable int set independently of InvoiceBatch. Each one raises its
		/// own pair of events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InvoiceNumber", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> InvoiceNumber
		{
			get
			{
				return this._InvoiceNumber;
			}
			set
			{
				if ((this._InvoiceNumber != value))
				{
					this.OnInvoiceNumberChanging(value);
					this.SendPropertyChanging();
					this._InvoiceNumber = value;
					this.SendPropertyChanged("InvoiceNumber");
					this.OnInvoiceNumberChanged();
				}
			}
		}
		
		/// <summary>
		/// Name is a 50-character nullable string, compared ordinally by the guard.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this.OnNameChanging(value);
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
					this.OnNameChanged();
				}
			}
		}
		
		/// <summary>
		/// Address is the first address line, limited to 50 characters in the database. The second
		/// line lives in Address2.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Address", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string Address
		{
			get
			{
				return this._Address;
			}
			set
			{
				if ((this._Address != value))
				{
					this.OnAddressChanging(value);
					this.SendPropertyChanging();
					this._Address = value;
					this.SendPropertyChanged("Address");
					this.OnAddressChanged();
				}
			}
		}
		
		/// <summary>
		/// City is a nullable VarChar(50).
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_City", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string City
		{
			get
			{
				return this._City;
			}
			set
			{
				if ((this._City != value))
				{
					this.OnCityChanging(value);
					this.SendPropertyChanging();
					this._City = value;
					this.SendPropertyChanged("City");
					this.OnCityChanged();
				}
			}
		}
		
		/// <summary>
		/// Char(3) is fixed-length, and SQL Server pads shorter values with spaces. A State saved
		/// as "TX" comes back as "TX " on the next load, and comparing it with "TX" in code will
		/// then not match unless it is trimmed.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_State", DbType="Char(3)", UpdateCheck=UpdateCheck.Never)]
		public string State
		{
			get
			{
				return this._State;
			}
			set
			{
				if ((this._State != value))
				{
					this.OnStateChanging(value);
					this.SendPropertyChanging();
					this._State = value;
					this.SendPropertyChanged("State");
					this.OnStateChanged();
				}
			}
		}
		
		/// <summary>
		/// Char(5) pads like State, so "1234" saved here reloads as "1234 ". A value longer than
		/// five characters does not fit the column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Zip", DbType="Char(5)", UpdateCheck=UpdateCheck.Never)]
		public string Zip
		{
			get
			{
				return this._Zip;
			}
			set
			{
				if ((this._Zip != value))
				{
					this.OnZipChanging(value);
					this.SendPropertyChanging();
					this._Zip = value;
					this.SendPropertyChanged("Zip");
					this.OnZipChanged();
				}
			}
		}
		
		/// <summary>
		/// Plus4 is Char(4) with the same padding on reload. It is stored separately from Zip, so
		/// no combined ZIP+4 string is built here.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Plus4", DbType="Char(4)", UpdateCheck=UpdateCheck.Never)]
		public string Plus4
		{
			get
			{
				return this._Plus4;
			}
			set
			{
				if ((this._Plus4 != value))
				{
					this.OnPlus4Changing(value);
					this.SendPropertyChanging();
					this._Plus4 = value;
					this.SendPropertyChanged("Plus4");
					this.OnPlus4Changed();
				}
			}
		}
		
		/// <summary>
		/// TinyInt maps to byte, so the C# type itself limits the value to 0–255. Null is allowed
		/// and differs from 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopType", DbType="TinyInt", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<byte> StopType
		{
			get
			{
				return this._StopType;
			}
			set
			{
				if ((this._StopType != value))
				{
					this.OnStopTypeChanging(value);
					this.SendPropertyChanging();
					this._StopType = value;
					this.SendPropertyChanged("StopType");
					this.OnStopTypeChanged();
				}
			}
		}
		
		/// <summary>
		/// Validated is a nullable byte stored as TinyInt, which gives three states: null, 0, or a
		/// value up to 255.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Validated", DbType="TinyInt", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<byte> Validated
		{
			get
			{
				return this._Validated;
			}
			set
			{
				if ((this._Validated != value))
				{
					this.OnValidatedChanging(value);
					this.SendPropertyChanging();
					this._Validated = value;
					this.SendPropertyChanged("Validated");
					this.OnValidatedChanged();
				}
			}
		}
		
		/// <summary>
		/// PiecesCharge is stored as Money with four decimal places. It is kept separately from
		/// Pieces, and changing the count does not recompute the charge here.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PiecesCharge", DbType="Money", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> PiecesCharge
		{
			get
			{
				return this._PiecesCharge;
			}
			set
			{
				if ((this._PiecesCharge != value))
				{
					this.OnPiecesChargeChanging(value);
					this.SendPropertyChanging();
					this._PiecesCharge = value;
					this.SendPropertyChanged("PiecesCharge");
					this.OnPiecesChargeChanged();
				}
			}
		}
		
		/// <summary>
		/// WeightCharge is stored as Money. Like PiecesCharge, it is set independently of the
		/// quantity it relates to.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_WeightCharge", DbType="Money", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> WeightCharge
		{
			get
			{
				return this._WeightCharge;
			}
			set
			{
				if ((this._WeightCharge != value))
				{
					this.OnWeightChargeChanging(value);
					this.SendPropertyChanging();
					this._WeightCharge = value;
					this.SendPropertyChanged("WeightCharge");
					this.OnWeightChargeChanged();
				}
			}
		}
		
		/// <summary>
		/// This is an Int NOT NULL column held in a non-nullable int. A stop inserted without
		/// setting it sends 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustID", DbType="Int NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public int CustID
		{
			get
			{
				return this._CustID;
			}
			set
			{
				if ((this._CustID != value))
				{
					this.OnCustIDChanging(value);
					this.SendPropertyChanging();
					this._CustID = value;
					this.SendPropertyChanged("CustID");
					this.OnCustIDChanged();
				}
			}
		}
		
		/// <summary>
		/// SQL Server datetime keeps about 1/300 of a second, so 12:00:00.001 set here reloads as
		/// 12:00:00.000. After a refresh, equality with the in-memory value can fail.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompletedTime", DbType="DateTime", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> CompletedTime
		{
			get
			{
				return this._CompletedTime;
			}
			set
			{
				if ((this._CompletedTime != value))
				{
					this.OnCompletedTimeChanging(value);
					this.SendPropertyChanging();
					this._CompletedTime = value;
					this.SendPropertyChanged("CompletedTime");
					this.OnCompletedTimeChanged();
				}
			}
		}
		
		/// <summary>
		/// POD is a nullable string of up to 50 characters.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_POD", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string POD
		{
			get
			{
				return this._POD;
			}
			set
			{
				if ((this._POD != value))
				{
					this.OnPODChanging(value);
					this.SendPropertyChanging();
					this._POD = value;
					this.SendPropertyChanged("POD");
					this.OnPODChanged();
				}
			}
		}
		
		/// <summary>
		/// This column is stored as Money, so quantities keep up to four decimal places: 2.5 and
		/// 0.1250 both fit, while 0.12345 does not keep its last digit.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MiscQty1", DbType="Money", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> MiscQty1
		{
			get
			{
				return this._MiscQty1;
			}
			set
			{
				if ((this._MiscQty1 != value))
				{
					this.OnMiscQty1Changing(value);
					this.SendPropertyChanging();
					this._MiscQty1 = value;
					this.SendPropertyChanged("MiscQty1");
					this.OnMiscQty1Changed();
				}
			}
		}
		
		/// <summary>
		/// MiscQty2 is Money like MiscQty1, and the two are tracked and notified separately.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MiscQty2", DbType="Money", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> MiscQty2
		{
			get
			{
				return this._MiscQty2;
			}
			set
			{
				if ((this._MiscQty2 != value))
				{
					this.OnMiscQty2Changing(value);
					this.SendPropertyChanging();
					this._MiscQty2 = value;
					this.SendPropertyChanged("MiscQty2");
					this.OnMiscQty2Changed();
				}
			}
		}
		
		/// <summary>
		/// MiscItem1 is a nullable int reference, paired by name with MiscQty1 and MiscCharge1. The
		/// setter does not enforce that pairing.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MiscItem1", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> MiscItem1
		{
			get
			{
				return this._MiscItem1;
			}
			set
			{
				if ((this._MiscItem1 != value))
				{
					this.OnMiscItem1Changing(value);
					this.SendPropertyChanging();
					this._MiscItem1 = value;
					this.SendPropertyChanged("MiscItem1");
					this.OnMiscItem1Changed();
				}
			}
		}
		
		/// <summary>
		/// MiscItem2 is the second nullable item reference, independent of MiscItem1.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MiscItem2", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> MiscItem2
		{
			get
			{
				return this._MiscItem2;
			}
			set
			{
				if ((this._MiscItem2 != value))
				{
					this.OnMiscItem2Changing(value);
					this.SendPropertyChanging();
					this._MiscItem2 = value;
					this.SendPropertyChanged("MiscItem2");
					this.OnMiscItem2Changed();
				}
			}
		}
		
		/// <summary>
		/// MiscCharge1 is stored as Money. It is not derived from MiscQty1 here and must be
		/// assigned directly.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MiscCharge1", DbType="Money", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> MiscCharge1
		{
			get
			{
				return this._MiscCharge1;
			}
			set
			{
				if ((this._MiscCharge1 != value))
				{
					this.OnMiscCharge1Changing(value);
					this.SendPropertyChanging();
					this._MiscCharge1 = value;
					this.SendPropertyChanged("MiscCharge1");
					this.OnMiscCharge1Changed();
				}
			}
		}
		
		/// <summary>
		/// MiscCharge2 is stored as Money and assigned independently, like MiscCharge1.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MiscCharge2", DbType="Money", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> MiscCharge2
		{
			get
			{
				return this._MiscCharge2;
			}
			set
			{
				if ((this._MiscCharge2 != value))
				{
					this.OnMiscCharge2Changing(value);
					this.SendPropertyChanging();
					this._MiscCharge2 = value;
					this.SendPropertyChanged("MiscCharge2");
					this.OnMiscCharge2Changed();
				}
			}
		}
		
		/// <summary>
		/// ContractID is a nullable int, kept separately from ContractStopID. Setting one does not
		/// change the other.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContractID", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> ContractID
		{
			get
			{
				return this._ContractID;
			}
			set
			{
				if ((this._ContractID != value))
				{
					this.OnContractIDChanging(value);
					this.SendPropertyChanging();
					this._ContractID = value;
					this.SendPropertyChanged("ContractID");
					this.OnContractIDChanged();
				}
			}
		}
		
		/// <summary>
		/// The column is NOT NULL with room for 2000 characters. An empty string is accepted, but
		/// null is not, and the field starts as null, so new stops need at least "" here before
		/// insert.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopNotes", DbType="VarChar(2000) NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
		public string StopNotes
		{
			get
			{
				return this._StopNotes;
			}
			set
			{
				if ((this._StopNotes != value))
				{
					this.OnStopNotesChanging(value);
					this.SendPropertyChanging();
					this._StopNotes = value;
					this.SendPropertyChanged("StopNotes");
					this.OnStopNotesChanged();
				}
			}
		}
		
		/// <summary>
		/// StopClass is a nullable byte stored as TinyInt, limited to 0–255 by its type.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopClass", DbType="TinyInt", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<byte> StopClass
		{
			get
			{
				return this._StopClass;
			}
			set
			{
				if ((this._StopClass != value))
				{
					this.OnStopClassChanging(value);
					this.SendPropertyChanging();
					this._StopClass = value;
					this.SendPropertyChanged("StopClass");
					this.OnStopClassChanged();
				}
			}
		}
		
		/// <summary>
		/// This is a plain 50-character column. The setter stores only what it is given and does
		/// not stamp the current user or UpdatedWhen.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UpdatedBy", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string UpdatedBy
		{
			get
			{
				return this._UpdatedBy;
			}
			set
			{
				if ((this._UpdatedBy != value))
				{
					this.OnUpdatedByChanging(value);
					this.SendPropertyChanging();
					this._UpdatedBy = value;
					this.SendPropertyChanged("UpdatedBy");
					this.OnUpdatedByChanged();
				}
			}
		}
		
		/// <summary>
		/// OverRideDetail is a nullable byte rather than a bool, so it can hold values beyond 0 and
		/// 1, up to 255.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OverRideDetail", DbType="TinyInt", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<byte> OverRideDetail
		{
			get
			{
				return this._OverRideDetail;
			}
			set
			{
				if ((this._OverRideDetail != value))
				{
					this.OnOverRideDetailChanging(value);
					this.SendPropertyChanging();
					this._OverRideDetail = value;
					this.SendPropertyChanged("OverRideDetail");
					this.OnOverRideDetailChanged();
				}
			}
		}
		
		/// <summary>
		/// The database allows up to 200 characters. Null and "" are distinct values to the guard.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CurrentLongRemarks", DbType="VarChar(200)", UpdateCheck=UpdateCheck.Never)]
		public string CurrentLongRemarks
		{
			get
			{
				return this._CurrentLongRemarks;
			}
			set
			{
				if ((this._CurrentLongRemarks != value))
				{
					this.OnCurrentLongRemarksChanging(value);
					this.SendPropertyChanging();
					this._CurrentLongRemarks = value;
					this.SendPropertyChanged("CurrentLongRemarks");
					this.OnCurrentLongRemarksChanged();
				}
			}
		}
		
		/// <summary>
		/// CurrentShortRemarks has the same 200-character limit as CurrentLongRemarks, and nothing
		/// here makes it shorter than the long form.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CurrentShortRemarks", DbType="VarChar(200)", UpdateCheck=UpdateCheck.Never)]
		public string CurrentShortRemarks
		{
			get
			{
				return this._CurrentShortRemarks;
			}
			set
			{
				if ((this._CurrentShortRemarks != value))
				{
					this.OnCurrentShortRemarksChanging(value);
					this.SendPropertyChanging();
					this._CurrentShortRemarks = value;
					this.SendPropertyChanged("CurrentShortRemarks");
					this.OnCurrentShortRemarksChanged();
				}
			}
		}
		
		/// <summary>
		/// RouteSurchargeItem is a nullable int reference. It is stored apart from
		/// RouteSurchargePrice and not validated against it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RouteSurchargeItem", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> RouteSurchargeItem
		{
			get
			{
				return this._RouteSurchargeItem;
			}
			set
			{
				if ((this._RouteSurchargeItem != value))
				{
					this.OnRouteSurchargeItemChanging(value);
					this.SendPropertyChanging();
					this._RouteSurchargeItem = value;
					this.SendPropertyChanged("RouteSurchargeItem");
					this.OnRouteSurchargeItemChanged();
				}
			}
		}
		
		/// <summary>
		/// RouteSurchargePrice is stored as Money with four decimal places. It is null when no
		/// surcharge price is recorded.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RouteSurchargePrice", DbType="Money", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> RouteSurchargePrice
		{
			get
			{
				return this._RouteSurchargePrice;
			}
			set
			{
				if ((this._RouteSurchargePrice != value))
				{
					this.OnRouteSurchargePriceChanging(value);
					this.SendPropertyChanging();
					this._RouteSurchargePrice = value;
					this.SendPropertyChanged("RouteSurchargePrice");
					this.OnRouteSurchargePriceChanged();
				}
			}
		}
		
		/// <summary>
		/// SmallDateTime keeps minutes only, and covers 1900-01-01 through 2079-06-06. Seconds are
		/// rounded, so 08:15:29 is stored as 08:15 and 08:15:30 as 08:16. A value outside that
		/// range does not fit the column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopTimePreferredOverride", DbType="SmallDateTime", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> StopTimePreferredOverride
		{
			get
			{
				return this._StopTimePreferredOverride;
			}
			set
			{
				if ((this._StopTimePreferredOverride != value))
				{
					this.OnStopTimePreferredOverrideChanging(value);
					this.SendPropertyChanging();
					this._StopTimePreferredOverride = value;
					this.SendPropertyChanged("StopTimePreferredOverride");
					this.OnStopTimePreferredOverrideChanged();
				}
			}
		}
		
		/// <summary>
		/// Decimal(9,6) holds three digits before the point and six after (±999.999999), which is
		/// enough for latitudes within ±90 at about ten-centimetre resolution.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Lat", DbType="Decimal(9,6)", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> Lat
		{
			get
			{
				return this._Lat;
			}
			set
			{
				if ((this._Lat != value))
				{
					this.OnLatChanging(value);
					this.SendPropertyChanging();
					this._Lat = value;
					this.SendPropertyChanged("Lat");
					this.OnLatChanged();
				}
			}
		}
		
		/// <summary>
		/// Longitude uses the same Decimal(9,6), which covers ±180. Lat and Lon are set separately,
		/// so one can be null while the other is not.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Lon", DbType="Decimal(9,6)", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> Lon
		{
			get
			{
				return this._Lon;
			}
			set
			{
				if ((this._Lon != value))
				{
					this.OnLonChanging(value);
					this.SendPropertyChanging();
					this._Lon = value;
					this.SendPropertyChanged("Lon");
					this.OnLonChanged();
				}
			}
		}
		
		/// <summary>
		/// CompletionType is a nullable byte stored as TinyInt, independent of CompletedTime.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompletionType", DbType="TinyInt", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<byte> CompletionType
		{
			get
			{
				return this._CompletionType;
			}
			set
			{
				if ((this._CompletionType != value))
				{
					this.OnCompletionTypeChanging(value);
					this.SendPropertyChanging();
					this._CompletionType = value;
					this.SendPropertyChanged("CompletionType");
					this.OnCompletionTypeChanged();
				}
			}
		}
		
		/// <summary>
		/// This is a Bit NOT NULL column in a non-nullable bool. A new stop starts at false and is
		/// inserted as false unless the property is set, because LINQ to SQL sends the value rather
		/// than leaving it to a database default.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsActive", DbType="Bit NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public bool IsActive
		{
			get
			{
				return this._IsActive;
			}
			set
			{
				if ((this._IsActive != value))
				{
					this.OnIsActiveChanging(value);
					this.SendPropertyChanging();
					this._IsActive = value;
					this.SendPropertyChanged("IsActive");
					this.OnIsActiveChanged();
				}
			}
		}
		
		/// <summary>
		/// ImportPKID is a nullable int, null for stops that carry no import reference.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ImportPKID", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> ImportPKID
		{
			get
			{
				return this._ImportPKID;
			}
			set
			{
				if ((this._ImportPKID != value))
				{
					this.OnImportPKIDChanging(value);
					this.SendPropertyChanging();
					this._ImportPKID = value;
					this.SendPropertyChanged("ImportPKID");
					this.OnImportPKIDChanged();
				}
			}
		}
		
		/// <summary>
		/// UserField1 is a generic 50-character nullable string, one of six that share the same
		/// rules.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserField1", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string UserField1
		{
			get
			{
				return this._UserField1;
			}
			set
			{
				if ((this._UserField1 != value))
				{
					this.OnUserField1Changing(value);
					this.SendPropertyChanging();
					this._UserField1 = value;
					this.SendPropertyChanged("UserField1");
					this.OnUserField1Changed();
				}
			}
		}
		
		/// <summary>
		/// UserField2 is VarChar(50) and nullable, with an ordinal-comparison guard.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserField2", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string UserField2
		{
			get
			{
				return this._UserField2;
			}
			set
			{
				if ((this._UserField2 != value))
				{
					this.OnUserField2Changing(value);
					this.SendPropertyChanging();
					this._UserField2 = value;
					this.SendPropertyChanged("UserField2");
					this.OnUserField2Changed();
				}
			}
		}
		
		/// <summary>
		/// UserField3 is VarChar(50) and nullable, with an ordinal-comparison guard.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserField3", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string UserField3
		{
			get
			{
				return this._UserField3;
			}
			set
			{
				if ((this._UserField3 != value))
				{
					this.OnUserField3Changing(value);
					this.SendPropertyChanging();
					this._UserField3 = value;
					this.SendPropertyChanged("UserField3");
					this.OnUserField3Changed();
				}
			}
		}
		
		/// <summary>
		/// UserField4 is VarChar(50) and nullable, with an ordinal-comparison guard.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserField4", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string UserField4
		{
			get
			{
				return this._UserField4;
			}
			set
			{
				if ((this._UserField4 != value))
				{
					this.OnUserField4Changing(value);
					this.SendPropertyChanging();
					this._UserField4 = value;
					this.SendPropertyChanged("UserField4");
					this.OnUserField4Changed();
				}
			}
		}
		
		/// <summary>
		/// UserField5 is VarChar(50) and nullable, with an ordinal-comparison guard.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserField5", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string UserField5
		{
			get
			{
				return this._UserField5;
			}
			set
			{
				if ((this._UserField5 != value))
				{
					this.OnUserField5Changing(value);
					this.SendPropertyChanging();
					this._UserField5 = value;
					this.SendPropertyChanged("UserField5");
					this.OnUserField5Changed();
				}
			}
		}
		
		/// <summary>
		/// UserField6 is the last of the six user fields and follows the same rules.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserField6", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string UserField6
		{
			get
			{
				return this._UserField6;
			}
			set
			{
				if ((this._UserField6 != value))
				{
					this.OnUserField6Changing(value);
					this.SendPropertyChanging();
					this._UserField6 = value;
					this.SendPropertyChanged("UserField6");
					this.OnUserField6Changed();
				}
			}
		}
		
		/// <summary>
		/// EmailPod allows up to 200 characters, four times the length of POD.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EmailPod", DbType="VarChar(200)", UpdateCheck=UpdateCheck.Never)]
		public string EmailPod
		{
			get
			{
				return this._EmailPod;
			}
			set
			{
				if ((this._EmailPod != value))
				{
					this.OnEmailPodChanging(value);
					this.SendPropertyChanging();
					this._EmailPod = value;
					this.SendPropertyChanged("EmailPod");
					this.OnEmailPodChanged();
				}
			}
		}
		
		/// <summary>
		/// SmallDateTime rounds to the minute, as with StopTimePreferredOverride. The setters for
		/// StopTimeMin and StopTimeMax do not compare the two, so a minimum later than the maximum
		/// is accepted here.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopTimeMin", DbType="SmallDateTime", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> StopTimeMin
		{
			get
			{
				return this._StopTimeMin;
			}
			set
			{
				if ((this._StopTimeMin != value))
				{
					this.OnStopTimeMinChanging(value);
					this.SendPropertyChanging();
					this._StopTimeMin = value;
					this.SendPropertyChanged("StopTimeMin");
					this.OnStopTimeMinChanged();
				}
			}
		}
		
		/// <summary>
		/// StopTimeMax is the upper bound stored beside StopTimeMin, with the same minute precision
		/// and the same 1900–2079 range.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StopTimeMax", DbType="SmallDateTime", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> StopTimeMax
		{
			get
			{
				return this._StopTimeMax;
			}
			set
			{
				if ((this._StopTimeMax != value))
				{
					this.OnStopTimeMaxChanging(value);
					this.SendPropertyChanging();
					this._StopTimeMax = value;
					this.SendPropertyChanged("StopTimeMax");
					this.OnStopTimeMaxChanged();
				}
			}
		}
		
		/// <summary>
		/// ETA is stored as full datetime, unlike the SmallDateTime stop windows, so seconds
		/// survive here, down to the 1/300-second step.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ETA", DbType="DateTime", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> ETA
		{
			get
			{
				return this._ETA;
			}
			set
			{
				if ((this._ETA != value))
				{
					this.OnETAChanging(value);
					this.SendPropertyChanging();
					this._ETA = value;
					this.SendPropertyChanged("ETA");
					this.OnETAChanged();
				}
			}
		}
		
		/// <summary>
		/// ArrivalTime is a nullable datetime, null until a value is assigned.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ArrivalTime", DbType="DateTime", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> ArrivalTime
		{
			get
			{
				return this._ArrivalTime;
			}
			set
			{
				if ((this._ArrivalTime != value))
				{
					this.OnArrivalTimeChanging(value);
					this.SendPropertyChanging();
					this._ArrivalTime = value;
					this.SendPropertyChanged("ArrivalTime");
					this.OnArrivalTimeChanged();
				}
			}
		}
		
		/// <summary>
		/// UpdatedWhen uses datetime precision. It is not set automatically when other properties
		/// change; a caller or hook must assign it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UpdatedWhen", DbType="DateTime", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> UpdatedWhen
		{
			get
			{
				return this._UpdatedWhen;
			}
			set
			{
				if ((this._UpdatedWhen != value))
				{
					this.OnUpdatedWhenChanging(value);
					this.SendPropertyChanging();
					this._UpdatedWhen = value;
					this.SendPropertyChanged("UpdatedWhen");
					this.OnUpdatedWhenChanged();
				}
			}
		}
		
		/// <summary>
		/// XMobileSecondaryLookup is a nullable 50-character string.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_XMobileSecondaryLookup", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string XMobileSecondaryLookup
		{
			get
			{
				return this._XMobileSecondaryLookup;
			}
			set
			{
				if ((this._XMobileSecondaryLookup != value))
				{
					this.OnXMobileSecondaryLookupChanging(value);
					this.SendPropertyChanging();
					this._XMobileSecondaryLookup = value;
					this.SendPropertyChanged("XMobileSecondaryLookup");
					this.OnXMobileSecondaryLookupChanged();
				}
			}
		}
		
		/// <summary>
		/// CustomerRouteID is NOT NULL like RouteID but allows 50 characters instead of 10. It
		/// starts as null and must be assigned before insert.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustomerRouteID", DbType="VarChar(50) NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
		public string CustomerRouteID
		{
			get
			{
				return this._CustomerRouteID;
			}
			set
			{
				if ((this._CustomerRouteID != value))
				{
					this.OnCustomerRouteIDChanging(value);
					this.SendPropertyChanging();
					this._CustomerRouteID = value;
					this.SendPropertyChanged("CustomerRouteID");
					this.OnCustomerRouteIDChanged();
				}
			}
		}
		
		/// <summary>
		/// CustomerStopID is NOT NULL and up to 50 characters. It needs a value, even "", before
		/// the row is inserted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustomerStopID", DbType="VarChar(50) NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
		public string CustomerStopID
		{
			get
			{
				return this._CustomerStopID;
			}
			set
			{
				if ((this._CustomerStopID != value))
				{
					this.OnCustomerStopIDChanging(value);
					this.SendPropertyChanging();
					this._CustomerStopID = value;
					this.SendPropertyChanged("CustomerStopID");
					this.OnCustomerStopIDChanged();
				}
			}
		}
		
		/// <summary>
		/// CustomerAccountID is NOT NULL and up to 50 characters, with the same precondition as the
		/// two customer IDs above.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustomerAccountID", DbType="VarChar(50) NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
		public string CustomerAccountID
		{
			get
			{
				return this._CustomerAccountID;
			}
			set
			{
				if ((this._CustomerAccountID != value))
				{
					this.OnCustomerAccountIDChanging(value);
					this.SendPropertyChanging();
					this._CustomerAccountID = value;
					this.SendPropertyChanged("CustomerAccountID");
					this.OnCustomerAccountIDChanged();
				}
			}
		}
		
		/// <summary>
		/// Bit NULL mapped to bool? gives three states. The guard treats null and false as
		/// different values, so moving from null to false raises both events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsParent", DbType="Bit", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<bool> IsParent
		{
			get
			{
				return this._IsParent;
			}
			set
			{
				if ((this._IsParent != value))
				{
					this.OnIsParentChanging(value);
					this.SendPropertyChanging();
					this._IsParent = value;
					this.SendPropertyChanged("IsParent");
					this.OnIsParentChanged();
				}
			}
		}
		
		/// <summary>
		/// ParentStop is a nullable int, null when the stop has none. The setter does not check it
		/// against IsParent.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParentStop", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> ParentStop
		{
			get
			{
				return this._ParentStop;
			}
			set
			{
				if ((this._ParentStop != value))
				{
					this.OnParentStopChanging(value);
					this.SendPropertyChanging();
					this._ParentStop = value;
					this.SendPropertyChanged("ParentStop");
					this.OnParentStopChanged();
				}
			}
		}
		
		/// <summary>
		/// OverrideGLAccountID is a nullable int, null when no override applies.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OverrideGLAccountID", DbType="Int", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> OverrideGLAccountID
		{
			get
			{
				return this._OverrideGLAccountID;
			}
			set
			{
				if ((this._OverrideGLAccountID != value))
				{
					this.OnOverrideGLAccountIDChanging(value);
					this.SendPropertyChanging();
					this._OverrideGLAccountID = value;
					this.SendPropertyChanged("OverrideGLAccountID");
					this.OnOverrideGLAccountIDChanged();
				}
			}
		}
		
		/// <summary>
		/// Unlike PostDate, this column is nullable, so an unset value is stored as NULL rather
		/// than needing a valid date.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OriginalPostDate", DbType="DateTime", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> OriginalPostDate
		{
			get
			{
				return this._OriginalPostDate;
			}
			set
			{
				if ((this._OriginalPostDate != value))
				{
					this.OnOriginalPostDateChanging(value);
					this.SendPropertyChanging();
					this._OriginalPostDate = value;
					this.SendPropertyChanged("OriginalPostDate");
					this.OnOriginalPostDateChanged();
				}
			}
		}
		
		/// <summary>
		/// BookedAmount is stored as Money with four decimal places, independent of Rate and
		/// Settlement.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BookedAmount", DbType="Money", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<decimal> BookedAmount
		{
			get
			{
				return this._BookedAmount;
			}
			set
			{
				if ((this._BookedAmount != value))
				{
					this.OnBookedAmountChanging(value);
					this.SendPropertyChanging();
					this._BookedAmount = value;
					this.SendPropertyChanged("BookedAmount");
					this.OnBookedAmountChanged();
				}
			}
		}
		
		/// <summary>
		/// IsVersion makes this the column LINQ to SQL checks on update and delete. The WHERE
		/// clause compares the key and this value, so if another writer has changed the row since
		/// it was read, no row matches and SubmitChanges raises a change conflict. AutoSync.Always
		/// copies the new value back after every insert and update, so the next submit compares
		/// against it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Timestamp", AutoSync=AutoSync.Always, DbType="rowversion NOT NULL", CanBeNull=false, IsDbGenerated=true, IsVersion=true, UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary Timestamp
		{
			get
			{
				return this._Timestamp;
			}
			set
			{
				if ((this._Timestamp != value))
				{
					this.OnTimestampChanging(value);
					this.SendPropertyChanging();
					this._Timestamp = value;
					this.SendPropertyChanged("Timestamp");
					this.OnTimestampChanged();
				}
			}
		}
		
		/// <summary>
		/// Address2 is the second address line, a nullable VarChar(50) that is independent of
		/// Address.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Address2", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string Address2
		{
			get
			{
				return this._Address2;
			}
			set
			{
				if ((this._Address2 != value))
				{
					this.OnAddress2Changing(value);
					this.SendPropertyChanging();
					this._Address2 = value;
					this.SendPropertyChanged("Address2");
					this.OnAddress2Changed();
				}
			}
		}
		
		/// <summary>
		/// CreatedBy is a nullable 50-character string that the setter stores as given.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedBy", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string CreatedBy
		{
			get
			{
				return this._CreatedBy;
			}
			set
			{
				if ((this._CreatedBy != value))
				{
					this.OnCreatedByChanging(value);
					this.SendPropertyChanging();
					this._CreatedBy = value;
					this.SendPropertyChanged("CreatedBy");
					this.OnCreatedByChanged();
				}
			}
		}
		
		/// <summary>
		/// Unlike UpdatedWhen's datetime, this column is SmallDateTime, so creation times keep only
		/// minutes and must fall between 1900-01-01 and 2079-06-06.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedWhen", DbType="SmallDateTime", UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> CreatedWhen
		{
			get
			{
				return this._CreatedWhen;
			}
			set
			{
				if ((this._CreatedWhen != value))
				{
					this.OnCreatedWhenChanging(value);
					this.SendPropertyChanging();
					this._CreatedWhen = value;
					this.SendPropertyChanged("CreatedWhen");
					this.OnCreatedWhenChanged();
				}
			}
		}
		
		/// <summary>
		/// RateChartOverrideLookup allows up to 200 characters and may be null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RateChartOverrideLookup", DbType="VarChar(200)", UpdateCheck=UpdateCheck.Never)]
		public string RateChartOverrideLookup
		{
			get
			{
				return this._RateChartOverrideLookup;
			}
			set
			{
				if ((this._RateChartOverrideLookup != value))
				{
					this.OnRateChartOverrideLookupChanging(value);
					this.SendPropertyChanging();
					this._RateChartOverrideLookup = value;
					this.SendPropertyChanged("RateChartOverrideLookup");
					this.OnRateChartOverrideLookupChanged();
				}
			}
		}
		
		/// <summary>
		/// BOL is a nullable VarChar(50).
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BOL", DbType="VarChar(50)", UpdateCheck=UpdateCheck.Never)]
		public string BOL
		{
			get
			{
				return this._BOL;
			}
			set
			{
				if ((this._BOL != value))
				{
					this.OnBOLChanging(value);
					this.SendPropertyChanging();
					this._BOL = value;
					this.SendPropertyChanged("BOL");
					this.OnBOLChanged();
				}
			}
		}

        /// <summary>
        /// This property follows the same mapping and setter pattern as the rest, written in a
        /// different brace style.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_RemoteOPKID", DbType = "Int", UpdateCheck = UpdateCheck.Never)]
        public System.Nullable<int> RemoteOPKID {
            get {
                return this._RemoteOPKID;
            }
            set {
                if ((this._RemoteOPKID != value)) {
                    // As in every setter, the hook sees the proposed value before any event is
                    // raised.
                    this.OnRemoteOPKIDChanging(value);
                    this.SendPropertyChanging();
                    this._RemoteOPKID = value;
                    // The field has already been assigned at this point, so PropertyChanged
                    // handlers read the new RemoteOPKID.
                    this.SendPropertyChanged("RemoteOPKID");
                    this.OnRemoteOPKIDChanged();
                }
            }
        }

        /// <summary>
        /// This is the INotifyPropertyChanging event. It always carries the empty-name args, so
        /// subscribers cannot tell from it which property is changing.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// This is the INotifyPropertyChanged event, raised once per actual change with the exact
        /// property name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter calls this method just before it overwrites its field. It is virtual so a
        /// derived class can change how the notification is raised. When no handler is attached,
        /// the null check skips the call.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
        }

        /// <summary>
        /// Every setter calls this method right after it assigns its field. Each call allocates a
        /// new args object that carries the property name, unlike the shared instance used for
        /// PropertyChanging. With no subscribers, nothing happens.
        /// </summary>
        protected virtual void SendPropertyChanged(String propertyName)
        {
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
        }
    }
}
