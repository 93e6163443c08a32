/*
 * Maps one row of the dbo.tblWorker table to an object that LINQ to SQL can load, track and write
 * back, and links that row to its Driver rows. Each column sits in a private field behind a
 * property. The setter acts only when the new value differs: it raises PropertyChanging, stores
 * the value, then raises PropertyChanged with the property's name. A tracking DataContext listens
 * to the first event so it can keep the original values it needs for updates. The Drivers property
 * wraps an EntitySet whose add and remove callbacks set or clear each Driver's Worker reference,
 * keeping both ends of the association in step.
 */
#pragma warning disable 1591

namespace LordeVan.MiddleTier.DataAccess
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	/// <summary>
	/// The schema-qualified name is the table every query and update for this type targets. Rows
	/// become instances through the parameterless constructor, so the Drivers set already exists
	/// before any column value is filled in.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.tblWorker")]
	public class Worker : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// A single shared instance with an empty property name is passed on every PropertyChanging
		/// raise, so setting a column allocates nothing for that event. The empty name tells
		/// listeners only that this object is about to change, not which member; LINQ to SQL needs
		/// no more than that to take its snapshot.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		/// <summary>
		/// LINQ to SQL writes loaded values straight into the underscore fields named by each
		/// column's Storage setting. Reading rows therefore bypasses the setters and raises no
		/// change events, so a freshly loaded Worker does not look modified.
		/// </summary>
		private int _WorkerID;

		/// <summary>
		/// Nullable fields mirror columns that allow NULL. Plain value-type fields such as
		/// _WorkerID, _BusinessUnitID and the NOT NULL bit flags start at 0 or false on a new
		/// Worker until they are set.
		/// </summary>
		private System.Nullable<int> _ClassID;

		private string _LastName;

		private string _FirstName;

		private string _Nickname;

		private string _Address;

		private string _City;

		private string _State;

		private string _Zip;

		private string _Plus4;

		private string _Phone;

		private string _PagerPhone;

		private string _MobilePhone;

		private System.Nullable<int> _SSN;

		/// <summary>
		/// Byte-backed to match the TinyInt column, so only values from 0 to 255 can be held here.
		/// </summary>
		private System.Nullable<byte> _Status;

		private System.Nullable<int> _PayStyle;

		private System.Nullable<decimal> _HourlyRate;

		private System.Nullable<decimal> _CommissionPercent;

		private System.Nullable<decimal> _ReimPercent;

		private System.Nullable<decimal> _ReimPerMile;

		private string _LicenseClass;

		private string _LicenseNumber;

		private System.Nullable<System.DateTime> _LicenseExpires;

		private string _InsCompany;

		private string _InsAgent;

		private string _InsPhone;

		private System.Nullable<System.DateTime> _InsExpires;

		private string _VehMake;

		private string _VIN;

		private System.Nullable<System.DateTime> _Birthdate;

		private System.Nullable<System.DateTime> _DMVDate;

		private System.Nullable<System.DateTime> _HireDate;

		private string _CreatedBy;

		private System.Nullable<System.DateTime> _CreatedWhen;

		private string _UpdatedBy;

		private System.Nullable<System.DateTime> _UpdatedWhen;

		private string _Dba;

		private string _TaxID;

		private System.Nullable<System.DateTime> _TerminationDate;

		private string _TerminationReason;

		private string _InsPolicy;

		private string _LicenseState;

		private string _UserData1;

		private string _UserData2;

		private string _UserData3;

		private string _UserData4;

		private string _UserData5;

		private string _UserData6;

		private string _UserData7;

		private string _UserData8;

		private System.Nullable<int> _PayChart;

		private System.Nullable<bool> _EligibleForRehire;

		private System.Nullable<System.DateTime> _FirstDayWorked;

		private System.Nullable<System.DateTime> _LastDayWorked;

		private System.Nullable<System.DateTime> _LastReview;

		private System.Nullable<System.DateTime> _NextReview;

		private System.Nullable<byte> _empGender;

		private string _empNationalOrigin;

		private string _Branch;

		private string _Department;

		private string _JobTitle;

		private string _ImmigrationCard;

		private System.Nullable<System.DateTime> _ImmigrationCardExpires;

		private string _IdentificationBadge;

		private System.Nullable<System.DateTime> _DOTPhysicalExpires;

		private System.Nullable<decimal> _CommissionPercentRoute;

		private string _MobilePhone2;

		private string _PagerPhone2;

		private string _BusinessPhone;

		private string _FaxPhone;

		private string _Email1;

		private string _Email2;

		/// <summary>
		/// Binary wraps the bytes of the Image column, and a null reference stands for a NULL
		/// column value.
		/// </summary>
		private System.Data.Linq.Binary _Photo;

		private System.Nullable<int> _ItemPayChart;

		private System.Nullable<int> _SurchargePayChart;

		private System.Nullable<int> _AgentID;

		private string _Password;

		private System.Nullable<bool> _Approved;

		private System.Nullable<bool> _ShowPrice;

		private System.Nullable<bool> _ShowDriverSplit;

		private System.Nullable<bool> _ShowPercentOrder;

		private System.Nullable<bool> _ShowAddresses;

		private System.Nullable<bool> _ShowNames;

		private System.Nullable<bool> _ShowBaseAmount;

		private int _BusinessUnitID;

		private System.Nullable<decimal> _Lat;

		private System.Nullable<decimal> _Lon;

		private bool _NonUsAddress;

		private bool _ShowTotals;

		private bool _HideItems;

		private bool _ShowPieces;

		private bool _ShowWeight;

		private bool _ShowOrderType;

		private bool _ShowGroup;

		private bool _ShowReference;

		private bool _ShowZip;

		private string _Notes;

		private string _Address2;

		/// <summary>
		/// Holds the Driver rows tied to this worker through WorkerID. It is created once in the
		/// constructor and keeps the same instance for the object's life, because the Drivers
		/// setter copies into it with Assign instead of swapping it out.
		/// </summary>
		private EntitySet<Driver> _Drivers;

		public Worker()
		{
			// Passing attach_Drivers and detach_Drivers as the add and remove callbacks makes
			// every Add, Remove or Assign on the set fix up the Driver's Worker reference. Without
			// this line, the Drivers getter would return null and the setter's Assign call would
			// throw a NullReferenceException.
			this._Drivers = new EntitySet<Driver>(new Action<Driver>(this.attach_Drivers), new Action<Driver>(this.detach_Drivers));
		}

		/// <summary>
		/// WorkerID is the primary key and also the ThisKey of the Drivers association. Changing it
		/// therefore changes which Driver rows the association matches, and the DataContext uses
		/// this value to identify the tracked instance.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_WorkerID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int WorkerID
		{
			get
			{
				return this._WorkerID;
			}
			set
			{
				// This guard means setting the same value again raises no events, and the object
				// is not marked as modified by that call. For example, assigning 7 over an
				// existing 7 does nothing.
				if ((this._WorkerID != value))
				{
					// PropertyChanging has to come before the field is written. LINQ to SQL copies
					// the entity's current values when it first hears this event; if the event
					// came after the store, the new value would be taken as the original and the
					// change would not be written at SubmitChanges.
					this.SendPropertyChanging();
					this._WorkerID = value;
					// The name passed here has to match the property exactly, or data bindings
					// listening for WorkerID will not refresh. Renaming a property means changing
					// this string as well.
					this.SendPropertyChanged("WorkerID");
				}
			}
		}

		/// <summary>
		/// On nullable columns the != comparison is lifted, so null against null counts as equal.
		/// Clearing an already empty ClassID raises nothing, while going from null to 5 or from 5
		/// to null raises both events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ClassID", DbType="Int")]
		public System.Nullable<int> ClassID
		{
			get
			{
				return this._ClassID;
			}
			set
			{
				if ((this._ClassID != value))
				{
					this.SendPropertyChanging();
					this._ClassID = value;
					this.SendPropertyChanged("ClassID");
				}
			}
		}

		/// <summary>
		/// CanBeNull=false records the NOT NULL rule only in the mapping. The setter itself accepts
		/// null, so a null LastName is only refused when the row is written, not when the value is
		/// set.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastName", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string LastName
		{
			get
			{
				return this._LastName;
			}
			set
			{
				// String != compares contents ordinally and case-sensitively. Setting "Smith" over
				// "Smith" raises nothing, but setting "smith" over "Smith" counts as a change and
				// marks the object modified.
				if ((this._LastName != value))
				{
					this.SendPropertyChanging();
					this._LastName = value;
					this.SendPropertyChanged("LastName");
				}
			}
		}

		/// <summary>
		/// Together with LastName, LicenseNumber and Dba, this is one of four string columns
		/// declared NOT NULL. A new Worker starts with all four set to null, so each needs a value
		/// before the row can be inserted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FirstName", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string FirstName
		{
			get
			{
				return this._FirstName;
			}
			set
			{
				if ((this._FirstName != value))
				{
					this.SendPropertyChanging();
					this._FirstName = value;
					this.SendPropertyChanged("FirstName");
				}
			}
		}

		/// <summary>
		/// VarChar(50) caps the stored text at 50 characters. A 51-character nickname passes this
		/// setter without complaint but fails when written, because the database rejects data that
		/// would be truncated.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Nickname", DbType="VarChar(50)")]
		public string Nickname
		{
			get
			{
				return this._Nickname;
			}
			set
			{
				if ((this._Nickname != value))
				{
					this.SendPropertyChanging();
					this._Nickname = value;
					this.SendPropertyChanged("Nickname");
				}
			}
		}

		/// <summary>
		/// VarChar stores non-Unicode text in the column's code page. Characters that a .NET string
		/// can hold but that code page cannot represent may not come back unchanged after a save
		/// and reload.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Address", DbType="VarChar(50)")]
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
					this.SendPropertyChanging();
					this._Address = value;
					this.SendPropertyChanged("Address");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_City", DbType="VarChar(50)")]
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
					this.SendPropertyChanging();
					this._City = value;
					this.SendPropertyChanged("City");
				}
			}
		}

		/// <summary>
		/// Char(2) is fixed length, so SQL Server pads a shorter value with trailing spaces. A
		/// one-character value "T" comes back as "T ", and setting "T" again afterwards counts as a
		/// change under the ordinal comparison.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_State", DbType="Char(2)")]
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
					this.SendPropertyChanging();
					this._State = value;
					this.SendPropertyChanged("State");
				}
			}
		}

		/// <summary>
		/// The column is fixed at five characters. A value such as "123" is stored padded to "123
		/// ", and anything longer than five characters fails when written.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Zip", DbType="Char(5)")]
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
					this.SendPropertyChanging();
					this._Zip = value;
					this.SendPropertyChanged("Zip");
				}
			}
		}

		/// <summary>
		/// Fixed at four characters, like the other Char columns. A shorter value is read back with
		/// trailing spaces, so it will not compare equal to the string originally set.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Plus4", DbType="Char(4)")]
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
					this.SendPropertyChanging();
					this._Plus4 = value;
					this.SendPropertyChanged("Plus4");
				}
			}
		}

		/// <summary>
		/// Phone numbers are kept as free text of up to 50 characters, and the setter applies no
		/// format check, so punctuation and spacing are stored exactly as given.
		/// </summary>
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PagerPhone", DbType="VarChar(50)")]
		public string PagerPhone
		{
			get
			{
				return this._PagerPhone;
			}
			set
			{
				if ((this._PagerPhone != value))
				{
					this.SendPropertyChanging();
					this._PagerPhone = value;
					this.SendPropertyChanged("PagerPhone");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MobilePhone", DbType="VarChar(50)")]
		public string MobilePhone
		{
			get
			{
				return this._MobilePhone;
			}
			set
			{
				if ((this._MobilePhone != value))
				{
					this.SendPropertyChanging();
					this._MobilePhone = value;
					this.SendPropertyChanged("MobilePhone");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SSN", DbType="Int")]
		public System.Nullable<int> SSN
		{
			get
			{
				return this._SSN;
			}
			set
			{
				if ((this._SSN != value))
				{
					this.SendPropertyChanging();
					this._SSN = value;
					this.SendPropertyChanged("SSN");
				}
			}
		}

		/// <summary>
		/// Raw byte code with no enum or range check here: any value from 0 to 255 is accepted and
		/// written as is.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Status", DbType="TinyInt")]
		public System.Nullable<byte> Status
		{
			get
			{
				return this._Status;
			}
			set
			{
				if ((this._Status != value))
				{
					this.SendPropertyChanging();
					this._Status = value;
					this.SendPropertyChanged("Status");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PayStyle", DbType="Int")]
		public System.Nullable<int> PayStyle
		{
			get
			{
				return this._PayStyle;
			}
			set
			{
				if ((this._PayStyle != value))
				{
					this.SendPropertyChanging();
					this._PayStyle = value;
					this.SendPropertyChanged("PayStyle");
				}
			}
		}

		/// <summary>
		/// SmallMoney holds four decimal places, within about plus or minus 214,748, while decimal
		/// allows far more. A rate of 250000 passes the setter but is out of range for the column
		/// when saved.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HourlyRate", DbType="SmallMoney")]
		public System.Nullable<decimal> HourlyRate
		{
			get
			{
				return this._HourlyRate;
			}
			set
			{
				if ((this._HourlyRate != value))
				{
					this.SendPropertyChanging();
					this._HourlyRate = value;
					this.SendPropertyChanged("HourlyRate");
				}
			}
		}

		/// <summary>
		/// Also SmallMoney, so the column keeps only four decimal places. A value such as 12.34567
		/// cannot be stored exactly, and what is read back differs from what was set.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CommissionPercent", DbType="SmallMoney")]
		public System.Nullable<decimal> CommissionPercent
		{
			get
			{
				return this._CommissionPercent;
			}
			set
			{
				if ((this._CommissionPercent != value))
				{
					this.SendPropertyChanging();
					this._CommissionPercent = value;
					this.SendPropertyChanged("CommissionPercent");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ReimPercent", DbType="SmallMoney")]
		public System.Nullable<decimal> ReimPercent
		{
			get
			{
				return this._ReimPercent;
			}
			set
			{
				if ((this._ReimPercent != value))
				{
					this.SendPropertyChanging();
					this._ReimPercent = value;
					this.SendPropertyChanged("ReimPercent");
				}
			}
		}

		/// <summary>
		/// Equality in the setter uses decimal comparison, which ignores trailing zeros. 0.5 and
		/// 0.50 are therefore equal, and setting one over the other raises no events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ReimPerMile", DbType="SmallMoney")]
		public System.Nullable<decimal> ReimPerMile
		{
			get
			{
				return this._ReimPerMile;
			}
			set
			{
				if ((this._ReimPerMile != value))
				{
					this.SendPropertyChanging();
					this._ReimPerMile = value;
					this.SendPropertyChanged("ReimPerMile");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LicenseClass", DbType="VarChar(50)")]
		public string LicenseClass
		{
			get
			{
				return this._LicenseClass;
			}
			set
			{
				if ((this._LicenseClass != value))
				{
					this.SendPropertyChanging();
					this._LicenseClass = value;
					this.SendPropertyChanged("LicenseClass");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LicenseNumber", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string LicenseNumber
		{
			get
			{
				return this._LicenseNumber;
			}
			set
			{
				if ((this._LicenseNumber != value))
				{
					this.SendPropertyChanging();
					this._LicenseNumber = value;
					this.SendPropertyChanged("LicenseNumber");
				}
			}
		}

		/// <summary>
		/// The SQL datetime type cannot hold DateTime.MinValue. An unknown date should be left null
		/// rather than set to default(DateTime), which passes the setter but fails when written.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LicenseExpires", DbType="DateTime")]
		public System.Nullable<System.DateTime> LicenseExpires
		{
			get
			{
				return this._LicenseExpires;
			}
			set
			{
				if ((this._LicenseExpires != value))
				{
					this.SendPropertyChanging();
					this._LicenseExpires = value;
					this.SendPropertyChanged("LicenseExpires");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InsCompany", DbType="VarChar(50)")]
		public string InsCompany
		{
			get
			{
				return this._InsCompany;
			}
			set
			{
				if ((this._InsCompany != value))
				{
					this.SendPropertyChanging();
					this._InsCompany = value;
					this.SendPropertyChanged("InsCompany");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InsAgent", DbType="VarChar(50)")]
		public string InsAgent
		{
			get
			{
				return this._InsAgent;
			}
			set
			{
				if ((this._InsAgent != value))
				{
					this.SendPropertyChanging();
					this._InsAgent = value;
					this.SendPropertyChanged("InsAgent");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InsPhone", DbType="VarChar(50)")]
		public string InsPhone
		{
			get
			{
				return this._InsPhone;
			}
			set
			{
				if ((this._InsPhone != value))
				{
					this.SendPropertyChanging();
					this._InsPhone = value;
					this.SendPropertyChanged("InsPhone");
				}
			}
		}

		/// <summary>
		/// SQL datetime keeps time of day in steps of about three milliseconds. A value read back
		/// can differ in its milliseconds from the value set, and then it no longer compares equal
		/// to it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InsExpires", DbType="DateTime")]
		public System.Nullable<System.DateTime> InsExpires
		{
			get
			{
				return this._InsExpires;
			}
			set
			{
				if ((this._InsExpires != value))
				{
					this.SendPropertyChanging();
					this._InsExpires = value;
					this.SendPropertyChanged("InsExpires");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VehMake", DbType="VarChar(50)")]
		public string VehMake
		{
			get
			{
				return this._VehMake;
			}
			set
			{
				if ((this._VehMake != value))
				{
					this.SendPropertyChanging();
					this._VehMake = value;
					this.SendPropertyChanged("VehMake");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VIN", DbType="VarChar(50)")]
		public string VIN
		{
			get
			{
				return this._VIN;
			}
			set
			{
				if ((this._VIN != value))
				{
					this.SendPropertyChanging();
					this._VIN = value;
					this.SendPropertyChanged("VIN");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Birthdate", DbType="DateTime")]
		public System.Nullable<System.DateTime> Birthdate
		{
			get
			{
				return this._Birthdate;
			}
			set
			{
				if ((this._Birthdate != value))
				{
					this.SendPropertyChanging();
					this._Birthdate = value;
					this.SendPropertyChanged("Birthdate");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DMVDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> DMVDate
		{
			get
			{
				return this._DMVDate;
			}
			set
			{
				if ((this._DMVDate != value))
				{
					this.SendPropertyChanging();
					this._DMVDate = value;
					this.SendPropertyChanged("DMVDate");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HireDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> HireDate
		{
			get
			{
				return this._HireDate;
			}
			set
			{
				if ((this._HireDate != value))
				{
					this.SendPropertyChanging();
					this._HireDate = value;
					this.SendPropertyChanged("HireDate");
				}
			}
		}

		/// <summary>
		/// Nothing in this class sets CreatedBy, CreatedWhen, UpdatedBy or UpdatedWhen on its own.
		/// They change only through their setters, like any other column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedBy", DbType="VarChar(50)")]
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
					this.SendPropertyChanging();
					this._CreatedBy = value;
					this.SendPropertyChanged("CreatedBy");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedWhen", DbType="DateTime")]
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
					this.SendPropertyChanging();
					this._CreatedWhen = value;
					this.SendPropertyChanged("CreatedWhen");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UpdatedBy", DbType="VarChar(50)")]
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
					this.SendPropertyChanging();
					this._UpdatedBy = value;
					this.SendPropertyChanged("UpdatedBy");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UpdatedWhen", DbType="DateTime")]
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
					this.SendPropertyChanging();
					this._UpdatedWhen = value;
					this.SendPropertyChanged("UpdatedWhen");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Dba", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string Dba
		{
			get
			{
				return this._Dba;
			}
			set
			{
				if ((this._Dba != value))
				{
					this.SendPropertyChanging();
					this._Dba = value;
					this.SendPropertyChanged("Dba");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaxID", DbType="VarChar(50)")]
		public string TaxID
		{
			get
			{
				return this._TaxID;
			}
			set
			{
				if ((this._TaxID != value))
				{
					this.SendPropertyChanging();
					this._TaxID = value;
					this.SendPropertyChanged("TaxID");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TerminationDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> TerminationDate
		{
			get
			{
				return this._TerminationDate;
			}
			set
			{
				if ((this._TerminationDate != value))
				{
					this.SendPropertyChanging();
					this._TerminationDate = value;
					this.SendPropertyChanged("TerminationDate");
				}
			}
		}

		/// <summary>
		/// Unlike most text columns here, this one allows up to 500 characters. A 600-character
		/// reason is still accepted by the setter and only fails when written.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TerminationReason", DbType="VarChar(500)")]
		public string TerminationReason
		{
			get
			{
				return this._TerminationReason;
			}
			set
			{
				if ((this._TerminationReason != value))
				{
					this.SendPropertyChanging();
					this._TerminationReason = value;
					this.SendPropertyChanged("TerminationReason");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InsPolicy", DbType="VarChar(50)")]
		public string InsPolicy
		{
			get
			{
				return this._InsPolicy;
			}
			set
			{
				if ((this._InsPolicy != value))
				{
					this.SendPropertyChanging();
					this._InsPolicy = value;
					this.SendPropertyChanged("InsPolicy");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LicenseState", DbType="VarChar(50)")]
		public string LicenseState
		{
			get
			{
				return this._LicenseState;
			}
			set
			{
				if ((this._LicenseState != value))
				{
					this.SendPropertyChanging();
					this._LicenseState = value;
					this.SendPropertyChanged("LicenseState");
				}
			}
		}

		/// <summary>
		/// The eight UserData columns are identical VarChar(150) slots. Each one's name appears in
		/// three places: its field, the Storage setting, and the string passed to
		/// SendPropertyChanged. Adding or renaming one means updating all three together.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserData1", DbType="VarChar(150)")]
		public string UserData1
		{
			get
			{
				return this._UserData1;
			}
			set
			{
				if ((this._UserData1 != value))
				{
					this.SendPropertyChanging();
					this._UserData1 = value;
					this.SendPropertyChanged("UserData1");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserData2", DbType="VarChar(150)")]
		public string UserData2
		{
			get
			{
				return this._UserData2;
			}
			set
			{
				if ((this._UserData2 != value))
				{
					this.SendPropertyChanging();
					this._UserData2 = value;
					this.SendPropertyChanged("UserData2");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserData3", DbType="VarChar(150)")]
		public string UserData3
		{
			get
			{
				return this._UserData3;
			}
			set
			{
				if ((this._UserData3 != value))
				{
					this.SendPropertyChanging();
					this._UserData3 = value;
					this.SendPropertyChanged("UserData3");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserData4", DbType="VarChar(150)")]
		public string UserData4
		{
			get
			{
				return this._UserData4;
			}
			set
			{
				if ((this._UserData4 != value))
				{
					this.SendPropertyChanging();
					this._UserData4 = value;
					this.SendPropertyChanged("UserData4");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserData5", DbType="VarChar(150)")]
		public string UserData5
		{
			get
			{
				return this._UserData5;
			}
			set
			{
				if ((this._UserData5 != value))
				{
					this.SendPropertyChanging();
					this._UserData5 = value;
					this.SendPropertyChanged("UserData5");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserData6", DbType="VarChar(150)")]
		public string UserData6
		{
			get
			{
				return this._UserData6;
			}
			set
			{
				if ((this._UserData6 != value))
				{
					this.SendPropertyChanging();
					this._UserData6 = value;
					this.SendPropertyChanged("UserData6");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserData7", DbType="VarChar(150)")]
		public string UserData7
		{
			get
			{
				return this._UserData7;
			}
			set
			{
				if ((this._UserData7 != value))
				{
					this.SendPropertyChanging();
					this._UserData7 = value;
					this.SendPropertyChanged("UserData7");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserData8", DbType="VarChar(150)")]
		public string UserData8
		{
			get
			{
				return this._UserData8;
			}
			set
			{
				if ((this._UserData8 != value))
				{
					this.SendPropertyChanging();
					this._UserData8 = value;
					this.SendPropertyChanged("UserData8");
				}
			}
		}

		/// <summary>
		/// PayChart, ItemPayChart and SurchargePayChart are plain nullable ints. No association is
		/// declared for them here, so loading a Worker does not load any related rows through these
		/// values.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PayChart", DbType="Int")]
		public System.Nullable<int> PayChart
		{
			get
			{
				return this._PayChart;
			}
			set
			{
				if ((this._PayChart != value))
				{
					this.SendPropertyChanging();
					this._PayChart = value;
					this.SendPropertyChanged("PayChart");
				}
			}
		}

		/// <summary>
		/// A nullable Bit gives three states: true, false and null. Code reading it has to handle
		/// HasValue being false, rather than treating null as false.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EligibleForRehire", DbType="Bit")]
		public System.Nullable<bool> EligibleForRehire
		{
			get
			{
				return this._EligibleForRehire;
			}
			set
			{
				if ((this._EligibleForRehire != value))
				{
					this.SendPropertyChanging();
					this._EligibleForRehire = value;
					this.SendPropertyChanged("EligibleForRehire");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FirstDayWorked", DbType="DateTime")]
		public System.Nullable<System.DateTime> FirstDayWorked
		{
			get
			{
				return this._FirstDayWorked;
			}
			set
			{
				if ((this._FirstDayWorked != value))
				{
					this.SendPropertyChanging();
					this._FirstDayWorked = value;
					this.SendPropertyChanged("FirstDayWorked");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastDayWorked", DbType="DateTime")]
		public System.Nullable<System.DateTime> LastDayWorked
		{
			get
			{
				return this._LastDayWorked;
			}
			set
			{
				if ((this._LastDayWorked != value))
				{
					this.SendPropertyChanging();
					this._LastDayWorked = value;
					this.SendPropertyChanged("LastDayWorked");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastReview", DbType="DateTime")]
		public System.Nullable<System.DateTime> LastReview
		{
			get
			{
				return this._LastReview;
			}
			set
			{
				if ((this._LastReview != value))
				{
					this.SendPropertyChanging();
					this._LastReview = value;
					this.SendPropertyChanged("LastReview");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NextReview", DbType="DateTime")]
		public System.Nullable<System.DateTime> NextReview
		{
			get
			{
				return this._NextReview;
			}
			set
			{
				if ((this._NextReview != value))
				{
					this.SendPropertyChanging();
					this._NextReview = value;
					this.SendPropertyChanged("NextReview");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_empGender", DbType="TinyInt")]
		public System.Nullable<byte> empGender
		{
			get
			{
				return this._empGender;
			}
			set
			{
				if ((this._empGender != value))
				{
					this.SendPropertyChanging();
					this._empGender = value;
					this.SendPropertyChanged("empGender");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_empNationalOrigin", DbType="VarChar(50)")]
		public string empNationalOrigin
		{
			get
			{
				return this._empNationalOrigin;
			}
			set
			{
				if ((this._empNationalOrigin != value))
				{
					this.SendPropertyChanging();
					this._empNationalOrigin = value;
					this.SendPropertyChanged("empNationalOrigin");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Branch", DbType="VarChar(50)")]
		public string Branch
		{
			get
			{
				return this._Branch;
			}
			set
			{
				if ((this._Branch != value))
				{
					this.SendPropertyChanging();
					this._Branch = value;
					this.SendPropertyChanged("Branch");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Department", DbType="VarChar(50)")]
		public string Department
		{
			get
			{
				return this._Department;
			}
			set
			{
				if ((this._Department != value))
				{
					this.SendPropertyChanging();
					this._Department = value;
					this.SendPropertyChanged("Department");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_JobTitle", DbType="VarChar(50)")]
		public string JobTitle
		{
			get
			{
				return this._JobTitle;
			}
			set
			{
				if ((this._JobTitle != value))
				{
					this.SendPropertyChanging();
					this._JobTitle = value;
					this.SendPropertyChanged("JobTitle");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ImmigrationCard", DbType="VarChar(50)")]
		public string ImmigrationCard
		{
			get
			{
				return this._ImmigrationCard;
			}
			set
			{
				if ((this._ImmigrationCard != value))
				{
					this.SendPropertyChanging();
					this._ImmigrationCard = value;
					this.SendPropertyChanged("ImmigrationCard");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ImmigrationCardExpires", DbType="DateTime")]
		public System.Nullable<System.DateTime> ImmigrationCardExpires
		{
			get
			{
				return this._ImmigrationCardExpires;
			}
			set
			{
				if ((this._ImmigrationCardExpires != value))
				{
					this.SendPropertyChanging();
					this._ImmigrationCardExpires = value;
					this.SendPropertyChanged("ImmigrationCardExpires");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IdentificationBadge", DbType="VarChar(50)")]
		public string IdentificationBadge
		{
			get
			{
				return this._IdentificationBadge;
			}
			set
			{
				if ((this._IdentificationBadge != value))
				{
					this.SendPropertyChanging();
					this._IdentificationBadge = value;
					this.SendPropertyChanged("IdentificationBadge");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DOTPhysicalExpires", DbType="DateTime")]
		public System.Nullable<System.DateTime> DOTPhysicalExpires
		{
			get
			{
				return this._DOTPhysicalExpires;
			}
			set
			{
				if ((this._DOTPhysicalExpires != value))
				{
					this.SendPropertyChanging();
					this._DOTPhysicalExpires = value;
					this.SendPropertyChanged("DOTPhysicalExpires");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CommissionPercentRoute", DbType="SmallMoney")]
		public System.Nullable<decimal> CommissionPercentRoute
		{
			get
			{
				return this._CommissionPercentRoute;
			}
			set
			{
				if ((this._CommissionPercentRoute != value))
				{
					this.SendPropertyChanging();
					this._CommissionPercentRoute = value;
					this.SendPropertyChanged("CommissionPercentRoute");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MobilePhone2", DbType="VarChar(50)")]
		public string MobilePhone2
		{
			get
			{
				return this._MobilePhone2;
			}
			set
			{
				if ((this._MobilePhone2 != value))
				{
					this.SendPropertyChanging();
					this._MobilePhone2 = value;
					this.SendPropertyChanged("MobilePhone2");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PagerPhone2", DbType="VarChar(50)")]
		public string PagerPhone2
		{
			get
			{
				return this._PagerPhone2;
			}
			set
			{
				if ((this._PagerPhone2 != value))
				{
					this.SendPropertyChanging();
					this._PagerPhone2 = value;
					this.SendPropertyChanged("PagerPhone2");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BusinessPhone", DbType="VarChar(50)")]
		public string BusinessPhone
		{
			get
			{
				return this._BusinessPhone;
			}
			set
			{
				if ((this._BusinessPhone != value))
				{
					this.SendPropertyChanging();
					this._BusinessPhone = value;
					this.SendPropertyChanged("BusinessPhone");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FaxPhone", DbType="VarChar(50)")]
		public string FaxPhone
		{
			get
			{
				return this._FaxPhone;
			}
			set
			{
				if ((this._FaxPhone != value))
				{
					this.SendPropertyChanging();
					this._FaxPhone = value;
					this.SendPropertyChanged("FaxPhone");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Email1", DbType="VarChar(50)")]
		public string Email1
		{
			get
			{
				return this._Email1;
			}
			set
			{
				if ((this._Email1 != value))
				{
					this.SendPropertyChanging();
					this._Email1 = value;
					this.SendPropertyChanged("Email1");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Email2", DbType="VarChar(50)")]
		public string Email2
		{
			get
			{
				return this._Email2;
			}
			set
			{
				if ((this._Email2 != value))
				{
					this.SendPropertyChanging();
					this._Email2 = value;
					this.SendPropertyChanged("Email2");
				}
			}
		}

		/// <summary>
		/// UpdateCheck.Never leaves this column out of the optimistic-concurrency check, so an
		/// UPDATE does not compare the stored image with the one originally loaded. The other
		/// columns use the default check. SQL Server cannot compare Image values with = in a WHERE
		/// clause in any case.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Photo", DbType="Image", UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary Photo
		{
			get
			{
				return this._Photo;
			}
			set
			{
				// Binary compares by content, so assigning a different Binary object that holds
				// the same bytes raises no events and does not mark the worker modified.
				if ((this._Photo != value))
				{
					this.SendPropertyChanging();
					this._Photo = value;
					this.SendPropertyChanged("Photo");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ItemPayChart", DbType="Int")]
		public System.Nullable<int> ItemPayChart
		{
			get
			{
				return this._ItemPayChart;
			}
			set
			{
				if ((this._ItemPayChart != value))
				{
					this.SendPropertyChanging();
					this._ItemPayChart = value;
					this.SendPropertyChanged("ItemPayChart");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SurchargePayChart", DbType="Int")]
		public System.Nullable<int> SurchargePayChart
		{
			get
			{
				return this._SurchargePayChart;
			}
			set
			{
				if ((this._SurchargePayChart != value))
				{
					this.SendPropertyChanging();
					this._SurchargePayChart = value;
					this.SendPropertyChanged("SurchargePayChart");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AgentID", DbType="Int")]
		public System.Nullable<int> AgentID
		{
			get
			{
				return this._AgentID;
			}
			set
			{
				if ((this._AgentID != value))
				{
					this.SendPropertyChanging();
					this._AgentID = value;
					this.SendPropertyChanged("AgentID");
				}
			}
		}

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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Approved", DbType="Bit")]
		public System.Nullable<bool> Approved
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

		/// <summary>
		/// ShowPrice through ShowBaseAmount are nullable Bits, while ShowTotals through ShowZip
		/// further down are Bit NOT NULL columns mapped to plain bool. Null is a possible value
		/// here but can never occur for the later flags.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ShowPrice", DbType="Bit")]
		public System.Nullable<bool> ShowPrice
		{
			get
			{
				return this._ShowPrice;
			}
			set
			{
				if ((this._ShowPrice != value))
				{
					this.SendPropertyChanging();
					this._ShowPrice = value;
					this.SendPropertyChanged("ShowPrice");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ShowDriverSplit", DbType="Bit")]
		public System.Nullable<bool> ShowDriverSplit
		{
			get
			{
				return this._ShowDriverSplit;
			}
			set
			{
				if ((this._ShowDriverSplit != value))
				{
					this.SendPropertyChanging();
					this._ShowDriverSplit = value;
					this.SendPropertyChanged("ShowDriverSplit");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ShowPercentOrder", DbType="Bit")]
		public System.Nullable<bool> ShowPercentOrder
		{
			get
			{
				return this._ShowPercentOrder;
			}
			set
			{
				if ((this._ShowPercentOrder != value))
				{
					this.SendPropertyChanging();
					this._ShowPercentOrder = value;
					this.SendPropertyChanged("ShowPercentOrder");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ShowAddresses", DbType="Bit")]
		public System.Nullable<bool> ShowAddresses
		{
			get
			{
				return this._ShowAddresses;
			}
			set
			{
				if ((this._ShowAddresses != value))
				{
					this.SendPropertyChanging();
					this._ShowAddresses = value;
					this.SendPropertyChanged("ShowAddresses");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ShowNames", DbType="Bit")]
		public System.Nullable<bool> ShowNames
		{
			get
			{
				return this._ShowNames;
			}
			set
			{
				if ((this._ShowNames != value))
				{
					this.SendPropertyChanging();
					this._ShowNames = value;
					this.SendPropertyChanged("ShowNames");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ShowBaseAmount", DbType="Bit")]
		public System.Nullable<bool> ShowBaseAmount
		{
			get
			{
				return this._ShowBaseAmount;
			}
			set
			{
				if ((this._ShowBaseAmount != value))
				{
					this.SendPropertyChanging();
					this._ShowBaseAmount = value;
					this.SendPropertyChanged("ShowBaseAmount");
				}
			}
		}

		/// <summary>
		/// Int NOT NULL maps to a plain int, so a new Worker holds 0 here until it is set, and is
		/// inserted with 0 if the value is never assigned.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BusinessUnitID", DbType="Int NOT NULL")]
		public int BusinessUnitID
		{
			get
			{
				return this._BusinessUnitID;
			}
			set
			{
				if ((this._BusinessUnitID != value))
				{
					this.SendPropertyChanging();
					this._BusinessUnitID = value;
					this.SendPropertyChanged("BusinessUnitID");
				}
			}
		}

		/// <summary>
		/// Decimal(9,6) allows nine digits in total, six of them after the point, so at most three
		/// before it. A value such as 40.712776 fits exactly, while 40.7127761 has seven places and
		/// cannot be stored exactly.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Lat", DbType="Decimal(9,6)")]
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
					this.SendPropertyChanging();
					this._Lat = value;
					this.SendPropertyChanged("Lat");
				}
			}
		}

		/// <summary>
		/// Same Decimal(9,6) shape as Lat, so a value such as -122.419416 fits. Anything of
		/// magnitude 1000 or more is out of range for the column when saved.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Lon", DbType="Decimal(9,6)")]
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
					this.SendPropertyChanging();
					this._Lon = value;
					this.SendPropertyChanged("Lon");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NonUsAddress", DbType="Bit NOT NULL")]
		public bool NonUsAddress
		{
			get
			{
				return this._NonUsAddress;
			}
			set
			{
				// A new Worker already holds false, so setting false before any other change
				// raises nothing and leaves the object unmarked. Only setting true triggers the
				// events.
				if ((this._NonUsAddress != value))
				{
					this.SendPropertyChanging();
					this._NonUsAddress = value;
					this.SendPropertyChanged("NonUsAddress");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ShowTotals", DbType="Bit NOT NULL")]
		public bool ShowTotals
		{
			get
			{
				return this._ShowTotals;
			}
			set
			{
				if ((this._ShowTotals != value))
				{
					this.SendPropertyChanging();
					this._ShowTotals = value;
					this.SendPropertyChanged("ShowTotals");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HideItems", DbType="Bit NOT NULL")]
		public bool HideItems
		{
			get
			{
				return this._HideItems;
			}
			set
			{
				if ((this._HideItems != value))
				{
					this.SendPropertyChanging();
					this._HideItems = value;
					this.SendPropertyChanged("HideItems");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ShowPieces", DbType="Bit NOT NULL")]
		public bool ShowPieces
		{
			get
			{
				return this._ShowPieces;
			}
			set
			{
				if ((this._ShowPieces != value))
				{
					this.SendPropertyChanging();
					this._ShowPieces = value;
					this.SendPropertyChanged("ShowPieces");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ShowWeight", DbType="Bit NOT NULL")]
		public bool ShowWeight
		{
			get
			{
				return this._ShowWeight;
			}
			set
			{
				if ((this._ShowWeight != value))
				{
					this.SendPropertyChanging();
					this._ShowWeight = value;
					this.SendPropertyChanged("ShowWeight");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ShowOrderType", DbType="Bit NOT NULL")]
		public bool ShowOrderType
		{
			get
			{
				return this._ShowOrderType;
			}
			set
			{
				if ((this._ShowOrderType != value))
				{
					this.SendPropertyChanging();
					this._ShowOrderType = value;
					this.SendPropertyChanged("ShowOrderType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ShowGroup", DbType="Bit NOT NULL")]
		public bool ShowGroup
		{
			get
			{
				return this._ShowGroup;
			}
			set
			{
				if ((this._ShowGroup != value))
				{
					this.SendPropertyChanging();
					this._ShowGroup = value;
					this.SendPropertyChanged("ShowGroup");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ShowReference", DbType="Bit NOT NULL")]
		public bool ShowReference
		{
			get
			{
				return this._ShowReference;
			}
			set
			{
				if ((this._ShowReference != value))
				{
					this.SendPropertyChanging();
					this._ShowReference = value;
					this.SendPropertyChanged("ShowReference");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ShowZip", DbType="Bit NOT NULL")]
		public bool ShowZip
		{
			get
			{
				return this._ShowZip;
			}
			set
			{
				if ((this._ShowZip != value))
				{
					this.SendPropertyChanging();
					this._ShowZip = value;
					this.SendPropertyChanged("ShowZip");
				}
			}
		}

		/// <summary>
		/// VarChar(MAX) removes the length cap that the other text columns have. The column still
		/// takes part in the default concurrency check, because it carries no UpdateCheck setting.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Notes", DbType="VarChar(MAX)")]
		public string Notes
		{
			get
			{
				return this._Notes;
			}
			set
			{
				if ((this._Notes != value))
				{
					this.SendPropertyChanging();
					this._Notes = value;
					this.SendPropertyChanged("Notes");
				}
			}
		}

		/// <summary>
		/// Address2 is an ordinary VarChar(50) column like Address. Its position in the class does
		/// not matter, since every column is matched by the name in its attribute.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Address2", DbType="VarChar(50)")]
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
					this.SendPropertyChanging();
					this._Address2 = value;
					this.SendPropertyChanged("Address2");
				}
			}
		}

		/// <summary>
		/// ThisKey and OtherKey both name WorkerID: a Driver belongs to this set when its WorkerID
		/// equals this worker's. The association name ties this side to the matching declaration on
		/// Driver.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Worker_Driver", Storage="_Drivers", ThisKey="WorkerID", OtherKey="WorkerID")]
		public EntitySet<Driver> Drivers
		{
			get
			{
				return this._Drivers;
			}
			set
			{
				// Assign replaces the set's current contents with the given sequence, running
				// detach_Drivers for each Driver removed and attach_Drivers for each one added.
				// The EntitySet instance itself stays the same.
				this._Drivers.Assign(value);
			}
		}

		/// <summary>
		/// Subscribed to by a tracking DataContext. It fires with an empty property name before any
		/// column value or Drivers membership changes.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging;

		/// <summary>
		/// Fires after a column value has been stored, carrying that column's property name. The
		/// Drivers association does not raise this event.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// When there are no subscribers, as on a Worker not attached to any DataContext or
		/// binding, this does nothing. Marked virtual so a derived class can add work before each
		/// change.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				// The sender is the worker itself, so a single handler can serve many Worker
				// instances and tell them apart.
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		/// <summary>
		/// Unlike PropertyChanging, this allocates new event arguments on each call, because the
		/// name varies per property.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Called by the EntitySet whenever a Driver is added to Drivers. Raising PropertyChanging
		/// first lets the DataContext record this worker's state before the association changes.
		/// </summary>
		private void attach_Drivers(Driver entity)
		{
			this.SendPropertyChanging();
			// Sets the Driver's Worker reference so that both sides of the association point at
			// each other.
			entity.Worker = this;
		}

		/// <summary>
		/// Called by the EntitySet whenever a Driver is removed from Drivers, including removals
		/// done by Assign.
		/// </summary>
		private void detach_Drivers(Driver entity)
		{
			this.SendPropertyChanging();
			// Clears the Driver's back-reference, so the removed Driver no longer points at this
			// worker.
			entity.Worker = null;
		}
	}
}
#pragma warning restore 1591
