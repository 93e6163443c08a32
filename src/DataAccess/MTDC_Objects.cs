/*
 * Declares LINQ to SQL entity classes that map two tables, dbo.tblInetUsers and dbo.Test1, onto
 * change-notifying objects. Every mapped property setter compares the new value with its backing
 * field, raises PropertyChanging, stores the value, then raises PropertyChanged with the
 * property's name; a DataContext tracking these objects relies on that order to capture original
 * values before they are overwritten. InternetUsers also holds an EntityRef to a Customer keyed on
 * CustID, and its Customer setter keeps the foreign key and the customer's InternetUsers
 * collection in step. Test carries a database-generated identity key and a database-generated
 * version column used for optimistic concurrency.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ComponentModel;

namespace LordeVan.MiddleTier.DataAccess
{
	/// <summary>
	/// Maps each row of dbo.tblInetUsers to one instance; because both change interfaces are
	/// implemented, the DataContext can wait for PropertyChanging before copying original values
	/// instead of snapshotting every loaded row.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.tblInetUsers")]
	public class InternetUsers : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared, immutable instance is passed for every changing notification, so no
		/// allocation happens per set and the args never identify which property is about to
		/// change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _UserID;
		
		/// <summary>
		/// Foreign key to the Customer row; besides the CustID setter, the Customer setter writes
		/// this field directly.
		/// </summary>
		private int _CustID;
		
		private string _Email;
		
		private string _Phone;
		
		private string _FriendlyName;

        private string _Password;
		
		private bool _Approved;
		
		private bool _HideRates;
		
		/// <summary>
		/// Stored as Decimal(8,2), so the column holds at most 999999.99 with two decimals; nothing
		/// here checks range or rounds before submit.
		/// </summary>
		private decimal _RateAdjustment;

        /// <summary>
        /// Mapped NOT NULL, yet the constructor gives it no value, so a new instance starts with
        /// null and must be assigned before it can be inserted.
        /// </summary>
        private string _AllowedCustomerList;

		private bool _AddressBookOnDemand;
		
		/// <summary>
		/// Nullable ints map SQL NULL to a null value rather than 0, so "no default" and "default
		/// 0" stay distinct.
		/// </summary>
		private System.Nullable<int> _DefaultServiceType;
		
		private System.Nullable<int> _DefaultBillingGroup;
		
		private bool _AccessorialCharges;
		
		private bool _AllowDueTimeFrom;
		
		private bool _ViewInvoices;
		
		private bool _AddressBookLocked;
		
		private bool _BillingGroupLocked;
		
		private System.Nullable<int> _DefaultPointIDOrigin;

        private System.Nullable<int> _DefaultPointIDDest;

		private string _HashedPassword;
		
		private bool _UserAddressBookEnabled;
		
		private bool _RateAdjustmentIsPercent;

		private bool _UseConsolidatedAddresses;

        private string _AddressBookGroup;
		
		private System.Nullable<System.DateTime> _LastLogIn;
		
		private bool _PrintShippingLabel;

        private System.Nullable<int> _ShippingLabelID;

		private bool _ViewRouteStops;

        private bool _ModifyRouteStops;

	    private bool _ViewAccountReports;
			
		private bool _ViewDetailTracking;

        /// <summary>
        /// Mapped from TinyInt rather than Bit, so it holds any value from 0 to 255, not just true
        /// or false.
        /// </summary>
        private byte _IsCreditCardAllowed;

        private bool _AllowPasswordChange;

        private bool _AllowAddressBookAccess;

        /// <summary>
        /// Holds the associated Customer; in its default state HasLoadedOrAssignedValue is false,
        /// meaning nothing has been loaded or assigned yet.
        /// </summary>
        private EntityRef<Customer> _Customer;
		
		/// <summary>
		/// Starting from an empty EntityRef leaves HasLoadedOrAssignedValue false, which is what
		/// lets CustID be set freely until Customer is first read or assigned.
		/// </summary>
		public InternetUsers()
		{
			this._Customer = default(EntityRef<Customer>);
		}


		#region UserID

        /// <summary>
        /// Primary key, and CanBeNull=false forbids null; the DataContext identifies tracked
        /// InternetUsers instances by this value.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserID", DbType="VarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string UserID
		{
			get
			{
				return this._UserID;
			}
			set
			{
				// Setting the same value again raises no events and leaves the entity unchanged in
				// the tracker; string != compares ordinally by value, so a change of letter case
				// counts as a change.
				if ((this._UserID != value))
				{
					// Must come before the assignment so a listening change tracker can record the
					// old value; raising it afterward would capture the new value as the original.
					this.SendPropertyChanging();
					this._UserID = value;
					this.SendPropertyChanged("UserID");
				}
			}
		}
		#endregion


		#region CustID

        /// <summary>
        /// Plain column mapping; the relationship to Customer is declared separately on the
        /// Customer property through ThisKey="CustID".
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustID", DbType="Int NOT NULL")]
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
					// Once the Customer reference has been loaded or assigned, the key may only
					// change through the Customer property. For example, with CustID 5 and
					// Customer already read, setting CustID to 7 throws, while setting it to 5
					// again passes silently because the equality check comes first.
					if (this._Customer.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._CustID = value;
					this.SendPropertyChanged("CustID");
				}
			}
		}
		#endregion


		#region Email

        /// <summary>
        /// VarChar(200) and nullable; length is not checked here, so an overlong value only fails
        /// when changes are submitted.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Email", DbType="VarChar(200)")]
		public string Email
		{
			get
			{
				return this._Email;
			}
			set
			{
				if ((this._Email != value))
				{
					this.SendPropertyChanging();
					this._Email = value;
					this.SendPropertyChanged("Email");
				}
			}
		}
		#endregion


		#region Phone

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Phone", DbType="VarChar(50)")]
		public string Phone
		{
			get
			{
				return this._Phone;
			}
			set
			{
				if ((this._Phone != value))
				{
					this.SendPropertyChanging();
					this._Phone = value;
					this.SendPropertyChanged("Phone");
				}
			}
		}
		#endregion


		#region FriendlyName

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FriendlyName", DbType="VarChar(50)")]
		public string FriendlyName
		{
			get
			{
				return this._FriendlyName;
			}
			set
			{
				if ((this._FriendlyName != value))
				{
					this.SendPropertyChanging();
					this._FriendlyName = value;
					this.SendPropertyChanged("FriendlyName");
				}
			}
		}
		#endregion


		#region Password

        /// <summary>
        /// Nullable VarChar(500); the setter stores whatever string it is given without
        /// transforming it.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Password", DbType="VarChar(500)")]
		public string Password
		{
			get
			{
				return this._Password;
			}
			set
			{
				if ((this._Password != value))
				{
					this.SendPropertyChanging();
					this._Password = value;
					this.SendPropertyChanged("Password");
				}
			}
		}
		#endregion


		#region Approved

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Approved", DbType="Bit NOT NULL")]
		public bool Approved
		{
			get
			{
				return this._Approved;
			}
			set
			{
				if ((this._Approved != value))
				{
					this.SendPropertyChanging();
					this._Approved = value;
					this.SendPropertyChanged("Approved");
				}
			}
		}
		#endregion


		#region HideRates

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HideRates", DbType="Bit NOT NULL")]
		public bool HideRates
		{
			get
			{
				return this._HideRates;
			}
			set
			{
				if ((this._HideRates != value))
				{
					this.SendPropertyChanging();
					this._HideRates = value;
					this.SendPropertyChanged("HideRates");
				}
			}
		}
		#endregion


		#region RateAdjustment

        /// <summary>
        /// Decimal != compares numeric value, so 1.0m and 1.00m are equal and assigning one over
        /// the other raises no events.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RateAdjustment", DbType="Decimal(8,2) NOT NULL")]
		public decimal RateAdjustment
		{
			get
			{
				return this._RateAdjustment;
			}
			set
			{
				if ((this._RateAdjustment != value))
				{
					this.SendPropertyChanging();
					this._RateAdjustment = value;
					this.SendPropertyChanged("RateAdjustment");
				}
			}
		}
		#endregion

		#region AllowedCustomerList

        /// <summary>
        /// CanBeNull=false marks the column as non-nullable in the mapping.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AllowedCustomerList", DbType="VarChar(4000) NOT NULL", CanBeNull=false)]
		public string AllowedCustomerList
		{
			get
			{
				return this._AllowedCustomerList;
			}
			set
			{
				if ((this._AllowedCustomerList != value))
				{
					this.SendPropertyChanging();
					this._AllowedCustomerList = value;
					this.SendPropertyChanged("AllowedCustomerList");
				}
			}
		}
		#endregion


		#region AddressBookOnDemand

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AddressBookOnDemand", DbType="Bit NOT NULL")]
		public bool AddressBookOnDemand
		{
			get
			{
				return this._AddressBookOnDemand;
			}
			set
			{
				if ((this._AddressBookOnDemand != value))
				{
					this.SendPropertyChanging();
					this._AddressBookOnDemand = value;
					this.SendPropertyChanged("AddressBookOnDemand");
				}
			}
		}
		#endregion


		#region DefaultServiceType

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DefaultServiceType", DbType="Int")]
		public System.Nullable<int> DefaultServiceType
		{
			get
			{
				return this._DefaultServiceType;
			}
			set
			{
				// Lifted != on Nullable<int>: null vs 5 counts as a change, null vs null does not,
				// so clearing an already-null default raises no events.
				if ((this._DefaultServiceType != value))
				{
					this.SendPropertyChanging();
					this._DefaultServiceType = value;
					this.SendPropertyChanged("DefaultServiceType");
				}
			}
		}
		#endregion


		#region DefaultBillingGroup

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DefaultBillingGroup", DbType="Int")]
		public System.Nullable<int> DefaultBillingGroup
		{
			get
			{
				return this._DefaultBillingGroup;
			}
			set
			{
				if ((this._DefaultBillingGroup != value))
				{
					this.SendPropertyChanging();
					this._DefaultBillingGroup = value;
					this.SendPropertyChanged("DefaultBillingGroup");
				}
			}
		}
		#endregion


		#region AccessorialCharges

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AccessorialCharges", DbType="Bit NOT NULL")]
		public bool AccessorialCharges
		{
			get
			{
				return this._AccessorialCharges;
			}
			set
			{
				if ((this._AccessorialCharges != value))
				{
					this.SendPropertyChanging();
					this._AccessorialCharges = value;
					this.SendPropertyChanged("AccessorialCharges");
				}
			}
		}
		#endregion


		#region AllowDueTimeFrom

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AllowDueTimeFrom", DbType="Bit NOT NULL")]
		public bool AllowDueTimeFrom
		{
			get
			{
				return this._AllowDueTimeFrom;
			}
			set
			{
				if ((this._AllowDueTimeFrom != value))
				{
					this.SendPropertyChanging();
					this._AllowDueTimeFrom = value;
					this.SendPropertyChanged("AllowDueTimeFrom");
				}
			}
		}
		#endregion


		#region ViewInvoices

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ViewInvoices", DbType="Bit NOT NULL")]
		public bool ViewInvoices
		{
			get
			{
				return this._ViewInvoices;
			}
			set
			{
				if ((this._ViewInvoices != value))
				{
					this.SendPropertyChanging();
					this._ViewInvoices = value;
					this.SendPropertyChanged("ViewInvoices");
				}
			}
		}
		#endregion


		#region AddressBookLocked

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AddressBookLocked", DbType="Bit NOT NULL")]
		public bool AddressBookLocked
		{
			get
			{
				return this._AddressBookLocked;
			}
			set
			{
				if ((this._AddressBookLocked != value))
				{
					this.SendPropertyChanging();
					this._AddressBookLocked = value;
					this.SendPropertyChanged("AddressBookLocked");
				}
			}
		}
		#endregion


		#region BillingGroupLocked

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BillingGroupLocked", DbType="Bit NOT NULL")]
		public bool BillingGroupLocked
		{
			get
			{
				return this._BillingGroupLocked;
			}
			set
			{
				if ((this._BillingGroupLocked != value))
				{
					this.SendPropertyChanging();
					this._BillingGroupLocked = value;
					this.SendPropertyChanged("BillingGroupLocked");
				}
			}
		}
		#endregion


		#region DefaultPointIDOrigin

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DefaultPointIDOrigin", DbType="Int")]
		public System.Nullable<int> DefaultPointIDOrigin
		{
			get
			{
				return this._DefaultPointIDOrigin;
			}
			set
			{
				if ((this._DefaultPointIDOrigin != value))
				{
					this.SendPropertyChanging();
					this._DefaultPointIDOrigin = value;
					this.SendPropertyChanged("DefaultPointIDOrigin");
				}
			}
		}
		#endregion

        #region DefaultPointIDDest

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DefaultPointIDDest", DbType = "Int")]
        public System.Nullable<int> DefaultPointIDDest
        {
            get
            {
                return this._DefaultPointIDDest;
            }
            set
            {
                if ((this._DefaultPointIDDest != value))
                {
                    this.SendPropertyChanging();
                    this._DefaultPointIDDest = value;
                    this.SendPropertyChanged("DefaultPointIDDest");
                }
            }
        }
        #endregion

		#region HashedPassword

        /// <summary>
        /// Nullable VarChar(100), mapped independently of Password; neither setter reads or updates
        /// the other.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HashedPassword", DbType="VarChar(100)")]
		public string HashedPassword
		{
			get
			{
				return this._HashedPassword;
			}
			set
			{
				if ((this._HashedPassword != value))
				{
					this.SendPropertyChanging();
					this._HashedPassword = value;
					this.SendPropertyChanged("HashedPassword");
				}
			}
		}
		#endregion


		#region UserAddressBookEnabled

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserAddressBookEnabled", DbType="Bit NOT NULL")]
		public bool UserAddressBookEnabled
		{
			get
			{
				return this._UserAddressBookEnabled;
			}
			set
			{
				if ((this._UserAddressBookEnabled != value))
				{
					this.SendPropertyChanging();
					this._UserAddressBookEnabled = value;
					this.SendPropertyChanged("UserAddressBookEnabled");
				}
			}
		}
		#endregion


		#region RateAdjustmentIsPercent

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RateAdjustmentIsPercent", DbType="Bit NOT NULL")]
		public bool RateAdjustmentIsPercent
		{
			get
			{
				return this._RateAdjustmentIsPercent;
			}
			set
			{
				if ((this._RateAdjustmentIsPercent != value))
				{
					this.SendPropertyChanging();
					this._RateAdjustmentIsPercent = value;
					this.SendPropertyChanged("RateAdjustmentIsPercent");
				}
			}
		}
		#endregion
		#region UseConsolidatedAddresses

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UseConsolidatedAddresses", DbType="Bit NOT NULL")]
		public bool UseConsolidatedAddresses
		{
			get
			{
				return this._UseConsolidatedAddresses;
			}
			set
			{
				if ((this._UseConsolidatedAddresses != value))
				{
					this.SendPropertyChanging();
					this._UseConsolidatedAddresses = value;
					this.SendPropertyChanged("UseConsolidatedAddresses");
				}
			}
		}
		#endregion

        #region AddressBookGroup

        /// <summary>
        /// Like AllowedCustomerList, this NOT NULL column has no default here, so a new instance
        /// holds null until assigned.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_AddressBookGroup", DbType = "VarChar(50) NOT NULL", CanBeNull = false)]
        public string AddressBookGroup
        {
            get
            {
                return this._AddressBookGroup;
            }
            set
            {
                if ((this._AddressBookGroup != value))
                {
                    this.SendPropertyChanging();
                    this._AddressBookGroup = value;
                    this.SendPropertyChanged("AddressBookGroup");
                }
            }
        }
        #endregion
        #region LastLogIn

        /// <summary>
        /// Nullable DateTime; a SQL DateTime column cannot store dates before 1753, so a value such
        /// as DateTime.MinValue would fail on submit rather than here.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastLogIn", DbType="DateTime")]
		public System.Nullable<System.DateTime> LastLogIn
		{
			get
			{
				return this._LastLogIn;
			}
			set
			{
				// Nullable DateTime comparison looks at the tick count, so two values with the
				// same ticks but different Kind are treated as equal.
				if ((this._LastLogIn != value))
				{
					this.SendPropertyChanging();
					this._LastLogIn = value;
					this.SendPropertyChanged("LastLogIn");
				}
			}
		}
		#endregion


		#region PrintShippingLabel

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PrintShippingLabel", DbType="Bit NOT NULL")]
		public bool PrintShippingLabel
		{
			get
			{
				return this._PrintShippingLabel;
			}
			set
			{
				if ((this._PrintShippingLabel != value))
				{
					this.SendPropertyChanging();
					this._PrintShippingLabel = value;
					this.SendPropertyChanged("PrintShippingLabel");
				}
			}
		}
        #endregion

        #region ShippingLabelID

        /// <summary>
        /// Nullable label id; the setter does not look at PrintShippingLabel, so either can be set
        /// without the other.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ShippingLabelID", DbType = "Int")]
        public System.Nullable<int> ShippingLabelID
        {
            get
            {
                return this._ShippingLabelID;
            }
            set
            {
                if ((this._ShippingLabelID != value))
                {
                    this.SendPropertyChanging();
                    this._ShippingLabelID = value;
                    this.SendPropertyChanged("ShippingLabelID");
                }
            }
        }
        #endregion

		#region ViewRouteStops

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ViewRouteStops", DbType="Bit NOT NULL")]
		public bool ViewRouteStops
		{
			get
			{
				return this._ViewRouteStops;
			}
			set
			{
				if ((this._ViewRouteStops != value))
				{
					this.SendPropertyChanging();
					this._ViewRouteStops = value;
					this.SendPropertyChanged("ViewRouteStops");
				}
			}
		}
		#endregion

        #region ModifyRouteStops

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ModifyRouteStops", DbType = "Bit NOT NULL")]
        public bool ModifyRouteStops
        {
            get
            {
                return this._ModifyRouteStops;
            }
            set
            {
                if ((this._ModifyRouteStops != value))
                {
                    this.SendPropertyChanging();
                    this._ModifyRouteStops = value;
                    this.SendPropertyChanged("ModifyRouteStops");
                }
            }
        }
        #endregion

		#region ViewAccountReports

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ViewAccountReports", DbType="Bit NOT NULL")]
		public bool ViewAccountReports
		{
			get
			{
				return this._ViewAccountReports;
			}
			set
			{
				if ((this._ViewAccountReports != value))
				{
					this.SendPropertyChanging();
					this._ViewAccountReports = value;
					this.SendPropertyChanged("ViewAccountReports");
				}
			}
		}
		#endregion


		#region ViewDetailTracking

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ViewDetailTracking", DbType="Bit NOT NULL")]
		public bool ViewDetailTracking
		{
			get
			{
				return this._ViewDetailTracking;
			}
			set
			{
				if ((this._ViewDetailTracking != value))
				{
					this.SendPropertyChanging();
					this._ViewDetailTracking = value;
					this.SendPropertyChanged("ViewDetailTracking");
				}
			}
		}
		#endregion

        #region IsCreditCardAllowed

        /// <summary>
        /// Byte comparison is numeric, so assigning 1 over 1 raises nothing while 1 over 2 is a
        /// change.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsCreditCardAllowed", DbType="TinyInt NOT NULL")]
		public byte IsCreditCardAllowed
		{
			get
			{
				return this._IsCreditCardAllowed;
			}
			set
			{
				if ((this._IsCreditCardAllowed != value))
				{
					this.SendPropertyChanging();
					this._IsCreditCardAllowed = value;
					this.SendPropertyChanged("IsCreditCardAllowed");
				}
			}
		}
		#endregion

        #region AllowPasswordChange

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_AllowPasswordChange", DbType = "Bit NOT NULL")]
        public bool AllowPasswordChange
        {
            get
            {
                return this._AllowPasswordChange;
            }
            set
            {
                if ((this._AllowPasswordChange != value))
                {
                    this.SendPropertyChanging();
                    this._AllowPasswordChange = value;
                    this.SendPropertyChanged("AllowPasswordChange");
                }
            }
        }
        #endregion

        #region AllowAddressBookAccess

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_AllowAddressBookAccess", DbType = "Bit NOT NULL")]
        public bool AllowAddressBookAccess
        {
            get
            {
                return this._AllowAddressBookAccess;
            }
            set
            {
                if ((this._AllowAddressBookAccess != value))
                {
                    this.SendPropertyChanging();
                    this._AllowAddressBookAccess = value;
                    this.SendPropertyChanged("AllowAddressBookAccess");
                }
            }
        }
        #endregion		


		#region Customer
        /// <summary>
        /// IsForeignKey=true puts the key on this side: CustID here matches CustID on Customer, and
        /// the relationship name ties this property to the InternetUsers collection on the other
        /// side.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Customer_InternetUsers", Storage="_Customer", ThisKey="CustID", OtherKey="CustID", IsForeignKey=true)]
		public Customer Customer
		{
			get
			{
				return this._Customer.Entity;
			}
			set
			{
				Customer previousValue = this._Customer.Entity;
				// Runs when the customer differs or when nothing has been loaded or assigned yet,
				// so even assigning null to an untouched reference marks it as assigned and fires
				// the notifications.
				if (((previousValue != value) 
							|| (this._Customer.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Entity is cleared before removal so that, if removal from the old
						// customer's collection calls back into this setter, it sees no previous
						// customer and stops rather than looping.
						this._Customer.Entity = null;
						previousValue.InternetUsers.Remove(this);
					}
					// Set before the Add below, so a callback from the collection finds the same
					// customer already in place and returns through the equality check.
					this._Customer.Entity = value;
					if ((value != null))
					{
						value.InternetUsers.Add(this);
						// Writes the field directly because the CustID setter would throw now that
						// the reference has a value. Moving a user from customer 5 to customer 7:
						// removed from 5's list, Entity becomes 7's object, added to 7's list, and
						// _CustID becomes 7.
						this._CustID = value.CustID;
					}
					else
					{
						// Clearing the customer resets the key to 0; only a "Customer" change is
						// announced, with no separate event for CustID.
						this._CustID = default(int);
					}
					this.SendPropertyChanged("Customer");
				}
			}
		}
		#endregion
		
		/// <summary>
		/// Raised by SendPropertyChanging before each effective property change; a tracking
		/// DataContext subscribes here.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
				
		/// <summary>
		/// Virtual so a subclass can change how notifications go out; with no subscribers, as on a
		/// detached instance, it does nothing.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Allocates fresh args per call so listeners learn which property changed; no event is
		/// raised when nobody has subscribed.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}



    /// <summary>
    /// Maps dbo.Test1 with the same notification pattern as InternetUsers but with no associations,
    /// so no setter has a foreign-key guard.
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute(Name = "dbo.Test1")]
    public class Test : INotifyPropertyChanging, INotifyPropertyChanged
    {

        /// <summary>
        /// Shared args instance, with the same trade-off as in InternetUsers: cheap, but no
        /// property name on changing events.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        /// <summary>
        /// Filled by the database on insert; until then it holds 0 on a new instance.
        /// </summary>
        private int _TestID;

        private string _TestDescription;

        private string _TestField1;

        private string _TestField2;

        private System.Nullable<bool> _TestBool;

        private System.Nullable<int> _TestInt;

        /// <summary>
        /// Version stamp generated by the database; not meant to be set by callers for persistence.
        /// </summary>
        private System.DateTime _UpdatedWhen;

        private string _UpdatedBy;

        /// <summary>
        /// Leaves every field at its default: 0 for TestID, nulls for the strings and nullables,
        /// and DateTime.MinValue for UpdatedWhen until the database supplies one.
        /// </summary>
        public Test()
        {
        }

        #region TestID

        /// <summary>
        /// IsDbGenerated keeps this column out of the INSERT, and AutoSync.OnInsert reads the new
        /// identity back into the object after insert, so a value set beforehand is not written.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_TestID", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int TestID
        {
            get
            {
                return this._TestID;
            }
            set
            {
                if ((this._TestID != value))
                {
                    this.SendPropertyChanging();
                    this._TestID = value;
                    this.SendPropertyChanged("TestID");
                }
            }
        }
        #endregion

        #region TestDescription

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_TestDescription", DbType = "VarChar(200)")]
        public string TestDescription
        {
            get
            {
                return this._TestDescription;
            }
            set
            {
                if ((this._TestDescription != value))
                {
                    this.SendPropertyChanging();
                    this._TestDescription = value;
                    this.SendPropertyChanged("TestDescription");
                }
            }
        }
        #endregion

        #region TestField1

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_TestField1", DbType = "VarChar(50)")]
        public string TestField1
        {
            get
            {
                return this._TestField1;
            }
            set
            {
                if ((this._TestField1 != value))
                {
                    this.SendPropertyChanging();
                    this._TestField1 = value;
                    this.SendPropertyChanged("TestField1");
                }
            }
        }
        #endregion

        #region TestField2

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_TestField2", DbType = "VarChar(1000)")]
        public string TestField2
        {
            get
            {
                return this._TestField2;
            }
            set
            {
                if ((this._TestField2 != value))
                {
                    this.SendPropertyChanging();
                    this._TestField2 = value;
                    this.SendPropertyChanged("TestField2");
                }
            }
        }
        #endregion

        #region TestBool

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_TestBool", DbType = "Bit")]
        public System.Nullable<bool> TestBool
        {
            get
            {
                return this._TestBool;
            }
            set
            {
                // Lifted != on Nullable<bool> treats null, true and false as three distinct
                // states, so null to false is a change.
                if ((this._TestBool != value))
                {
                    this.SendPropertyChanging();
                    this._TestBool = value;
                    this.SendPropertyChanged("TestBool");
                }
            }
        }
        #endregion

        #region TestInt

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_TestInt", DbType = "Int")]
        public System.Nullable<int> TestInt
        {
            get
            {
                return this._TestInt;
            }
            set
            {
                if ((this._TestInt != value))
                {
                    this.SendPropertyChanging();
                    this._TestInt = value;
                    this.SendPropertyChanged("TestInt");
                }
            }
        }
        #endregion

        #region UpdatedWhen

        /// <summary>
        /// IsVersion makes this the concurrency token: LINQ to SQL puts the column in the WHERE
        /// clause of UPDATE and DELETE, and a mismatch raises a ChangeConflictException on
        /// SubmitChanges; AutoSync.Always reloads the new value after every insert and update.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_UpdatedWhen", AutoSync = AutoSync.Always, DbType = "DateTime NOT NULL", IsDbGenerated = true, IsVersion = true, UpdateCheck = UpdateCheck.Never)]
        public System.DateTime UpdatedWhen
        {
            get
            {
                return this._UpdatedWhen;
            }
            set
            {
                // Assigning a value here changes only the in-memory copy; the database-generated
                // value replaces it on the next insert or update.
                if ((this._UpdatedWhen != value))
                {
                    this.SendPropertyChanging();
                    this._UpdatedWhen = value;
                    this.SendPropertyChanged("UpdatedWhen");
                }
            }
        }
        #endregion

        #region UpdatedBy

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_UpdatedBy", DbType = "VarChar(50)")]
        public string UpdatedBy
        {
            get
            {
                return this._UpdatedBy;
            }
            set
            {
                // As with the other string setters, an unchanged value is ignored and a new one,
                // including null, is tracked as a change.
                if ((this._UpdatedBy != value))
                {
                    this.SendPropertyChanging();
                    this._UpdatedBy = value;
                    this.SendPropertyChanged("UpdatedBy");
                }
            }
        }
        #endregion

        /// <summary>
        /// Same role as in InternetUsers: listeners receive the shared args before any effective
        /// property change.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual hook that raises PropertyChanging with the shared args; it does nothing when
        /// there are no subscribers.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        /// <summary>
        /// Raises PropertyChanged with the property's name after the new value has been stored; it
        /// does nothing when there are no subscribers.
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
