/*
 * Reads tracking data from a single stored procedure and shapes it into a result holding a
 * delivery location and a list of scan events. The public getTracking builds a customer and
 * date-range query, checking customer access when the customer id is numeric. getViaItemID builds
 * a lookup by item id and asks for the tracking id to be filled. Both feed the private
 * getTracking, which reads the first result table. The first deliver row of the matching entity
 * type sets DeliverTo, and each row becomes a ScanEvent with an origin or destination location
 * chosen by its event type. Street lines, POD name and signature are filled only when a user id is
 * present.
 */
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class TrackingService : ITrackingService
    {
        private static string SQL_GET_TRACKING_DATA = "spWS_GetTrackingData";
        private IdbUtility db;

        public TrackingService()
        {
            db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }


        public TrackingService(IdbUtility db)
        {
            this.db = db;
        }

        public TrackingResults getTracking(User user,
                                           string startDate,
                                           string endDate,
                                           string custID,
                                           string numEntities,
                                           string entityTypes)
        {
            int customerId;
            // Customer access is checked only when custID parses as a whole number; otherwise no
            // customer check runs here.
            if (int.TryParse(custID, out customerId))
            {
                UserAccessChecks.UserCanReadCustomer(customerId, user);
            }

            string userId = user.GetIdAsString();

            // Each null argument, and a blank user id, is sent as DBNull so the stored procedure
            // receives SQL NULL for it.
            var parameters = new List<Parameter>
            {
                new Parameter("@UserID", SqlDbType.VarChar, (String.IsNullOrWhiteSpace(userId) ? DBNull.Value : (object)userId), -1),
                new Parameter("@CustId", SqlDbType.Int, (custID == null ? DBNull.Value : (object)custID)),
                new Parameter("@StartDate", SqlDbType.DateTime, (startDate == null ? DBNull.Value : (object)startDate)),
                new Parameter("@EndDate", SqlDbType.DateTime, (endDate == null ? DBNull.Value : (object)endDate)),
                new Parameter("@NumEntities", SqlDbType.Int,  (numEntities == null ? DBNull.Value : (object)numEntities)),
                new Parameter("@EntityTypes", SqlDbType.VarChar,  (entityTypes == null ? DBNull.Value : (object)entityTypes), -1)
            };
            // Date-range queries do not fill TrackingID; only item lookups do.
            return getTracking(parameters, false, userId);
        }

        public TrackingResults getViaItemID(string userID, string itemID)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@UserID",  SqlDbType.VarChar, (String.IsNullOrWhiteSpace(userID) ? DBNull.Value : (object)userID), -1),
                new Parameter("@ID",      SqlDbType.VarChar, (itemID == null ? DBNull.Value : (object)itemID), -1)
            };
            return getTracking(parameters, true, userID);
        }

        /// <summary>
        /// Runs the tracking procedure and maps its first table. The userid argument controls
        /// whether street lines, POD name and signature are included.
        /// </summary>
        private TrackingResults getTracking(List<Parameter> parameters, bool includeTrackingID, string userid)
        {
            var result = new TrackingResults();

            // The DataSet is disposed at the end of this block, so all row reading happens inside
            // it.
            using (var ds = db.FetchSP(SQL_GET_TRACKING_DATA, parameters))
            {
                var deliverTo = new TrackingDeliverTo();
                deliverTo.Location = getTrackingLocationFromDataSet(userid, ds);
                result.DeliverTo = deliverTo;
                result.ScanEvents = new List<ScanEvent>();

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    ScanEvent evnt = getScanEventFromDataRow(dr);
                    // The first row with a non-blank EntityID sets TrackingID, and later rows
                    // never overwrite it.
                    if (includeTrackingID && String.IsNullOrWhiteSpace(result.TrackingID))
                        result.TrackingID = evnt.EntityID;

                    TrackingLocation loc = new TrackingLocation();

                    // Event types were upper-cased and trimmed when read, so "Deliver " matches
                    // DELIVER. Any other type keeps an empty location.
                    switch (evnt.EventType)
                    {
                        case "RECEIVE":
                        case "LOAD":
                        case "PICKUP":
                            populateTrackingLocationWithOriginAddress(userid, loc, dr);
                            break;
                        case "DELIVER":
                            if (!String.IsNullOrWhiteSpace(userid))
                            {
                                evnt.PODName = dr["PODName"] != DBNull.Value ? dr["PODName"].ToString() : string.Empty;
                                // The signature text is re-encoded by FormatBase64 rather than
                                // passed through as stored.
                                evnt.Signature = dr["Signature"] != DBNull.Value ? FormatBase64(dr["Signature"].ToString()) : string.Empty;
                            }

                            populateTrackingLocationWithDestAddress(userid, loc, dr);
                            break;
                    }
                    evnt.Location = loc;
                    result.ScanEvents.Add(evnt);
                }
            }

            return result;
        }

        /// <summary>
        /// Encodes the string's UTF-16 little-endian bytes as Base64; for example, "A" gives the
        /// bytes 41 00 and the result "QQA=". Null or empty input returns an empty string.
        /// </summary>
        private string FormatBase64(string value)
        {
            var bytes = String.Empty;
            if (!String.IsNullOrEmpty(value))
            {
                byte[] valueBytes = Encoding.Unicode.GetBytes(value);
                bytes = Convert.ToBase64String(valueBytes);
            }
            return bytes;
        }

        private TrackingLocation getTrackingLocationFromDataSet(string userID, DataSet ds)
        {
            var retVal = new TrackingLocation();

            // Find the first deliver location
            foreach (DataRow dr in ds.Tables[0].Select("EventType='Deliver' and EntityType='Ondemand'"))
            {
                // The break keeps only the first matching row. With no match, an empty location is
                // returned rather than null.
                populateTrackingLocationWithDestAddress(userID, retVal, dr);
                break;
            }

            return retVal;
        }

        private ScanEvent getScanEventFromDataRow(DataRow dr)
        {
            var evnt = new ScanEvent();
            evnt.EntityType = dr["EntityType"] != System.DBNull.Value ? dr["EntityType"].ToString() : string.Empty;
            evnt.EntityID = dr["EntityID"] != DBNull.Value ? dr["EntityID"].ToString() : string.Empty;
            // Timestamp keeps its default when ScannedWhen is null. Otherwise the value
            // round-trips through ToString, so parsing depends on the current culture.
            if (dr["ScannedWhen"] != System.DBNull.Value)
                evnt.Timestamp = Convert.ToDateTime(dr["ScannedWhen"].ToString());
            evnt.EventType = dr["EventType"] != DBNull.Value ? dr["EventType"].ToString().ToUpper().Trim() : string.Empty;
            return evnt;
        }

        /// <summary>
        /// Street lines are copied only for a non-blank user id, while city, state and zip are
        /// always copied, with DBNull becoming an empty string.
        /// </summary>
        private void populateTrackingLocationWithDestAddress(string userID, TrackingLocation loc, DataRow dr)
        {
            if (!String.IsNullOrWhiteSpace(userID))
            {
                loc.AddressLine1 = dr["DestAddress"] != DBNull.Value ? dr["DestAddress"].ToString() : string.Empty;
                loc.AddressLine2 = dr["DestAddress2"] != DBNull.Value ? dr["DestAddress2"].ToString() : string.Empty;
            }
            loc.City = dr["DestCity"] != DBNull.Value ? dr["DestCity"].ToString() : string.Empty;
            loc.State = dr["DestState"] != DBNull.Value ? dr["DestState"].ToString() : string.Empty;
            loc.PostalCode = dr["DestZip"] != DBNull.Value ? dr["DestZip"].ToString() : string.Empty;
        }

        /// <summary>
        /// Mirrors the destination mapping for the Origin columns, with the same user-id rule for
        /// street lines.
        /// </summary>
        private void populateTrackingLocationWithOriginAddress(string userID, TrackingLocation loc, DataRow dr)
        {
            if (!String.IsNullOrWhiteSpace(userID))
            {
                loc.AddressLine1 = dr["OriginAddress"] != DBNull.Value ? dr["OriginAddress"].ToString() : string.Empty;
                loc.AddressLine2 = dr["OriginAddress2"] != DBNull.Value ? dr["OriginAddress2"].ToString() : string.Empty;
            }
            loc.City = dr["OriginCity"] != DBNull.Value ? dr["OriginCity"].ToString() : string.Empty;
            loc.State = dr["OriginState"] != DBNull.Value ? dr["OriginState"].ToString() : string.Empty;
            loc.PostalCode = dr["OriginZip"] != DBNull.Value ? dr["OriginZip"].ToString() : string.Empty;
        }
    }
}
