/*
 * Defines the customer data shapes: a full Customer record, a lighter SimplifiedCustomer, a paged
 * wrapper, credit figures, field specifications, stored references and status events. Customer
 * mixes DataAnnotations validation attributes (Required, StringLength, Range) with Metadata
 * attributes that name columns, a table or an enum type, or mark a property isExcluded. Every type
 * here other than the two collections derives from SyradexBase, so ToString and Equals work on its
 * JSON form. The collections differ: Customers builds on SyradexList and gets Clone and DeepClone,
 * while CustomerStatusEvents is a plain List.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    /// <summary>
    /// Pairs one page of customers with totalResults. The two are set independently, so nothing
    /// here ties totalResults to customers.Count. customers starts as an empty list, not null.
    /// </summary>
    public class PaginatedCustomers : SyradexBase
    {
        #region Constructor(s)
        public PaginatedCustomers() : base()
        {
        }
        #endregion

        #region Properties
        public int totalResults { get; set; }
        public Customers customers { get; set; } = new Customers();
        #endregion
    }

    /// <summary>
    /// Builds on SyradexList, so it gets Clone and DeepClone. The IEnumerable constructor copies
    /// the given items into the new list.
    /// </summary>
    public class Customers : SyradexList<Customer>
    {
        #region Constructors
        public Customers() : base() { }

        public Customers(IEnumerable<Customer> customers) : base(customers) { }
        #endregion
    }

    public class Customer : SyradexBase
    {
        #region Constructors
        /// <summary>
        /// Gives the nested objects and lists non-null starting values. fieldSpecifications,
        /// validReferences, billingGroups, disallowedParcelTypes, captions and
        /// fieldRequiredSettings stay null, as do the strings other than customerName, so callers
        /// must check them before use.
        /// </summary>
        public Customer() 
        {
            this.customerName = string.Empty;
            this.id = 0;
            this.validateBillingGroup = false;
            this.validateReferences = false;
            this.filteredServiceTypes = new List<ServiceType>();
            this.localAddress = new Address();
            this.billingAddress = new Address();
            this.surchargeRateCharts = new CustomerSurchargeCharts();
            this.statusCodes = new List<Enums.CustomerEnums.CUSTOMER_STATUS_CODE>();
        }

        /// <summary>
        /// Runs the parameterless constructor first, so all of its defaults apply and only id
        /// differs.
        /// </summary>
        public Customer(int id)
            : this()
        {
            this.id = id;
        }
        #endregion

        #region Properties
        /// <summary>
        /// By default Required rejects null, empty and whitespace-only strings. Both constructors
        /// set customerName to string.Empty, so a fresh Customer fails validation until a name is
        /// given. Its Metadata names the column LocalName rather than the property name.
        /// </summary>
        [Required]
        [Metadata(columnName = "LocalName")]
        public string customerName { get; set; }
        /// <summary>
        /// The only property in this class whose Metadata also names a table, tblCustomer.
        /// </summary>
        [Metadata(columnName = "CustID", tableName = "tblCustomer")]
        public int id { get; set; }
        public bool enableCreditLimit { get; set; }

        /// <summary>
        /// Marked isExcluded, as is each array, dictionary, list and nested object in this class,
        /// plus the scalars baseRateChartId and computedId.
        /// </summary>
        [Metadata(isExcluded=true)]
        public FieldSpecification[] fieldSpecifications { get; set; }
        [Metadata(isExcluded=true)]
        public StoredFieldReference[] validReferences { get; set; }
        /// <summary>
        /// Its Metadata names the column ValidateReference. The separate validateReference and
        /// validateReference2 properties further down have no attribute, and nothing in this class
        /// links them to this one.
        /// </summary>
        [Metadata(columnName = "ValidateReference")]
        public bool validateReferences { get; set; }
        [Metadata(isExcluded=true)]
        public StoredFieldReference[] billingGroups { get; set; }
        public bool validateBillingGroup { get; set; }
        [Metadata(isExcluded=true)]
        public String[] disallowedParcelTypes { get; set; }
        [Metadata(isExcluded = true)]
        public IDictionary<string, string> captions { get; set; }
        [Metadata(isExcluded = true)]
        public IDictionary<string, bool> fieldRequiredSettings { get; set; }

        /// <summary>
        /// When validated, StringLength allows at most 50 characters. A null value passes, because
        /// StringLength only checks non-null strings.
        /// </summary>
        [StringLength(50)]
        public string reference1Mask { get; set; }
        [Metadata(columnName = "ItemRateChart")]
        public int itemRateChartId { get; set; }
        [Metadata(isExcluded = true)]
        public CustomerSurchargeCharts surchargeRateCharts { get; set; }
        [Metadata(isExcluded = true)]
        public int baseRateChartId { get; set; }

        [StringLength(50)]
        public string reference2Mask { get; set; }

        /// <summary>
        /// Its Metadata names the column PreferredServiceType. The preferredServiceType property
        /// further down holds a separate value, and nothing in this class copies one into the
        /// other.
        /// </summary>
        [Metadata(columnName = "PreferredServiceType")]
        public int? defaultServiceType { get; set; }
        [Metadata(isExcluded = true)]
        public List<ServiceType> filteredServiceTypes { get; set; }

        public bool restrictStatusCodesForCsr { get; set; }
        /// <summary>
        /// At most two characters when validated; null passes.
        /// </summary>
        [StringLength(2)]
        public string localRegion { get; set; }

        [Metadata(isExcluded=true)]
        public Address localAddress { get; set; }
        [Metadata(isExcluded=true)]
        public Address billingAddress { get; set; }
        /// <summary>
        /// classification and source are named CustType and CustSource in their Metadata, not by
        /// their property names.
        /// </summary>
        [Metadata(columnName = "CustType")]
        public short? classification { get; set; }
        [Metadata(columnName = "CustSource")]
        public short? source { get; set; }
        public DateTime? customerSince { get; set; }

        [Metadata(isExcluded = true)]
        public String computedId { get; set; } // Although this is in the database, it has been removed from the data access 

        [Metadata(columnName = "RouteCustomer")]
        public bool isRouteCustomer { get; set; }

        [StringLength(50)]
        public string invoiceType { get; set; }
        /// <summary>
        /// The Metadata enumType names the enum behind this nullable field. emailInvoiceFormat
        /// below is also a nullable enum but has no such attribute.
        /// </summary>
        [Metadata(enumType = typeof(CustomerEnums.BILLING_STATUS))]
        public CustomerEnums.BILLING_STATUS? billingStatus { get; set; }
        public int billingCycle { get; set; }
        /// <summary>
        /// Range accepts 0 through 12 inclusive, so 13 fails. A null billingTerms passes, because
        /// Range skips null values.
        /// </summary>
        [Range(0,12)]
        public byte? billingTerms { get; set; }
        [StringLength(50)]
        public string billingNotes { get; set; }
        public int? defaultCreditCardId { get; set; }
        public bool billCreditCard { get; set; }
        public bool taxExempt { get; set; }
        public bool useLocalAsBilling { get; set; }
        [StringLength(50)]
        public string comments { get; set; }

        [StringLength(100)]
        public string defaultRouteComments { get; set; }
        public byte? dispatchPriority { get; set; }
        public bool systemAssignedPriority { get; set; }
        public int rateChart { get; set; }

        public decimal rateAdjustment { get; set; }
        public byte? rateRounding { get; set; }
        public bool printInvoiceDetail { get; set; }
        public short? printInvoiceFormat { get; set; }
        public bool emailInvoiceDetail { get; set; }
        public CustomerEnums.EMAIL_INVOICE_FORMAT? emailInvoiceFormat { get; set; }
        [StringLength(100)]
        public string defaultEmailAddress { get; set; }
        public bool autoSaveEmailAddresses { get; set; }
        public int? preferredOrderType { get; set; }
        public DateTime? lastOrdered { get; set; }
        [StringLength(150)]
        public string csrReminder { get; set; }
        [StringLength(50)]
        public string sortField1 { get; set; }
        [StringLength(50)]
        public string sortField2 { get; set; }
        [StringLength(50)]
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }
        [StringLength(50)]
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }

        public DateTime? firstOrdered { get; set; } 
        public bool invoiceEachOrder { get; set; }
        public bool callerRequired { get; set; }
        public bool autoSaveCallers { get; set; }
        public bool houseAccount { get; set; }
        public int inetOrderConfirmationFormat { get; set; }
        /// <summary>
        /// defaultStampRate1, defaultStampRate2 and routeSurchargeAdjustment carry
        /// PrecisionAndScale(19, 4). rateAdjustment and the other decimals without the attribute
        /// have no such setting in this class.
        /// </summary>
        [PrecisionAndScale(19, 4)]
        public decimal? defaultStampRate1 { get; set; }
        [PrecisionAndScale(19, 4)]
        public decimal? defaultStampRate2 { get; set; }
        public int? overridePayChart { get; set; }
        public int? overrideItemPayChart { get; set; }
        public int? overrideSurchargePayChart { get; set; }
        [PrecisionAndScale(19, 4)]
        public decimal routeSurchargeAdjustment { get; set; }
        public bool applyRateAdjustToItems { get; set; }
        public bool sendChargesWithPod { get; set; }
        public bool emailPod { get; set; }
        public bool podRequired { get; set; }
        public bool vPodRequired { get; set; }
        public bool cameraRequired { get; set; }
        public bool parcelItemsEnabled { get; set; }
        public int podFormat { get; set; }
        public int popFormat { get; set; }
        public bool podFormatReq { get; set; }
        public bool popFormatReq { get; set; }
        public int statusUpdateFormat { get; set; }
        public bool orderConfirmationFormatReq { get; set; }
        public string dispatchReminder { get; set; }
        [StringLength(2000)]
        public string notes { get; set; }
        public bool allowCustomerAddressPoints { get; set; }
        public bool requireVerificationBeforeInvoice { get; set; }

        public int? preferredServiceType
        {
            get;
            set;
        }
        public bool referenceMaskWarning { get; set; }
        public bool displayReferenceList { get; set; }
        public bool validateReference { get; set; }
        public bool validateReference2 { get; set; }
        public int businessUnitId { get; set; } // We always need to know which business unit this customer is in
        public int? ensendaMerchantId { get; set; }
        public int? ensendaCourierId { get; set; }
        [StringLength(100)]
        public string ensendaUrl { get; set; }
        public bool xMobileSig { get; set; }
        [StringLength(100)]
        public string xMobileSigText { get; set; }
        public bool distanceType { get; set; }
        public int? customExportProcId { get; set; }
        [StringLength(50)]
        public string contactTitle { get; set; }
        public string driverNotes { get; set; }
        public bool signatureRequired { get; set; }
        /// <summary>
        /// Carries PrecisionAndScale(5, 2), narrower than the (19, 4) on the stamp rates.
        /// </summary>
        [PrecisionAndScale(5, 2)]
        public decimal bookedPercentage { get; set; }
        public bool requireSc { get; set; }
        [PrecisionAndScale(10,4)]
        public decimal? overrideDriverPercent { get; set; }
        [StringLength(100)]
        public string accountKey { get; set; }
        public bool requireParcelDims { get; set; }
        public bool billingGroupRequired { get; set; }
        public bool billingGroupRoutedReq { get; set; }
        [StringLength(35)]
        public string billingGroupCaption { get; set; }
        [StringLength(50)]
        public string userCaption1 { get; set; }
        [StringLength(50)]
        public string userCaption2 { get; set; }
        [StringLength(50)]
        public string userCaption3 { get; set; }
        [StringLength(50)]
        public string userCaption4 { get; set; }
        [StringLength(50)]
        public string userCaption5 { get; set; }
        [StringLength(50)]
        public string userCaption6 { get; set; }
        public bool weightRequired { get; set; }
        public bool piecesRequired { get; set; }
        public bool serviceTypeReq { get; set; }
        [StringLength(50)]
        public string serviceTypeCaption { get; set; }
        public bool referenceRequired { get; set; }
        public bool reference2Required { get; set; }
        [StringLength(35)]
        public string referenceCaption2 { get; set; }
        [StringLength(35)]
        public string referenceCaption { get; set; }
        [StringLength(50)]
        public string originCaption { get; set; }
        [StringLength(50)]
        public string destCaption { get; set; }
        [StringLength(1000)]
        public string originComments { get; set; }
        [StringLength(1000)]
        public string destComments { get; set; }
        /// <summary>
        /// Starts as an empty list from the constructor and, like the other lists, is marked
        /// isExcluded.
        /// </summary>
        [Metadata(isExcluded = true)]
        public List<CustomerEnums.CUSTOMER_STATUS_CODE> statusCodes { get; set; }
        public FileEnums.ATTACHMENT_FILE_TYPE defaultImageConversion { get; set; }
        /// <summary>
        /// Not nullable, unlike billingStatus, so an unset value is the enum's default rather than
        /// null.
        /// </summary>
        [Metadata(enumType=typeof(DriverLocationTrackingEnums.CUSTOMER_DRIVER_LOCATION_DISPLAY))]
        public DriverLocationTrackingEnums.CUSTOMER_DRIVER_LOCATION_DISPLAY driverLocationDisplayAccessibility { get; set; }
        #endregion
    }
    /// <summary>
    /// Pairs an id with a string value. The parameterless constructor gives 0 and an empty string.
    /// The other constructor stores its arguments as given, null included.
    /// </summary>
    public class StoredFieldReference : SyradexBase
    {
        public int id { get; set; }
        public string value { get; set; }

        public StoredFieldReference() 
        {
            this.id = 0;
            this.value = String.Empty;
        }

        public StoredFieldReference(int pId, string pValue) 
        {
            this.id = pId;
            this.value = pValue;
        }
    }

    /// <summary>
    /// Has no constructor, so every amount and both flags start at 0, and the strings and dates
    /// start at null. Nothing in this class sums the amounts or compares them with creditLimit.
    /// </summary>
    public class CustomerCredit : SyradexBase
    {
        public int pkid { get; set; }
        public int custId { get; set; }
        public decimal creditLimit { get; set; }
        public decimal timeFrame0To30 { get; set; }
        public decimal timeFrame31To60 { get; set; }
        public decimal timeFrame61To90 { get; set; }
        public decimal timeFrameOver90 { get; set; }
        public decimal uninvoicedOrders { get; set; }
        public decimal uninvoicedRouteStops { get; set; }
        public decimal uninvoicedContracts { get; set; }
        public byte warningFlag { get; set; }
        public byte errorFlag { get; set; }
        public DateTime? updatedWhen { get; set; }
        public string updatedBy { get; set; }
        public DateTime? importedWhen { get; set; }
        public string importedBy { get; set; }
        public decimal invoicedButNotImported { get; set; }
    }

    public class FieldSpecification : SyradexBase
    {
        public string name { get; set; }
        public bool required { get; set; }
        public int min { get; set; }
        public int max { get; set; }
        public string defaultEntry { get; set; }
        public string overrideLabel { get; set; }

        /// <summary>
        /// Starts min at 1, but the other constructor defaults min to 0, so new
        /// FieldSpecification() and new FieldSpecification(name) differ in min. Both constructors
        /// leave max at -1 and required false unless told otherwise; only this one sets required
        /// explicitly.
        /// </summary>
        public FieldSpecification() 
        {
            this.name = string.Empty;
            this.required = false;
            this.min = 1;
            this.max = -1;
            this.defaultEntry = string.Empty;
            this.overrideLabel = string.Empty;
        }

        /// <summary>
        /// The optional strings default to "" when left out, but an explicit null for Name,
        /// defaultEntry or overrideLabel is stored as null.
        /// </summary>
        public FieldSpecification(string Name, int min = 0, int max = -1, string defaultEntry = "", string overrideLabel = "")
        {
            this.name = Name;
            this.min = min;
            this.max = max;
            this.defaultEntry = defaultEntry;
            this.overrideLabel = overrideLabel;
        }
    }


    /// <summary>
    /// A plain List rather than SyradexList, so it has no Clone or DeepClone.
    /// </summary>
    public class CustomerStatusEvents : List<CustomerStatusEvent>
    {

        #region Constructors
        public CustomerStatusEvents() : base() { }

        public CustomerStatusEvents(IEnumerable<CustomerStatusEvent> events) : base(events) { }
        #endregion
    }

    public class CustomerStatusEvent : SyradexBase
    {

        #region Constructors
        public CustomerStatusEvent() : base() { }
        #endregion

        #region Properties
        public string statusCode { get; set; }
        public string statusCodeDescription { get; set; }
        public bool required { get; set; }
        #endregion
    }

    /// <summary>
    /// Carries a subset of Customer's fields, partly under other names: name instead of
    /// customerName, plus an itemRateChartId that is nullable here but not on Customer. Nothing in
    /// this class converts between the two.
    /// </summary>
    public class SimplifiedCustomer : SyradexBase
    {
        public SimplifiedCustomer() : base() { }

        public int id { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
        public int? itemRateChartId { get; set; }
        public bool displayCustomSigCaption { get; set; }
        public string customSigCaption { get; set; }
        public bool podRequired { get; set; } // A customer reference checkbox that determines whether a pod is absolutely required
        public bool signatureRequired { get; set; } // A customer reference checkbox that determines whether a signature is absolutely required
        public bool vPodRequired { get; set; }
        public bool cameraRequired { get; set; }
        public bool parcelItemsEnabled { get; set; }
        public FileEnums.ATTACHMENT_FILE_TYPE defaultImageConversion { get; set; }
    }

}
