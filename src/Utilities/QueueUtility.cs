/*
 * Queues a status-alert job for an order by serializing a StatusAlert to JSON and passing it, with
 * the order id, to the spWS_InsertQueue stored procedure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.Utilities {
    public static class QueueUtility {
        #region Queue Stored Procedures
        private const string SP_INSERT_QUEUE = "spWS_InsertQueue";
        #endregion Queue Store Procedures

        #region Database Setup
        /// <summary>
        /// One static connection helper, built from the business-logic connection string when the
        /// class is first used, is shared by every call.
        /// </summary>
        private static IdbUtility db = new dbUtility( BusinessLogicHelperMethods.GetConnectionString() );
        #endregion Database Setup

        public static void InsertQueue(decimal? orderId, string offHoursEmail, QueueEnums.ACTION_TYPES actionType, string configType, QueueEnums.ENTITY_TYPES entityType) {
            // The validated id becomes both the procedure's key parameter and, as a string, the
            // alert's entity id.
            var orderIdResult = ValidationUtility.GetOrderIdValueOrThrowException(orderId);

            var dispatchMessageUtility = new StatusAlert();
            dispatchMessageUtility.actionType = actionType;
            dispatchMessageUtility.emailAddress = offHoursEmail;
            dispatchMessageUtility.entityType = entityType;
            dispatchMessageUtility.entityId = orderIdResult.ToString();

            var JSONData = dispatchMessageUtility.ToJSON();

            // The ActionType parameter is always SEND_STATUS_ALERT; the actionType argument
            // travels only inside the JSON. BeginProcessingTime is the current local time sent as
            // SqlDbType.Date, and ConfigType has size 15.
            var PARMS = new List<Parameter> {
                            new Parameter("@OrderRouteStopsPKID",SqlDbType.Decimal,orderIdResult),
                            new Parameter("@ActionType",SqlDbType.Int,GeneralUtility.ActionTypes.SEND_STATUS_ALERT),
                            new Parameter("@BeginProcessingTime",SqlDbType.Date,DateTime.Now),
                            new Parameter("@Data",SqlDbType.VarChar,JSONData),
                            new Parameter("@ConfigType",SqlDbType.VarChar,configType,15)
                        };
            db.FetchSP(SP_INSERT_QUEUE, PARMS);
        }
    }
}
