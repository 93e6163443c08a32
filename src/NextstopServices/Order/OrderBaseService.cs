/*
 * Converts order data in both directions for an abstract base that order services derive from.
 * GetFromDbRow reads one DataRow column by column into a new instance of any OrderBase subtype.
 * GetSqlParameters goes the other way: it turns an order plus the acting user into typed, sized
 * SqlParameter objects named after the same columns. The two mappings are not mirror images, since
 * several columns are read but never sent back and one parameter (@Requestor) has no matching
 * column. Both methods are protected and virtual, so derived services call them and may override
 * them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.NextstopServices.Order {

    /// <summary>
    /// The class holds no fields, so each method works only from its arguments and the helpers it
    /// calls. Callers therefore need no set-up step and no particular order of calls.
    /// </summary>
    public abstract class OrderBaseService {
        /// <summary>
        /// Create a Order model object from the row of a table
        /// </summary>
        /// <param name="row">row from table</param>
        /// <returns>Order model object</returns>
        protected virtual T GetFromDbRow<T>(DataRow row) where T : OrderBase, new() {
            // Building the order needs T to have a parameterless constructor, which the new()
            // constraint guarantees. The origin and destination blocks have no "new", so C#
            // assigns into the objects T's constructor already created; if either is null, this
            // throws NullReferenceException. ParcelType uses "new" and replaces whatever the
            // constructor set. Only OrderID, CustID, OrderType, DispatchFlag and SettlementStatus
            // are unwrapped with .Value; the other reads are assigned as GetFromDB returns them.
            // Country and validation reads pass US and NOT_VALIDATED as a second argument to
            // GetByIndex. Status and weekday reads pass none.
            var order = new T {
                id = row.GetFromDB<decimal>("OrderID").Value,
                custId = row.GetFromDB<int>("CustID").Value,
                status = EnumUtility.GetByIndex<OrderEnums.ORDER_STATUS>(row.GetFromDB<byte>("Status")),
                caller = row.GetFromDB("Caller"),
                customerBillingGroup = row.GetFromDB("CustomerBillingGroup"),
                csr = row.GetFromDB("CSR"),
                orderDate = row.GetFromDB<DateTime>("OrderDate"),
                readyTimeFrom = row.GetFromDB<DateTime>("ReadyTimeFrom"),
                readyTimeTo = row.GetFromDB<DateTime>("ReadyTimeTo"),
                dueTimeFrom = row.GetFromDB<DateTime>("DueTimeFrom"),
                dueTimeTo = row.GetFromDB<DateTime>("DueTimeTo"),
                reference1 = row.GetFromDB("Reference1"),
                reference2 = row.GetFromDB("Reference2"),
                pieces = row.GetFromDB<int>("pieces"),

                origin = {
                    name = row.GetFromDB("OriginName"),
                    id = row.GetFromDB<int>("OriginInetAddressPoint"),
                    address1 = row.GetFromDB("OriginAddress"),
                    address2 = row.GetFromDB("OriginAddress2"),
                    city = row.GetFromDB("OriginCity"),
                    state = row.GetFromDB("OriginState"),
                    dbZip = row.GetFromDB("OriginZip"),
                    dbPlus4 = row.GetFromDB("OriginPlus4"),
                    country = EnumUtility.GetByIndex(row.GetFromDB<byte>("OriginCountry"), AddressEnums.COUNTRY_CODE.US),
                    phone = row.GetFromDB("OriginPhone"),
                    originComments = row.GetFromDB("OriginComments"),
                    validated = EnumUtility.GetByIndex(row.GetFromDB<byte>("OriginValidated"), AddressEnums.ADDRESS_VALIDATION.NOT_VALIDATED),
                    lat = row.GetFromDB<decimal>("OriginLat"),
                    lon = row.GetFromDB<decimal>("OriginLon")
                },

                destination = {
                    id = row.GetFromDB<int>("DestInetAddressPoint"),
                    name = row.GetFromDB("DestName"),
                    address1 = row.GetFromDB("DestAddress"),
                    address2 = row.GetFromDB("DestAddress2"),
                    city = row.GetFromDB("DestCity"),
                    state = row.GetFromDB("DestState"),
                    dbZip = row.GetFromDB("DestZip"),
                    dbPlus4 = row.GetFromDB("DestPlus4"),
                    country = EnumUtility.GetByIndex(row.GetFromDB<byte>("DestCountry"), AddressEnums.COUNTRY_CODE.US),
                    phone = row.GetFromDB("DestPhone"),
                    destComments = row.GetFromDB("DestComments"),
                    validated = EnumUtility.GetByIndex(row.GetFromDB<byte>("DestValidated"), AddressEnums.ADDRESS_VALIDATION.NOT_VALIDATED),
                    lat = row.GetFromDB<decimal>("DestLat"),
                    lon = row.GetFromDB<decimal>("DestLon")
                },

                parcelLength = row.GetFromDB<short>("ParcelLength"),
                parcelWidth = row.GetFromDB<short>("ParcelWidth"),
                parcelHeight = row.GetFromDB<short>("ParcelHeight"),
                weight = row.GetFromDB<int>("Weight"),
                orderType = row.GetFromDB<int>("OrderType").Value,
                specialInst = row.GetFromDB("SpecialInst"),
                distance = row.GetFromDB<double>("Distance"),
                contract = row.GetFromDB<int>("Contract"),
                routeStop = row.GetFromDB("RouteStop"),
                isParent = row.GetFromDB<bool>("IsParent",false),
                emailPod = row.GetFromDB("EmailPod"),
                workstation = row.GetFromDB("Workstation"),
                tag = row.GetFromDB("Tag"),

                readyToDay = EnumUtility.GetByIndex<OrderEnums.ORDER_WEEKDAY>(row.GetFromDB<byte>("ReadyToDay")),
                dueFromDay = EnumUtility.GetByIndex<OrderEnums.ORDER_WEEKDAY>(row.GetFromDB<byte>("DueFromDay")),
                dueToDay = EnumUtility.GetByIndex<OrderEnums.ORDER_WEEKDAY>(row.GetFromDB<byte>("DueToDay")),

                createdBy = row.GetFromDB("CreatedBy"),
                createdWhen = row.GetFromDB<DateTime>("CreatedWhen"),
                updatedBy = row.GetFromDB("UpdatedBy"),
                updatedWhen = row.GetFromDB<DateTime>("UpdatedWhen"),
                ccxml = row.GetFromDB("CCXML"),
                rateLockedBy = row.GetFromDB("RateLockedBy"),
                settlementStatus = EnumUtility.GetByIndex<OrderEnums.SETTLEMENT_STATUS>(row.GetFromDB<byte>("SettlementStatus")).Value,
                emailPodChecked = row.GetFromDB<bool>("EmailPODChecked", false),
                emailPopChecked = row.GetFromDB<bool>("EmailPOPChecked", false),
                emailOrderConfirmationChecked = row.GetFromDB<bool>("EmailOrderConfirmationChecked", false),

                serviceType = row.GetFromDB<int>("ServiceType"),
                driverPayLockedBy = row.GetFromDB("DriverPayLockedBy"),
                dispatchFlag = row.GetFromDB<byte>("DispatchFlag").Value,

                bol = row.GetFromDB("BOL"),
                masterBol = row.GetFromDB("MasterBOL"),
                manifest1 = row.GetFromDB("Manifest1"),
                manifest2 = row.GetFromDB("Manifest2"),
                manifest3 = row.GetFromDB("Manifest3"),
                ensendaDeliveryIdentifier = row.GetFromDB("EnsendaDeliveryIdentifier"),
                ensendaDeliveryLegIdentifier = row.GetFromDB("EnsendaDeliveryLegIdentifier"),
                inetUserId = row.GetFromDB("InetUserID"),

                orderCount = row.GetFromDB<byte>("OrderCount"),

                barcode2d = row.GetFromDB("Barcode2D"),
                creditCardToken = row.GetFromDB("CreditCardToken"),
                creditCardTokenDate = row.GetFromDB<DateTime>("CreditCardTokenDate"),
                creditCardType = row.GetFromDB<int>("CreditCardType"),

                rowVersion = row.GetFromDB<byte[]>("RowVersion",null),


                parcelType = new ParcelType {
                    id = row.GetFromDB<byte>("ParcelType",0)
                }
            };

            // The returned object also carries id, the created and updated audit columns, the
            // credit card token fields and rowVersion. GetSqlParameters never sends any of these
            // back. A round trip through both methods therefore cannot change them, and a caller
            // that needs them in a procedure call must add them itself.
            return order;
        }

        /// <summary>
        /// Get the SQL parameters from a order the insert and update procedures.
        /// </summary>
        /// <param name="order">Order model</param>
        /// <param name="user"></param>
        /// <returns>List of SQL parameters</returns>
        protected virtual List<SqlParameter> GetSqlParameters<T>(T order, User user) where T : OrderBase {

            // Each string parameter is declared with a fixed size, such as 50 for most VarChar
            // columns, 1000 for comments, 2000 for special instructions and 2700 for the 2D
            // barcode. State, zip and plus-4 are Char of 2, 5 and 4, so these sizes must match the
            // procedure's declarations. Latitude and longitude use Decimal with precision 9 and
            // scale 6, which leaves three digits before the point. For example, -122.419416 fits,
            // while any magnitude of 1000 or more does not. The five time fields are
            // SmallDateTime, which SQL Server stores only to the minute, so seconds do not survive
            // a save and reload. The name parameters come from GetAddress1AsNameIfNullOrEmpty
            // rather than straight from the name field.
            var sqlParameters = new List<SqlParameter> {
                SqlParameterHelper.createSqlParameter("@CustID", SqlDbType.Int, order.custId),
                SqlParameterHelper.createSqlParameter("@Status", SqlDbType.TinyInt, order.status),
                SqlParameterHelper.createSqlParameter("@Caller", SqlDbType.VarChar, order.caller, 50),
                SqlParameterHelper.createSqlParameter("@CustomerBillingGroup", SqlDbType.VarChar,
                    order.customerBillingGroup, 50),
                SqlParameterHelper.createSqlParameter("@CSR", SqlDbType.VarChar, order.csr, 50),
                SqlParameterHelper.createSqlParameter("@OrderDate", SqlDbType.SmallDateTime, order.orderDate),
                SqlParameterHelper.createSqlParameter("@ReadyTimeFrom", SqlDbType.SmallDateTime, order.readyTimeFrom),
                SqlParameterHelper.createSqlParameter("@ReadyTimeTo", SqlDbType.SmallDateTime, order.readyTimeTo),
                SqlParameterHelper.createSqlParameter("@DueTimeFrom", SqlDbType.SmallDateTime, order.dueTimeFrom),
                SqlParameterHelper.createSqlParameter("@DueTimeTo", SqlDbType.SmallDateTime, order.dueTimeTo),
                SqlParameterHelper.createSqlParameter("@Reference1", SqlDbType.VarChar, order.reference1, 50),
                SqlParameterHelper.createSqlParameter("@Reference2", SqlDbType.VarChar, order.reference2, 50),

                SqlParameterHelper.createSqlParameter("@OriginInetAddressPoint", SqlDbType.Int, order.origin.id),
                SqlParameterHelper.createSqlParameter("@OriginName", SqlDbType.VarChar,
                    order.origin.GetAddress1AsNameIfNullOrEmpty(), 50),
                SqlParameterHelper.createSqlParameter("@OriginAddress", SqlDbType.VarChar, order.origin.address1, 50),
                SqlParameterHelper.createSqlParameter("@OriginAddress2", SqlDbType.VarChar, order.origin.address2, 50),
                SqlParameterHelper.createSqlParameter("@OriginCity", SqlDbType.VarChar, order.origin.city, 50),
                SqlParameterHelper.createSqlParameter("@OriginState", SqlDbType.Char, order.origin.state, 2),
                SqlParameterHelper.createSqlParameter("@OriginZip", SqlDbType.Char, order.origin.dbZip, 5),
                SqlParameterHelper.createSqlParameter("@OriginPlus4", SqlDbType.Char, order.origin.dbPlus4, 4),
                SqlParameterHelper.createSqlParameter("@OriginCountry", SqlDbType.TinyInt, order.origin.country),
                SqlParameterHelper.createSqlParameter("@OriginPhone", SqlDbType.VarChar, order.origin.phone, 50),
                SqlParameterHelper.createSqlParameter("@OriginComments", SqlDbType.VarChar, order.origin.originComments, 1000),
                SqlParameterHelper.createSqlParameter("@OriginValidated", SqlDbType.TinyInt, order.origin.validated),
                SqlParameterHelper.createSqlParameter("@OriginLat", SqlDbType.Decimal, order.origin.lat, 9, 6),
                SqlParameterHelper.createSqlParameter("@OriginLon", SqlDbType.Decimal, order.origin.lon, 9, 6),

                SqlParameterHelper.createSqlParameter("@DestInetAddressPoint", SqlDbType.Int, order.destination.id),
                SqlParameterHelper.createSqlParameter("@DestName", SqlDbType.VarChar,
                    order.destination.GetAddress1AsNameIfNullOrEmpty(), 50),
                SqlParameterHelper.createSqlParameter("@DestAddress", SqlDbType.VarChar, order.destination.address1, 50),
                SqlParameterHelper.createSqlParameter("@DestAddress2", SqlDbType.VarChar, order.destination.address2, 50),
                SqlParameterHelper.createSqlParameter("@DestCity", SqlDbType.VarChar, order.destination.city, 50),
                SqlParameterHelper.createSqlParameter("@DestState", SqlDbType.Char, order.destination.state, 2),
                SqlParameterHelper.createSqlParameter("@DestZip", SqlDbType.Char, order.destination.dbZip, 5),
                SqlParameterHelper.createSqlParameter("@DestPlus4", SqlDbType.Char, order.destination.dbPlus4, 4),
                SqlParameterHelper.createSqlParameter("@DestCountry", SqlDbType.TinyInt, order.destination.country),
                SqlParameterHelper.createSqlParameter("@DestPhone", SqlDbType.VarChar, order.destination.phone, 50),
                SqlParameterHelper.createSqlParameter("@DestComments", SqlDbType.VarChar, order.destination.destComments, 1000),
                SqlParameterHelper.createSqlParameter("@DestValidated", SqlDbType.TinyInt, order.destination.validated),
                SqlParameterHelper.createSqlParameter("@DestLat", SqlDbType.Decimal, order.destination.lat, 9, 6),
                SqlParameterHelper.createSqlParameter("@DestLon", SqlDbType.Decimal, order.destination.lon, 9, 6),

                SqlParameterHelper.createSqlParameter("@Pieces", SqlDbType.Int, order.pieces),
                SqlParameterHelper.createSqlParameter("@ParcelType", SqlDbType.TinyInt, order.parcelType.id),
                SqlParameterHelper.createSqlParameter("@ParcelLength", SqlDbType.SmallInt, order.parcelLength),
                SqlParameterHelper.createSqlParameter("@ParcelWidth", SqlDbType.SmallInt, order.parcelWidth),
                SqlParameterHelper.createSqlParameter("@ParcelHeight", SqlDbType.SmallInt, order.parcelHeight),
                SqlParameterHelper.createSqlParameter("@Weight", SqlDbType.Int, order.weight),
                SqlParameterHelper.createSqlParameter("@OrderType", SqlDbType.Int, order.orderType),
                SqlParameterHelper.createSqlParameter("@SpecialInst", SqlDbType.VarChar, order.specialInst, 2000),
                SqlParameterHelper.createSqlParameter("@Distance", SqlDbType.Float, order.distance),
                SqlParameterHelper.createSqlParameter("@Contract", SqlDbType.Int, order.contract),
                SqlParameterHelper.createSqlParameter("@RouteStop", SqlDbType.VarChar, order.routeStop, 50),
                SqlParameterHelper.createSqlParameter("@IsParent", SqlDbType.Bit, order.isParent),
                SqlParameterHelper.createSqlParameter("@EmailPod", SqlDbType.VarChar, order.emailPod, 1200),
                SqlParameterHelper.createSqlParameter("@Workstation", SqlDbType.VarChar, order.workstation, 50),
                SqlParameterHelper.createSqlParameter("@Tag", SqlDbType.VarChar, order.tag, 50),

                SqlParameterHelper.createSqlParameter("@ReadyToDay", SqlDbType.TinyInt, order.readyToDay),
                SqlParameterHelper.createSqlParameter("@DueFromDay", SqlDbType.TinyInt, order.dueFromDay),
                SqlParameterHelper.createSqlParameter("@DueToDay", SqlDbType.TinyInt, order.dueToDay),
                SqlParameterHelper.createSqlParameter("@CCXML", SqlDbType.VarChar, order.ccxml, 500),
                SqlParameterHelper.createSqlParameter("@RateLockedBy", SqlDbType.VarChar, order.rateLockedBy, 50),
                SqlParameterHelper.createSqlParameter("@SettlementStatus", SqlDbType.TinyInt, order.settlementStatus),
                SqlParameterHelper.createSqlParameter("@EmailPODChecked", SqlDbType.Bit, order.emailPodChecked),
                SqlParameterHelper.createSqlParameter("@EmailPOPChecked", SqlDbType.Bit, order.emailPopChecked),
                SqlParameterHelper.createSqlParameter("@EmailOrderConfirmationChecked", SqlDbType.Bit, order.emailOrderConfirmationChecked),
                SqlParameterHelper.createSqlParameter("@ServiceType", SqlDbType.Int, order.serviceType),
                SqlParameterHelper.createSqlParameter("@DriverPayLockedBy", SqlDbType.VarChar, order.driverPayLockedBy, 50),
                SqlParameterHelper.createSqlParameter("@DispatchFlag", SqlDbType.TinyInt, order.dispatchFlag),

                SqlParameterHelper.createSqlParameter("@BOL", SqlDbType.VarChar, order.bol, 50),
                SqlParameterHelper.createSqlParameter("@MasterBOL", SqlDbType.VarChar, order.masterBol, 50),
                SqlParameterHelper.createSqlParameter("@Manifest1", SqlDbType.VarChar, order.manifest1, 50),
                SqlParameterHelper.createSqlParameter("@Manifest2", SqlDbType.VarChar, order.manifest2, 50),
                SqlParameterHelper.createSqlParameter("@Manifest3", SqlDbType.VarChar, order.manifest3, 50),
                SqlParameterHelper.createSqlParameter("@EnsendaDeliveryIdentifier", SqlDbType.VarChar, order.ensendaDeliveryIdentifier, 50),
                SqlParameterHelper.createSqlParameter("@EnsendaDeliveryLegIdentifier", SqlDbType.VarChar, order.ensendaDeliveryLegIdentifier, 50),
                SqlParameterHelper.createSqlParameter("@InetUserID", SqlDbType.VarChar, order.inetUserId, 50),

                //Package Count
                SqlParameterHelper.createSqlParameter("@OrderCount", SqlDbType.TinyInt, order.orderCount),

                //Barcode 2D
                SqlParameterHelper.createSqlParameter("@Barcode2D", SqlDbType.VarChar, order.barcode2d, 2700),

                // This is used to associate the audit log entries to the correct user.
                SqlParameterHelper.createSqlParameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50)
            };

            // The list has no @OrderID, @RowVersion, @CreatedBy or @UpdatedBy entry. The acting
            // user reaches the procedure only through @Requestor. Building the list dereferences
            // order.origin, order.destination, order.parcelType and user, so a null in any of them
            // throws before a list is returned.
            return sqlParameters;
        }

    }
}
