using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Web;
using LordeVan.Utilities.General.Exceptions;
using Xunit;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>Parcel lookup by barcode and parcel types per customer.</summary>
    public class ParcelTests
    {
        /// <summary>
        /// The dispatcher is elevated, so it sees every parcel and assignment under the barcode.
        /// The driver check below is measured against this.
        /// </summary>
        private static User Dispatcher() => User.CreateXdUser("area9disp", false).ElevatePrivilege();

        // A driver gets the parcels of the barcode whose parent it may read, each with its assignments,
        // and sees an exception only where the exception is shown on mobile.
        [Fact]
        public void BarcodeLookupForADriverKeepsReadableParcelsAndMobileExceptions()
        {
            var parcels = new ParcelLookupService().GetParcelsFromBarcode("CP-1", User.CreateDriverUser(4401));

            Assert.Equal(new[] { 701, 702 }, parcels.Select(p => p.id));
            Assert.Equal(TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP, parcels[0].parentType);
            Assert.Equal(801, parcels[0].assignments.Single().id);
            Assert.Null(parcels[0].assignments[0].exceptionDesc);
            Assert.Equal("Late pickup", parcels[1].assignments.Single().exceptionDesc);
            Assert.Equal(ParcelEnums.PARCEL_ASSIGNMENT_TYPE.DELIVERY, parcels[1].assignments[0].type);

            // The same barcode read by the elevated dispatcher also gives the third parcel, which
            // the driver may not read. It also shows the exception hidden from mobile ("Damaged")
            // on the first parcel's assignment.
            var all = new ParcelLookupService().GetParcelsFromBarcode("CP-1", Dispatcher());
            Assert.Equal(3, all.Count);
            Assert.Equal("Damaged", all[0].assignments[0].exceptionDesc);
        }

        // The parcel types a customer may not use are the available ones less those set for the customer
        // (a customer type without a description does not count).
        [Fact]
        public void DisallowedParcelTypesAreTheAvailableOnesNotSetForTheCustomer()
        {
            string[] disallowed = new ParcelTypeService().GetDisallowedParcelTypeIdsForCustomer(33, Dispatcher());

            // The ids come back as strings, in ascending order.
            Assert.Equal(new[] { "2", "3" }, disallowed);
        }

        [Fact]
        public void ParcelTypeForCustomerCannotBeDisallowedByADriver()
        {
            Assert.Throws<PermissionDeniedException>(() => new ParcelTypeService().DisallowParcelTypeForCustomer(33, 2, User.CreateDriverUser(4401)));
        }

        // A driver who may not change pieces/weight by scans still saves a parcel of an order whose pieces and weight
        // are as stored (2 pieces, 10 lb): nothing changes, so the update goes through with them.
        [Fact]
        public void DriverWithoutPiecesWeightPermissionSavesAnUnchangedParcel()
        {
            var parcel = new Parcel { id = 35101, parentId = 35100, pieces = 2, weight = 10 };
            // Only calls logged after this mark count, so earlier tests' upserts are ignored.
            long mark = CallLog.Mark();

            new WorkOrderParcelService().UpdateParcel(parcel, "d35100", User.CreateDriverUser(35001));

            // The trailing space keeps "@Pieces=2" from matching a longer number such as 20.
            Assert.Contains("@Weight=10 @Pieces=2 ", CallLog.Since(mark, "spWS_UpsertParcel").Single());
        }
    }
}
