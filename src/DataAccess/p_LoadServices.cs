/*
 * Declares row types that LINQ to SQL fills from query result sets, one class per result shape and
 * one object per returned row. Each column is a private backing field paired with a public
 * property whose ColumnAttribute names that field as Storage and records the column's SQL type and
 * nullability. LINQ to SQL can then write values straight into the fields while building a row.
 * The classes share no state and call nothing else. Eight of them have the same three columns
 * (Result, ErrMsg, Response1) and differ only in their ErrMsg width.
 */
namespace LordeVan.MiddleTier.DataAccess
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	public partial class spXI_GetParcelsAssignedResult
	{
		/// <summary>
		/// Each backing field is named by the Storage string in its property's ColumnAttribute.
		/// Renaming the field without changing that string breaks the mapping, because LINQ to SQL
		/// looks the member up by that text.
		/// </summary>
		private System.Nullable<int> _ParcelID;

		/// <summary>
		/// Nullable because the mapping allows a null DateTime. A row with no scan time leaves
		/// HasValue false rather than holding a default date.
		/// </summary>
		private System.Nullable<System.DateTime> _ScannedWhen;

		/// <summary>
		/// String columns without CanBeNull=false can come back null, so readers need a null check
		/// before calling members on them.
		/// </summary>
		private string _Comment;

		/// <summary>
		/// Pieces and Weight are integers in this row, but spXI_GetStopExistResult carries columns
		/// of the same names as VarChar(20) text.
		/// </summary>
		private System.Nullable<int> _Pieces;

		private System.Nullable<int> _Weight;

		private string _Reference;

		private string _ParcelType;

		private string _CreationType;

		/// <summary>
		/// The mapping declares a one-character, non-null column, but neither the field nor its
		/// setter checks the length or the content.
		/// </summary>
		private string _ManualScan;

		private string _ExceptionID;

		/// <summary>
		/// Char(5) is fixed-length, so SQL Server pads shorter values with trailing spaces: "123"
		/// is returned as "123  ". Comparing it with unpadded text needs a Trim.
		/// </summary>
		private string _Zip;

		private string _ExceptionDesc;

		private string _TimeZone;

		/// <summary>
		/// LINQ to SQL needs this parameterless constructor to create a row before filling it. It
		/// sets nothing, so value-type fields start at 0 and reference or Nullable fields start at
		/// null.
		/// </summary>
		public spXI_GetParcelsAssignedResult()
		{
		}

		/// <summary>
		/// DbType is mapping metadata only. Nothing in the property enforces the SQL type or width
		/// when code assigns a value.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParcelID", DbType="Int")]
		public System.Nullable<int> ParcelID
		{
			get
			{
				return this._ParcelID;
			}
			set
			{
				// Assigns only when the value differs. Nullable != is lifted, so null against null
				// counts as equal and skips the write, while 5 against null counts as different.
				// No change notification is raised, so the guard only avoids a redundant store.
				if ((this._ParcelID != value))
				{
					this._ParcelID = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScannedWhen", DbType="DateTime")]
		public System.Nullable<System.DateTime> ScannedWhen
		{
			get
			{
				return this._ScannedWhen;
			}
			set
			{
				if ((this._ScannedWhen != value))
				{
					this._ScannedWhen = value;
				}
			}
		}

		/// <summary>
		/// VarChar(100) bounds the column in the database only. A longer string assigned from code
		/// is kept in full.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Comment", DbType="VarChar(100)")]
		public string Comment
		{
			get
			{
				return this._Comment;
			}
			set
			{
				// String != compares contents ordinally and is case-sensitive. Assigning "ABC"
				// over "abc" replaces the value, while an equal string held in a different
				// instance is skipped and the old instance is kept.
				if ((this._Comment != value))
				{
					this._Comment = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Pieces", DbType="Int")]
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
					this._Pieces = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Weight", DbType="Int")]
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
					this._Weight = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Reference", DbType="VarChar(100)")]
		public string Reference
		{
			get
			{
				return this._Reference;
			}
			set
			{
				if ((this._Reference != value))
				{
					this._Reference = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParcelType", DbType="VarChar(50)")]
		public string ParcelType
		{
			get
			{
				return this._ParcelType;
			}
			set
			{
				if ((this._ParcelType != value))
				{
					this._ParcelType = value;
				}
			}
		}

		/// <summary>
		/// CanBeNull=false marks the column as non-null for the mapping, yet the setter still
		/// accepts null when called from code.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreationType", DbType="VarChar(100) NOT NULL", CanBeNull=false)]
		public string CreationType
		{
			get
			{
				return this._CreationType;
			}
			set
			{
				if ((this._CreationType != value))
				{
					this._CreationType = value;
				}
			}
		}

		/// <summary>
		/// ManualScan is declared as a non-null, single-character column, the same shape as the
		/// Response1 columns in the status-style rows below.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ManualScan", DbType="VarChar(1) NOT NULL", CanBeNull=false)]
		public string ManualScan
		{
			get
			{
				return this._ManualScan;
			}
			set
			{
				if ((this._ManualScan != value))
				{
					this._ManualScan = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExceptionID", DbType="VarChar(10)")]
		public string ExceptionID
		{
			get
			{
				return this._ExceptionID;
			}
			set
			{
				if ((this._ExceptionID != value))
				{
					this._ExceptionID = value;
				}
			}
		}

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
					this._Zip = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExceptionDesc", DbType="VarChar(100)")]
		public string ExceptionDesc
		{
			get
			{
				return this._ExceptionDesc;
			}
			set
			{
				if ((this._ExceptionDesc != value))
				{
					this._ExceptionDesc = value;
				}
			}
		}

		/// <summary>
		/// Stored as up to twenty characters of text. Turning it into a time zone object is left to
		/// the caller.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TimeZone", DbType="VarChar(20)")]
		public string TimeZone
		{
			get
			{
				return this._TimeZone;
			}
			set
			{
				if ((this._TimeZone != value))
				{
					this._TimeZone = value;
				}
			}
		}
	}

	public partial class spXI_GetParcelExistResult
	{
		/// <summary>
		/// PKID is a plain int, so it never holds null. On a row built by hand and never assigned,
		/// it reads 0.
		/// </summary>
		private int _PKID;

		private string _Reference;

		private string _Description;

		private string _MasterBarcode;

		private System.Nullable<int> _Pieces;

		/// <summary>
		/// VarChar(MAX) places no length bound in the mapping, unlike Reference beside it, which is
		/// declared at 100.
		/// </summary>
		private string _Reference2;

		private System.Nullable<int> _Weight;

		public spXI_GetParcelExistResult()
		{
		}

		/// <summary>
		/// Int NOT NULL pairs with a non-nullable int property, so a read needs no HasValue check.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PKID", DbType="Int NOT NULL")]
		public int PKID
		{
			get
			{
				return this._PKID;
			}
			set
			{
				if ((this._PKID != value))
				{
					this._PKID = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Reference", DbType="VarChar(100)")]
		public string Reference
		{
			get
			{
				return this._Reference;
			}
			set
			{
				if ((this._Reference != value))
				{
					this._Reference = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="VarChar(100)")]
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				if ((this._Description != value))
				{
					this._Description = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MasterBarcode", DbType="VarChar(50)")]
		public string MasterBarcode
		{
			get
			{
				return this._MasterBarcode;
			}
			set
			{
				if ((this._MasterBarcode != value))
				{
					this._MasterBarcode = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Pieces", DbType="Int")]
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
					this._Pieces = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Reference2", DbType="VarChar(MAX)")]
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
					this._Reference2 = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Weight", DbType="Int")]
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
					this._Weight = value;
				}
			}
		}
	}

	public partial class spXI_GetStopExistResult
	{
		/// <summary>
		/// Unlike the parcel rows, this row has two required integer keys, PKID and CustID, and one
		/// optional one, RemoteOPKID.
		/// </summary>
		private int _PKID;

		/// <summary>
		/// Nullable, so a row without this value reads HasValue false instead of 0.
		/// </summary>
		private System.Nullable<int> _RemoteOPKID;

		private int _CustID;

		/// <summary>
		/// RouteID is declared non-null text of up to ten characters, and CanBeNull=false marks it
		/// so in the mapping.
		/// </summary>
		private string _RouteID;

		/// <summary>
		/// Pieces is text in this row, so it must be parsed before any arithmetic. For example,
		/// int.TryParse("12", out n) yields 12, while null or "12a" returns false.
		/// </summary>
		private string _Pieces;

		private string _Reference1;

		private string _Weight;

		public spXI_GetStopExistResult()
		{
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PKID", DbType="Int NOT NULL")]
		public int PKID
		{
			get
			{
				return this._PKID;
			}
			set
			{
				if ((this._PKID != value))
				{
					this._PKID = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RemoteOPKID", DbType="Int")]
		public System.Nullable<int> RemoteOPKID
		{
			get
			{
				return this._RemoteOPKID;
			}
			set
			{
				if ((this._RemoteOPKID != value))
				{
					this._RemoteOPKID = value;
				}
			}
		}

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
					this._CustID = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RouteID", DbType="VarChar(10) NOT NULL", CanBeNull=false)]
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
					this._RouteID = value;
				}
			}
		}

		/// <summary>
		/// Same name as the integer Pieces in the parcel rows, but typed string here. Code moving
		/// values between the two must convert them.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Pieces", DbType="VarChar(20)")]
		public string Pieces
		{
			get
			{
				return this._Pieces;
			}
			set
			{
				if ((this._Pieces != value))
				{
					this._Pieces = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Reference1", DbType="VarChar(50)")]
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
					this._Reference1 = value;
				}
			}
		}

		/// <summary>
		/// Weight is likewise VarChar(20) text here, against Nullable&lt;int&gt; in the parcel
		/// rows.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Weight", DbType="VarChar(20)")]
		public string Weight
		{
			get
			{
				return this._Weight;
			}
			set
			{
				if ((this._Weight != value))
				{
					this._Weight = value;
				}
			}
		}
	}

	public partial class spXI_GetParcelCreateCheckResult1
	{
		/// <summary>
		/// Result is the first of three non-null columns shared by eight row classes. Because each
		/// class is a distinct type, a value of one cannot be passed where another is expected,
		/// even though the shapes match.
		/// </summary>
		private int _Result;

		private string _ErrMsg;

		private string _Response1;

		public spXI_GetParcelCreateCheckResult1()
		{
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Result", DbType="Int NOT NULL")]
		public int Result
		{
			get
			{
				return this._Result;
			}
			set
			{
				if ((this._Result != value))
				{
					this._Result = value;
				}
			}
		}

		/// <summary>
		/// ErrMsg is non-null and declared at 23 characters in this row. The same column is 59, 1
		/// or 48 characters in some of the other three-column rows.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ErrMsg", DbType="VarChar(23) NOT NULL", CanBeNull=false)]
		public string ErrMsg
		{
			get
			{
				return this._ErrMsg;
			}
			set
			{
				if ((this._ErrMsg != value))
				{
					this._ErrMsg = value;
				}
			}
		}

		/// <summary>
		/// Response1 is declared as exactly one non-null character in every three-column row.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Response1", DbType="VarChar(1) NOT NULL", CanBeNull=false)]
		public string Response1
		{
			get
			{
				return this._Response1;
			}
			set
			{
				if ((this._Response1 != value))
				{
					this._Response1 = value;
				}
			}
		}
	}

	public partial class spXI_GetParcelAssignedCreateCheckResult
	{
		/// <summary>
		/// Same three columns and widths as spXI_GetParcelCreateCheckResult1. Only the type
		/// differs.
		/// </summary>
		private int _Result;

		private string _ErrMsg;

		private string _Response1;

		public spXI_GetParcelAssignedCreateCheckResult()
		{
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Result", DbType="Int NOT NULL")]
		public int Result
		{
			get
			{
				return this._Result;
			}
			set
			{
				if ((this._Result != value))
				{
					this._Result = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ErrMsg", DbType="VarChar(23) NOT NULL", CanBeNull=false)]
		public string ErrMsg
		{
			get
			{
				return this._ErrMsg;
			}
			set
			{
				if ((this._ErrMsg != value))
				{
					this._ErrMsg = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Response1", DbType="VarChar(1) NOT NULL", CanBeNull=false)]
		public string Response1
		{
			get
			{
				return this._Response1;
			}
			set
			{
				if ((this._Response1 != value))
				{
					this._Response1 = value;
				}
			}
		}
	}

	public partial class spXI_GetParcelExistForAssignedResult
	{
		/// <summary>
		/// This row's ErrMsg is the widest of the three-column rows, at 59 characters.
		/// </summary>
		private int _Result;

		private string _ErrMsg;

		private string _Response1;

		public spXI_GetParcelExistForAssignedResult()
		{
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Result", DbType="Int NOT NULL")]
		public int Result
		{
			get
			{
				return this._Result;
			}
			set
			{
				if ((this._Result != value))
				{
					this._Result = value;
				}
			}
		}

		/// <summary>
		/// VarChar(59) NOT NULL, so a non-empty message can run longer here than in the
		/// 23-character rows.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ErrMsg", DbType="VarChar(59) NOT NULL", CanBeNull=false)]
		public string ErrMsg
		{
			get
			{
				return this._ErrMsg;
			}
			set
			{
				if ((this._ErrMsg != value))
				{
					this._ErrMsg = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Response1", DbType="VarChar(1) NOT NULL", CanBeNull=false)]
		public string Response1
		{
			get
			{
				return this._Response1;
			}
			set
			{
				if ((this._Response1 != value))
				{
					this._Response1 = value;
				}
			}
		}
	}

	public partial class spXI_UpdateRouteParcelAssignmentResult1
	{
		/// <summary>
		/// Result stays a non-null int, read the same way as in the other status-style rows.
		/// </summary>
		private int _Result;

		private string _ErrMsg;

		private string _Response1;

		public spXI_UpdateRouteParcelAssignmentResult1()
		{
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Result", DbType="Int NOT NULL")]
		public int Result
		{
			get
			{
				return this._Result;
			}
			set
			{
				if ((this._Result != value))
				{
					this._Result = value;
				}
			}
		}

		/// <summary>
		/// ErrMsg here is declared as a single non-null character, so the column cannot carry more
		/// than one character of text.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ErrMsg", DbType="VarChar(1) NOT NULL", CanBeNull=false)]
		public string ErrMsg
		{
			get
			{
				return this._ErrMsg;
			}
			set
			{
				if ((this._ErrMsg != value))
				{
					this._ErrMsg = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Response1", DbType="VarChar(1) NOT NULL", CanBeNull=false)]
		public string Response1
		{
			get
			{
				return this._Response1;
			}
			set
			{
				if ((this._Response1 != value))
				{
					this._Response1 = value;
				}
			}
		}
	}

	public partial class spXI_GetSignatureCreateCheckResult1
	{
		/// <summary>
		/// Same column set and widths as spXI_GetParcelCreateCheckResult1: Result, a 23-character
		/// ErrMsg and a one-character Response1.
		/// </summary>
		private int _Result;

		private string _ErrMsg;

		private string _Response1;

		public spXI_GetSignatureCreateCheckResult1()
		{
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Result", DbType="Int NOT NULL")]
		public int Result
		{
			get
			{
				return this._Result;
			}
			set
			{
				if ((this._Result != value))
				{
					this._Result = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ErrMsg", DbType="VarChar(23) NOT NULL", CanBeNull=false)]
		public string ErrMsg
		{
			get
			{
				return this._ErrMsg;
			}
			set
			{
				if ((this._ErrMsg != value))
				{
					this._ErrMsg = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Response1", DbType="VarChar(1) NOT NULL", CanBeNull=false)]
		public string Response1
		{
			get
			{
				return this._Response1;
			}
			set
			{
				if ((this._Response1 != value))
				{
					this._Response1 = value;
				}
			}
		}
	}

	public partial class spXI_GetSignatureUpdateCheckResult
	{
		/// <summary>
		/// Identical in shape to spXI_GetSignatureCreateCheckResult1. The two stay separate types.
		/// </summary>
		private int _Result;

		private string _ErrMsg;

		private string _Response1;

		public spXI_GetSignatureUpdateCheckResult()
		{
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Result", DbType="Int NOT NULL")]
		public int Result
		{
			get
			{
				return this._Result;
			}
			set
			{
				if ((this._Result != value))
				{
					this._Result = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ErrMsg", DbType="VarChar(23) NOT NULL", CanBeNull=false)]
		public string ErrMsg
		{
			get
			{
				return this._ErrMsg;
			}
			set
			{
				if ((this._ErrMsg != value))
				{
					this._ErrMsg = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Response1", DbType="VarChar(1) NOT NULL", CanBeNull=false)]
		public string Response1
		{
			get
			{
				return this._Response1;
			}
			set
			{
				if ((this._Response1 != value))
				{
					this._Response1 = value;
				}
			}
		}
	}

	public partial class spXI_GetWorkerExistsResult
	{
		/// <summary>
		/// This row and spXI_GetDriverExistsResult declare ErrMsg at 48 characters.
		/// </summary>
		private int _Result;

		private string _ErrMsg;

		private string _Response1;

		public spXI_GetWorkerExistsResult()
		{
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Result", DbType="Int NOT NULL")]
		public int Result
		{
			get
			{
				return this._Result;
			}
			set
			{
				if ((this._Result != value))
				{
					this._Result = value;
				}
			}
		}

		/// <summary>
		/// Non-null 48-character message column, matching the one in spXI_GetDriverExistsResult.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ErrMsg", DbType="VarChar(48) NOT NULL", CanBeNull=false)]
		public string ErrMsg
		{
			get
			{
				return this._ErrMsg;
			}
			set
			{
				if ((this._ErrMsg != value))
				{
					this._ErrMsg = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Response1", DbType="VarChar(1) NOT NULL", CanBeNull=false)]
		public string Response1
		{
			get
			{
				return this._Response1;
			}
			set
			{
				if ((this._Response1 != value))
				{
					this._Response1 = value;
				}
			}
		}
	}

	public partial class spXI_GetDriverExistsResult
	{
		/// <summary>
		/// Same shape and widths as spXI_GetWorkerExistsResult.
		/// </summary>
		private int _Result;

		private string _ErrMsg;

		private string _Response1;

		public spXI_GetDriverExistsResult()
		{
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Result", DbType="Int NOT NULL")]
		public int Result
		{
			get
			{
				return this._Result;
			}
			set
			{
				if ((this._Result != value))
				{
					this._Result = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ErrMsg", DbType="VarChar(48) NOT NULL", CanBeNull=false)]
		public string ErrMsg
		{
			get
			{
				return this._ErrMsg;
			}
			set
			{
				if ((this._ErrMsg != value))
				{
					this._ErrMsg = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Response1", DbType="VarChar(1) NOT NULL", CanBeNull=false)]
		public string Response1
		{
			get
			{
				return this._Response1;
			}
			set
			{
				if ((this._Response1 != value))
				{
					this._Response1 = value;
				}
			}
		}
	}

	public partial class spXI_GetOrderStatusCodesResult
	{
		/// <summary>
		/// orderID is a decimal, not an int. Decimal(19,2) keeps two places, so key 1042 arrives as
		/// 1042.00. C# decimal equality ignores scale, so 1042.00m == 1042m is true.
		/// </summary>
		private decimal _orderID;

		/// <summary>
		/// Non-nullable DateTime, because the column is declared NOT NULL. There is no HasValue to
		/// check.
		/// </summary>
		private System.DateTime _updatedWhen;

		private string _updatedBy;

		private System.DateTime _createdWhen;

		private string _createdBy;

		/// <summary>
		/// statusCode is required text of up to ten characters, and statusComment beside it is
		/// optional.
		/// </summary>
		private string _statusCode;

		private string _statusComment;

		private string _ExceptionDesc;

		/// <summary>
		/// Named DeliveryTimezone here and TimeZone in spXI_GetParcelsAssignedResult. Both are
		/// VarChar(20) text.
		/// </summary>
		private string _DeliveryTimezone;

		public spXI_GetOrderStatusCodesResult()
		{
		}

		/// <summary>
		/// Lower-case property names such as orderID match the column names. Renaming them changes
		/// the public members that callers bind to.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_orderID", DbType="Decimal(19,2) NOT NULL")]
		public decimal orderID
		{
			get
			{
				return this._orderID;
			}
			set
			{
				if ((this._orderID != value))
				{
					this._orderID = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_updatedWhen", DbType="DateTime NOT NULL")]
		public System.DateTime updatedWhen
		{
			get
			{
				return this._updatedWhen;
			}
			set
			{
				if ((this._updatedWhen != value))
				{
					this._updatedWhen = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_updatedBy", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string updatedBy
		{
			get
			{
				return this._updatedBy;
			}
			set
			{
				if ((this._updatedBy != value))
				{
					this._updatedBy = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_createdWhen", DbType="DateTime NOT NULL")]
		public System.DateTime createdWhen
		{
			get
			{
				return this._createdWhen;
			}
			set
			{
				if ((this._createdWhen != value))
				{
					this._createdWhen = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_createdBy", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string createdBy
		{
			get
			{
				return this._createdBy;
			}
			set
			{
				if ((this._createdBy != value))
				{
					this._createdBy = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_statusCode", DbType="VarChar(10) NOT NULL", CanBeNull=false)]
		public string statusCode
		{
			get
			{
				return this._statusCode;
			}
			set
			{
				if ((this._statusCode != value))
				{
					this._statusCode = value;
				}
			}
		}

		/// <summary>
		/// statusComment may be null because its mapping omits NOT NULL.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_statusComment", DbType="VarChar(50)")]
		public string statusComment
		{
			get
			{
				return this._statusComment;
			}
			set
			{
				if ((this._statusComment != value))
				{
					this._statusComment = value;
				}
			}
		}

		/// <summary>
		/// ExceptionDesc has the same name and width as in spXI_GetParcelsAssignedResult.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExceptionDesc", DbType="VarChar(100)")]
		public string ExceptionDesc
		{
			get
			{
				return this._ExceptionDesc;
			}
			set
			{
				if ((this._ExceptionDesc != value))
				{
					this._ExceptionDesc = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DeliveryTimezone", DbType="VarChar(20)")]
		public string DeliveryTimezone
		{
			get
			{
				return this._DeliveryTimezone;
			}
			set
			{
				// Same compare-then-assign guard as every other setter here, with no change
				// notification raised.
				if ((this._DeliveryTimezone != value))
				{
					this._DeliveryTimezone = value;
				}
			}
		}
	}
}
