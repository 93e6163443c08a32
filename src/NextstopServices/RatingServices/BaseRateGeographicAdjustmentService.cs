/*
 * Produces a copy of a base rate with geographic adjustments applied. It fetches the adjustments
 * that match the parameters' rate chart, order type, origin, destination and date placed. All flat
 * amounts are summed, but only the largest percentage counts, and that percentage is taken of
 * rateDefault rather than the running rate. The largest minimum then acts as a floor. Each step
 * appends a note to both comment strings.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System;
using System.Data.SqlClient;
using System.Linq;
using LordeVan.Utilities.General;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.Utilities.Database;
using LordeVan.MiddleTier.Utilities;
using log4net;
using LordeVan.MiddleTier.Common;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.DataAccessInterfaces;

namespace LordeVan.MiddleTier.NextstopServices.RatingServices
{
    public class BaseRateGeographicAdjustmentService
    {
        private IRatingDbLayer db;

        public BaseRateGeographicAdjustmentService()
            : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        { }

        public BaseRateGeographicAdjustmentService(IdbUtility db)
            : this(new RatingDbLayer(db))
        { }

        public BaseRateGeographicAdjustmentService(IRatingDbLayer db)
        {
            this.db = db;
        }

        public BaseRate ApplyGeographicAdjustments(BaseRate baseRate,IBaseRateParameters parameters)
        {
            // The clone is the object that gets adjusted and returned, so the caller's baseRate
            // object is never reassigned here.
            BaseRate resultBaseRate = (BaseRate)baseRate.Clone();
            var geoAdjustments = db.GetRateGeographicAdjustments(parameters.rateChart, parameters.orderType, parameters.origin, parameters.destination, parameters.datePlaced);
            decimal geoMinimum = 0;
            decimal maxPercentAdjustment = 0;
            decimal combinedNonPercentAdjustment = 0;
            // With no adjustment list, the clone is returned with its rate and comments unchanged.
            if (geoAdjustments == null)
            {
                return resultBaseRate;
            }
            foreach(var adjustment in geoAdjustments)
            {
                if (adjustment.isPercent)
                {
                    // The maximum starts at 0, so a negative percentage never replaces it. A note
                    // is appended each time a new maximum is found, so the comments can list
                    // several percentages even though only the last one is applied.
                    if (adjustment.adjustment >= maxPercentAdjustment)
                    {
                        maxPercentAdjustment = adjustment.adjustment;
                        // Adjustments hold whole percents, and the P format multiplies by 100, so
                        // dividing first makes 15 display as 15%.
                        resultBaseRate.baseRateComment += string.Format("(Geo adjustment {0} {1:P})", adjustment.locationId, maxPercentAdjustment/100);
                        resultBaseRate.baseRateCommentClassic += string.Format("(Geo adjustment {0} {1:P})", adjustment.locationId, maxPercentAdjustment / 100);
                    }
                }
                else
                {
                    combinedNonPercentAdjustment += adjustment.adjustment;
                    resultBaseRate.baseRateComment += string.Format("(Geo adjustment {0} {1:C})", adjustment.locationId, adjustment.adjustment);
                    resultBaseRate.baseRateCommentClassic += string.Format("(Geo adjustment {0} {1:C})", adjustment.locationId, adjustment.adjustment);
                }
                geoMinimum = Math.Max(geoMinimum, adjustment.minimum ?? 0);
            }
            // Example: rate 100, rateDefault 80, a flat 5, percents 10 and 15, and a minimum of
            // 120. The rate becomes 105, then 105 + 80 × 0.15 = 117, and the floor then raises it
            // to 120.
            resultBaseRate.rate = resultBaseRate.rate + combinedNonPercentAdjustment;
            resultBaseRate.rate = resultBaseRate.rate + (resultBaseRate.rateDefault * (maxPercentAdjustment / 100));
            // geoMinimum starts at 0, so a negative rate is raised to 0 even when no adjustment
            // sets a minimum.
            if (geoMinimum > resultBaseRate.rate)
            {
                resultBaseRate.rate = geoMinimum;
                resultBaseRate.baseRateComment += string.Format("(Geo minimum {0:C})",geoMinimum);
                resultBaseRate.baseRateCommentClassic += string.Format("(Geo minimum {0:C})", geoMinimum);
            }
            return resultBaseRate;
        }
    }
}
