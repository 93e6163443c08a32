using System.Collections.Generic;
using System.Linq;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.Utilities.General.Extensions;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;

namespace LordeVan.MiddleTier.Utilities
{
    public static class ParcelItemUtility
    {
        public const string PARCEL_TYPE_INVALID_FMT = "Parcel Type {0} is not allowed, or does not exist";
        public const string PARCEL_ITEM_INVALID_FMT = "Parcel Item {0} does not exist";
        public const string REQUIRED_ITEM_NOT_FOUND_FMT = "Parcel Type {0} is missing one or more required parcel items. Missing item id(s): {1}";
        public const string DISABLED_ITEM_IN_USE_FMT = "Parcel Type {0} is using an invalid item: {1}";
        public const string NO_ITEM_PERMISSIONS_FOR_USER = "The user '{0}' does not have permission to add parcel items";

        /// <summary>
        /// Utility function re-arranges the active item lists in a degenerate fashion to create a list for each parcel type
        /// </summary>
        public static Dictionary<byte, SimplifiedParcelItems> GetActiveItemParcelTypeHash( User user )
        {
            ValidationUtility.ValidateArgumentNonNull( user, "user" );
            // The read permission check runs before any items are loaded.
            UserAccessChecks.UserCanReadParcelItems( user );

            IParcelItemService _parcelItemService = new ParcelItemService();

            var result = new Dictionary<byte, SimplifiedParcelItems>();

            ParcelItems parcelItems = _parcelItemService.Get( user );

            foreach( var pt in parcelItems )
            {
                if( ( pt.applicableParcelTypes.IsNullOrEmpty() == true ) || ( pt.isActive == false ) ) {
                    continue;
                }

                foreach( var ptId in pt.applicableParcelTypes ) {
                    if( !result.ContainsKey( ptId ) )
                        result.Add( ptId, new SimplifiedParcelItems() );

                    SimplifiedParcelItem pi = new SimplifiedParcelItem() {
                        id = pt.id,
                        description = pt.description,
                        enforcement = pt.enforcement ?? Enums.ParcelEnums.DATA_ENFORCEMENT_OPTIONS.OPTIONAL
                    };

                    result[ptId].Add( pi );
                }
            }
            return result;
        }

        /// <summary>
        /// Validates the parcel type and item id(s) attached to the OD/RS and customer
        /// </summary>
        /// <param name="parentId">the id of the stop/order</param>
        /// <param name="isOnDemand">if the parent is an OD</param>
        public static void ValidateParcelTypesAndItems( decimal parentId, bool isOnDemand, User user )
        {
            ValidationUtility.ValidateArgumentNonNull( user, "user" );
            IParcelLookupService _parcelLookupService = new ParcelLookupService();
            ICustomerService _customerService = new CustomerService();
            IParcelItemService _parcelItemService = new ParcelItemService();
            IParcelTypeService _parcelTypeService = new ParcelTypeService();

            //load everything we need
            Parcels parcels = isOnDemand ? _parcelLookupService.GetParcelsFromOrders( new List<decimal?> { parentId }, user, true ) : _parcelLookupService.GetParcelsFromRouteStops( new List<int> { (int)parentId }, user, true );
            SimplifiedCustomer customer = isOnDemand ? _customerService.GetCustomerByOrderId( parentId, user ) : _customerService.GetCustomerByStopId( (int)parentId, user );

            //if pallet pro-w support isn't on then we need to make sure the parcels don't get into the database
            if( !customer.parcelItemsEnabled )
                ValidateNoItemsExistOnOrder( parcels, user );

            Dictionary<byte, SimplifiedParcelItems> custParcelItems = _parcelItemService.GetParcelTypeItemsForCustomer( customer.id, user );

            //Get our customr'e parcel types so we can test that later on
            List<byte> custAllowedParcelTypeIds = _parcelTypeService.GetCustomerParcelTypes( customer.id ).Select( x => x.id ).ToList();

            //no big deal if the list is null, that just mean's we should be able to ignore
            parcels?.ForEach( x =>
            {
                // Parcels without a type skip all checks, including the item checks.
                if( !x.type.HasValue )
                    return; //we will validate the parceltype being in the list somewhere else

                //validate customer can utilize this parcel type
                if( !user.IsXdUser && !custAllowedParcelTypeIds.Contains( x.type.Value ) )
                    throw new DataValidationException( string.Format( PARCEL_TYPE_INVALID_FMT, x.type ) );

                // These lists are rebuilt for each parcel. A required item satisfied on one parcel
                // does not count for another.
                List<int> parcelTypeReqItems = new List<int>();
                List<int> parcelTypeDisabledItems = new List<int>();

                if( custParcelItems.ContainsKey( x.type.Value ) ) {
                    //populate a list of required and disabled items for this parcel type
                    custParcelItems[x.type.Value].ForEach( pt =>
                    {
                        // Enforcement values other than REQUIRED and DISABLED add no rule.
                        switch( pt.enforcement ) {
                            case Enums.ParcelEnums.DATA_ENFORCEMENT_OPTIONS.REQUIRED:
                                parcelTypeReqItems.Add( pt.id );
                                break;
                            case Enums.ParcelEnums.DATA_ENFORCEMENT_OPTIONS.DISABLED:
                                parcelTypeDisabledItems.Add( pt.id );
                                break;
                        }
                    } );
                }

                //go through all of the parcel items if attached
                if( x.assignments != null ) {
                    foreach( var assignment in x.assignments ) {
                        assignment.items?.ForEach( a =>
                        {
                            //this parcel type doesn't allow any items
                            if( !custParcelItems.ContainsKey( x.type.Value ))
                                throw new DataValidationException( string.Format( PARCEL_ITEM_INVALID_FMT, a.parcelItemId ) );

                            //these items should not be present on the assignment if this parcel type ... occurs
                            if( parcelTypeDisabledItems.Contains( a.parcelItemId ))
                                throw new DataValidationException( string.Format( DISABLED_ITEM_IN_USE_FMT, x.type, a.parcelItemId ) );

                            //just in case the pallet pro sets alll attribs as required plus in the enumeration order we attach.
                            if( parcelTypeReqItems.Contains( a.parcelItemId ) )
                                parcelTypeReqItems.Remove( a.parcelItemId );
                        } );
                    }
                }

                //this parcel type enforces required items to save the order but those weren't present
                if( parcelTypeReqItems.Count > 0 )
                    throw new DataValidationException( string.Format( REQUIRED_ITEM_NOT_FOUND_FMT, x.type, string.Join( ",", parcelTypeReqItems ) ) );
            } );//for each parcel
        }//ValidateParcelType

        /// <summary>
        /// A method for validating that all of the parcels have no spoofed parcel items or parcel item data
        /// when the parcel items are not supported on the Order/Stop.
        /// </summary>
        /// <param name="parcels">Reference</param>
        /// <param name="user">Reference</param>
        private static void ValidateNoItemsExistOnOrder( Parcels parcels, User user )
        {
            parcels?.ForEach( x =>
            {
                // An assignment with an empty or null item list is allowed. Only an actual item
                // triggers the error.
                if( x.assignments != null && x.assignments.Any( assign => assign.items != null && assign.items.Count > 0 ) )
                {
                    throw new PermissionDeniedException( string.Format(NO_ITEM_PERMISSIONS_FOR_USER, user.GetIdAsString() ) );
                }
            });
        }
    }//ParcelItemUtility
}//namespace LordeVan.MiddleTier.Utilities
