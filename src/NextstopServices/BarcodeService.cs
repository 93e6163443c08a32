using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;


namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Builds Code 128 location barcodes as JPEG bytes, either returned as Base64 or emailed as an
    /// attachment.
    /// </summary>
    public class BarcodeService : IBarcodeService
    {

        private IdbUtility db;

        public BarcodeService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// Uses the configured connection string; the other constructor accepts any IdbUtility.
        /// </summary>
        public BarcodeService()
            : this(new LordeVan.Utilities.General.dbUtility(LordeVan.MiddleTier.BusinessLogic.BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        /// <summary>
        /// isInetAddress picks between an Inet Address and an Xd AddressPoint; inetUserId is only
        /// used on the Inet path. A null user throws before any lookup.
        /// </summary>
        public string GetAddressBarcode(int addressId, User user, bool isInetAddress = false, string inetUserId = null)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            // No address object is passed here, so the helper loads the address itself.
            byte[] barcode = isInetAddress ? GetInetAddressBarcodeAsByteArray(addressId, user, null, inetUserId)
                                                : GetXdAddressBarcodeAsByteArray(addressId, user);

            return Convert.ToBase64String(barcode);
        }

        /// <summary>
        /// The address is loaded once here and handed to the barcode builder, so it is not fetched
        /// a second time. emailInfo, its emails list and user must all be non-null.
        /// </summary>
        public void BuildAndSendLocationBarcodeAsEmail(int addressId, InetEmail emailInfo, User user, bool isInetAddress = false, string inetUserId = null)
        {
            ValidationUtility.ValidateArgumentNonNull(emailInfo, "InetEmail");
            ValidationUtility.ValidatePropertyNonNull(emailInfo.emails, "emails");
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            IAddressService addressService = new AddressService();

            string addressName = String.Empty;
            byte[] barcode;

            if (isInetAddress)
            {
                // fetch Address's details for our email subject and body 
                Address address = addressService.GetAddress(user, addressId, inetUserId);
                // A null name leaves addressName empty, giving a subject of " Location Barcode"
                // and a file name of "_Location_Barcode.jpg".
                addressName = address.name ?? addressName;

                // build the barcode as a byte array
                barcode = GetInetAddressBarcodeAsByteArray(addressId, user, address, inetUserId);
            }
            else
            {
                // fetch AddressPoint's details for our email subject and body 
                AddressPoint addressPoint = addressService.GetXdAddressPointById(addressId, user);
                addressName = addressPoint.name ?? addressName;

                // build the barcode as a byte array
                barcode = GetXdAddressBarcodeAsByteArray(addressId, user, addressPoint);
            }

            SendLocationBarcodeAsEmail(emailInfo, addressName, barcode, user);
        }

        /// <summary>
        /// Get an Xd Address's barcode as a Byte Array
        /// </summary>
        /// <param name="addressId">The ID of the Xd Address whose barcode you wish to get</param>
        /// <param name="user">The user object</param>
        /// <param name="xdAddress">(OPTIONAL) an existing instance of the Xd Address</param>
        /// <returns>Barcode as a byte array</returns>
        private byte[] GetXdAddressBarcodeAsByteArray(int addressId, User user, AddressPoint xdAddress = null)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            AddressPoint addressPoint = xdAddress;
            if (addressPoint == null)
            {
                IAddressService addressService = new AddressService();
                addressPoint = addressService.GetXdAddressPointById(addressId, user);
            }

            IProfileService profileService = new ProfileService();
            GlobalProfile globalProfile = profileService.GetGlobalProfile(true);

            // Encoded content, e.g. custId 42 and addressId 7 give "X-42-L-7"; "L" here and "I" in
            // the Inet version keep the two address kinds from colliding on the same ID.
            string barcode = "X-" + globalProfile.custId + "-L-" + addressId.ToString();
            // The space is added even when address2 is empty; the renderer trims each line, so no
            // trailing space is drawn.
            string concatAddress = addressPoint.address + " " + addressPoint.address2;
            string cityStateZip = addressPoint.city + ", " + addressPoint.state + " " + addressPoint.zip;

            return BuildBarcode(addressPoint.name, concatAddress, cityStateZip, barcode);
        }

        /// <summary>
        /// Get an Inet Address's barcode as a Byte Array
        /// </summary>
        /// <param name="addressId">The ID of the Inet Address whose barcode you wish to get</param>
        /// <param name="user">The user object</param>
        /// <param name="inetAddress">(OPTIONAL) an existing instance of the Inet Address</param>
        /// <param name="inetUserId">(Required for Admin) the ID of the external user</param>
        /// <returns>Barcode as a byte array</returns>
        private byte[] GetInetAddressBarcodeAsByteArray(int addressId, User user, Address inetAddress = null, string inetUserId = null)
        {
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            Address address = inetAddress;
            if (address == null)
            {
                IAddressService addressService = new AddressService();
                address = addressService.GetAddress(user, addressId, inetUserId);
            }

            IProfileService profileService = new ProfileService();
            GlobalProfile globalProfile = profileService.GetGlobalProfile(true);

            // Same layout as the Xd barcode but with "-I-", e.g. "X-42-I-7".
            string barcode = "X-" + globalProfile.custId + "-I-" + addressId.ToString();
            string concatAddress = address.address1 + " " + address.address2;
            string cityStateZip = address.city + ", " + address.state + " " + address.zip;

            return BuildBarcode(address.name, concatAddress, cityStateZip, barcode);
        }



        /// <summary>
        /// Send an email with a barcode attachment to user/users
        /// </summary>
        /// <param name="emailInfo">Email information: subject, bod, list of emails</param>
        /// <param name="addressName">name of the address for which we're sending a barcode</param>
        /// <param name="barcode">the barcode to send</param>
        /// <param name="user">user who made request</param>
        private void SendLocationBarcodeAsEmail(InetEmail emailInfo, string addressName, byte[] barcode, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(barcode, "barcode");
            ValidationUtility.ValidateArgumentNonNull(user, "user");

            // A non-empty subject or body from the caller wins; otherwise default text is built
            // from the address name and the sender.
            string subject = !emailInfo.subject.IsNullOrEmpty() ? emailInfo.subject : (addressName + " Location Barcode");
            string body = !emailInfo.body.IsNullOrEmpty() ? emailInfo.body : (user.GetCreatedByUpdatedByString() + " has sent you a location barcode for " + addressName + ". If you have any questions, please contact your carrier.");
            string fileName = addressName + "_Location_Barcode.jpg";

            IMessageService messageSvc = new MessageService();

            // Sends one email per recipient, each with the same attachment; an empty list sends
            // nothing.
            foreach (string email in emailInfo.emails)
            {
                messageSvc.createOutgoingEmail(user.GetCreatedByUpdatedByString(), email, subject, body, "", "", barcode, fileName);
            }
        }

        /// <summary>
        /// Build a barcode with some extra information as a byte array
        /// </summary>
        /// <param name="addressName">name of the address</param>
        /// <param name="concatAddress">concatenated version of the address1 and 2</param>
        /// <param name="cityStateZip">concatenated version of city, state and zip</param>
        /// <param name="barcode">barcode string which will go into barcode image</param>
        /// <returns>barcode image as byte array</returns>
        private byte[] BuildBarcode(string addressName, string concatAddress, string cityStateZip, string barcode)
        {
            // Width, height and margin are in pixels; the renderer can make the final image wider
            // and taller to fit the text lines.
            IBarcodeWriter<Bitmap> barcodeWriter = new BarcodeWriter
            {
                Format = BarcodeFormat.CODE_128,
                Options = new EncodingOptions
                {
                    Width = 150,
                    Height = 50,
                    Margin = 12
                },
                Renderer = new BitmapRendererWithExtraText(new[] { addressName, concatAddress, cityStateZip })
            };

            // The bitmap is disposed once the JPEG bytes have been copied out.
            using (Bitmap bmp = barcodeWriter.Write(barcode))
            {
                MemoryStream ms = new MemoryStream();
                bmp.Save(ms, ImageFormat.Jpeg);
                ms.Position = 0;
                // ToArray copies the whole buffer no matter where Position is.
                return ms.ToArray();
            }
        }
    }
}
