/*
 * Lists the shipping labels a user may use, builds the label data table for an order, renders it
 * to PDF and emails it. GetShippingLabels checks read permission and converts the report list from
 * the report database layer. GetShippingLabel picks one entry from that list by a remapped
 * procedure id. GetShippingLabelDataTable loads the order's label rows and, when the procedure
 * resolves to the default stored procedure, either expands one row per piece or fills ParcelOutOf
 * from Pieces. GenerateShippingLabelPdf merges that table with the report layout, and
 * EmailShippingLabelPdf chains lookup, generation and message creation; the injected dbLayer is
 * the only shared state.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.NextstopServices.Proxies;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class ShippingLabelService : IShippingLabelService
    {
        #region TraceSource & Log4Net Logging
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(ShippingLabelService));
        private static log4net.ILog log
        {
            get { return _log; }
        }
        #endregion

        // Errors
        public const string SHIPPING_LABEL_NOT_FOUND = "Shipping Label Id '{0}' not found for user '{1}'";
        public const string PIECES_SHIPPING_LABEL_NO_PIECES_ON_ORDER_ERR = "'Pieces' shipping labels cannot be created for orders containing 0 pieces";
        public const string PIECES_SHIPPING_LABEL_PARCELS_ON_ORDER_ERR = "'Pieces' shipping labels cannot be created for orders containing parcels";
        public const string PIECES_LABEL_ONLY_ALLOWED_FOR_DEFAULT_SP_ERR = "'Pieces' shipping labels can only be created for orders that are using the default label procedure";
        public const string REPORT_NOT_FOUND_ERR = "There are no items to generate report from";

        /// <summary>
        /// Every report listing, label data query and layout lookup goes through this, so the
        /// constructor chosen decides which database is read.
        /// </summary>
        private IReportDbLayer dbLayer;

        // Default SP
        public const string DEFAULT_SP_TO_GET_SHIPPING_LABEL_DATA = "spWS_GetOrderShippingLabelRapidShip";

        public ShippingLabelService()
        {
            dbLayer = new ReportDbLayer();
        }

        public ShippingLabelService(IdbUtility db)
        {
            dbLayer = new ReportDbLayer(db);
        }

        public ShippingLabelService(IReportDbLayer dbLayer)
        {
            this.dbLayer = dbLayer;
        }

        /// <summary>
        /// Flattens the info list into rows marked as not local, keeping its order; a null lookup
        /// result yields null rather than an empty list.
        /// </summary>
        public List<ShippingLabelRow> getShippingLabels(User user, string userName, bool includeDefaults = true)
        {
            var info = GetShippingLabels(user, userName, includeDefaults, ShipmentEnums.REPORT_TYPE.SHIPPING_LABEL);
            if (info == null) 
                return null;

            var retVal = new List<ShippingLabelRow>();
            foreach (var r in info)
            {
                retVal.Add(new ShippingLabelRow
                {
                    Description = r.description,
                    ProcedureID = r.procedureId,
                    ReportID = r.reportId,
                    IsLocal = false
                });
            }

            return retVal;
        }

        public ShippingLabelInfos GetShippingLabels(User user, string userName, bool includeDefaults = true, ShipmentEnums.REPORT_TYPE reportType = ShipmentEnums.REPORT_TYPE.SHIPPING_LABEL)
        {
            // The permission check runs before any database access, so a refused user never
            // triggers the report query.
            UserAccessChecks.CanReadShippingLabels(user);
            return ConversionMethods.ToShippingLabelInfo((List<ReportInfo>)dbLayer.GetReports(userName, reportType, includeDefaults));
        }

        public ShippingLabelInfo GetShippingLabel(User user, int procedureId, string userName, ShipmentEnums.REPORT_TYPE reportType = ShipmentEnums.REPORT_TYPE.SHIPPING_LABEL)
        {
            var labelId = procedureId;
            ShippingLabelInfos reports = GetShippingLabels(user, userName, true, reportType);
            // The remap runs before the search, and the not-found message reports the mapped id;
            // for example, a caller passing 3 searches for -25 and sees -25 in the error.
            labelId = MapXInternetShippingLabels(labelId);
            var label = reports?.FirstOrDefault(r => r != null &&
                                                     r.procedureId == labelId);
            // A label missing from this user's list is reported as a permission failure rather
            // than as not found.
            if (label == null) 
                throw new PermissionDeniedException(string.Format(SHIPPING_LABEL_NOT_FOUND, labelId, userName));

            return new ShippingLabelInfo(label.description, label.procedureId, label.reportId, label.isDefault);
        }

        /// <summary>
        /// Loads the label rows for one order and adjusts the ParcelOutOf column; usePieceCount
        /// chooses between expanding to one row per piece and filling ParcelOutOf from Pieces.
        /// </summary>
        private DataTable GetShippingLabelDataTable(string orderId, string procedureId, bool usePieceCount = false, ShipmentEnums.REPORT_TYPE reportType = ShipmentEnums.REPORT_TYPE.SHIPPING_LABEL)
        {
            // DEFAULT_SP_TO_GET_SHIPPING_LABEL_DATA is passed along with the procedure id, and the
            // order id is sent as the single OrderID parameter.
            var table = dbLayer.GetReportDataTable(procedureId, DEFAULT_SP_TO_GET_SHIPPING_LABEL_DATA, reportType, "OrderID".PairWith(orderId));

            // Throwing on an empty result here guarantees that Rows[0], used below, exists.
            if (table == null || table.Rows == null || table.Rows.Count == 0)
                throw new EntityDoesNotExistException(REPORT_NOT_FOUND_ERR);

            // Piece expansion and the ParcelOutOf fill apply only when the procedure resolves to
            // the default stored procedure.
            string sqlRunStoredProcedure = dbLayer.GetSqlFromStoredProcedure(procedureId, reportType);
            if (usePieceCount) 
            {
                if (sqlRunStoredProcedure == DEFAULT_SP_TO_GET_SHIPPING_LABEL_DATA)
                {
                    // Pieces is read from the first row only; null or zero pieces cannot produce
                    // piece labels.
                    int? pieces = table.Rows[0].GetFromDB<int>("Pieces");
                    if (pieces == null || pieces == 0)
                        throw new DataValidationException(PIECES_SHIPPING_LABEL_NO_PIECES_ON_ORDER_ERR);

                    // A first row that already carries ParcelOutOf means the order has parcels,
                    // which piece labels do not allow.
                    if (!string.IsNullOrWhiteSpace(table.Rows[0].GetFromDB("ParcelOutOf"))) 
                        throw new DataValidationException(PIECES_SHIPPING_LABEL_PARCELS_ON_ORDER_ERR);

                    var counter = 0;
                    // With a single-row result and Pieces = 3, row 0 becomes "1 of 3", and two
                    // copies are added and set to "2 of 3" and "3 of 3".
                    while (counter < pieces)
                    {
                        if (counter > 0)
                        {
                            // The copy is added before Rows[counter] is indexed, so that index
                            // exists when it is written.
                            var row = table.NewRow();
                            row.ItemArray = table.Rows[0].ItemArray;
                            table.Rows.Add(row);
                        }

                        int parcelNum = counter + 1;
                        table.Rows[counter]["ParcelOutOf"] = parcelNum.ToString() + " of " + pieces.ToString();
                        counter++;
                    }
                }
                else 
                {
                    throw new DataValidationException(PIECES_LABEL_ONLY_ALLOWED_FOR_DEFAULT_SP_ERR);
                }
            }
            else
            {
                if (sqlRunStoredProcedure == DEFAULT_SP_TO_GET_SHIPPING_LABEL_DATA)
                {
                    // Without piece counting, a blank ParcelOutOf takes the Pieces value (for
                    // example 4). If Pieces is null, the column is left blank.
                    if (string.IsNullOrWhiteSpace(table.Rows[0].GetFromDB("ParcelOutOf")))
                    {
                        // set the value equal to Pieces
                        var pieces = table.Rows[0].GetFromDB<int>("Pieces");
                        if (pieces != null)
                        {
                            table.Rows[0]["ParcelOutOf"] = pieces;
                        }
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Builds the table with the default report type and no piece expansion, then converts it
        /// to recordset bytes through the ActiveReports proxy; no permission check runs on this
        /// path.
        /// </summary>
        public byte[] GetShippingLabelByteArray(string orderId, string procedureId)
        {
            DataTable table = GetShippingLabelDataTable(orderId, procedureId);
            IActiveReportsServiceProxy proxy = new ActiveReportsServiceProxy();
            return proxy.RecordsetByteFromDataTable(table);
        }

        public byte[] GenerateShippingLabelPdf(ShippingLabelInfo shippingLabelInfo, decimal? orderId, User user, bool usePieceCount = false, ShipmentEnums.REPORT_TYPE reportType = ShipmentEnums.REPORT_TYPE.SHIPPING_LABEL)
        {
            // The order id is validated and the user's read access to the order is checked before
            // any label data is fetched.
            var validOrderId = ValidationUtility.GetOrderIdValueOrThrowException(orderId);

            UserAccessChecks.UserCanReadOrder(validOrderId, user, true, false);

            var table = GetShippingLabelDataTable(validOrderId.ToString(), shippingLabelInfo.procedureId.ToString(), usePieceCount, reportType);

            // The layout is fetched by reportId while the data came from procedureId, both taken
            // from the same ShippingLabelInfo.
            var rpx = dbLayer.GetRpx(shippingLabelInfo.reportId);
            IActiveReportsServiceProxy proxy = new ActiveReportsServiceProxy();
            return proxy.GenerateRpxReportPdf(table, rpx);
        }

        public void EmailShippingLabelPdf(decimal? orderId, int procedureId, InetEmail email, User user, bool usePieceCount = false)
        {
            var orderIdVal = ValidationUtility.GetOrderIdValueOrThrowException(orderId);
            ValidationUtility.ValidateArgumentNonNull(email, "email");
            ValidationUtility.ValidatePropertyNonNull(email.subject, "email subject");
            ValidationUtility.ValidatePropertyNonNull(email.body, "email body");
            ValidationUtility.ValidateCollectionPropertyNonNullNonEmpty(email.emails, "email address(es)");

            UserAccessChecks.CanReadShippingLabels(user);

            IMessageService msgSvc = new MessageService();

            var emailAndFriendlyName = ShippingLabelUtility.GetReturnEmailAndFriendlyName(orderIdVal, user);
            // Fills the [OrderID] and [FriendlyName] placeholders; with order 12345, "Label for
            // [OrderID]" becomes "Label for 12345".
            Func<string, string> ReplaceKeysWithActualValues = (input) =>
            {
                return input.Replace("[OrderID]", orderIdVal.ToString()).Replace("[FriendlyName]", emailAndFriendlyName.Item2);
            };
            var subject = ReplaceKeysWithActualValues(email.subject);
            var body = ReplaceKeysWithActualValues(email.body);

            // The same report type drives both the label lookup and the PDF generation, so both
            // use one report family.
            ShipmentEnums.REPORT_TYPE reportType = user.IsXdUser ? ShipmentEnums.REPORT_TYPE.CloudExpressUserShippingLabel : ShipmentEnums.REPORT_TYPE.ExpressUserShippingLabel;
            // The user's own id string is the user name for the label lookup, so only labels
            // listed for this user, defaults included, can be sent.
            byte[] attachment = GenerateShippingLabelPdf(GetShippingLabel(user, procedureId, user.GetIdAsString(), reportType), orderIdVal, user, usePieceCount, reportType);

            // One outgoing email is created per address, and each shares the same subject, body
            // and PDF bytes generated once above.
            email.emails.ForEach(msg =>
            {
                msgSvc.createOutgoingEmail(emailAndFriendlyName.Item2, msg, subject, body, "", emailAndFriendlyName.Item1, attachment, "shippingLabel.pdf");
            });
        }

        /// <summary>
        /// Maps procedure ids 1 and 3 to -25 and 2 to -24; any other id is returned unchanged.
        /// </summary>
        private int MapXInternetShippingLabels(int procedureId)
        {
            int x = procedureId;
            switch (x)
            {
                case 1:
                case 3:
                    x = -25;
                    break;
                case 2:
                    x = -24;
                    break;
            }
            return x;
        }
    }
}
