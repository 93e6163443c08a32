using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.Utilities.General.Exceptions;
using Xunit;
using ZXing;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>Signatures, attachments and S3, address barcodes and public tracking.</summary>
    public class DocumentTests
    {
        /// <summary>
        /// The dispatcher every test acts as, built anew on each call.
        /// </summary>
        private static User Dispatcher() => User.CreateXdUser("area9disp", false).ElevatePrivilege();

        // Scan events get the origin or destination by event type; street lines and POD only for a known user.
        [Fact]
        public void TrackingByItemShowsEventsWithTheirAddressesAndHidesStreetsFromAnonymous()
        {
            var service = new TrackingService();

            // A known user sees street lines and proof of delivery.
            TrackingResults known = service.getViaItemID("cust77", "TRK-881");
            Assert.Equal("TRK-881", known.TrackingID);
            // The pickup event carries the origin address and the delivery event the destination.
            Assert.Equal(new[] { "PICKUP", "DELIVER" }, known.ScanEvents.Select(e => e.EventType));
            Assert.Equal("12 Mill Rd", known.ScanEvents[0].Location.AddressLine1);
            Assert.Equal("Dayton", known.ScanEvents[0].Location.City);
            Assert.Equal("400 Pine St", known.ScanEvents[1].Location.AddressLine1);
            Assert.Equal("R. Alvarez", known.ScanEvents[1].PODName);
            // The tracking signature is base64 of the SVG's UTF-16 bytes, while the signature
            // service returns UTF-8.
            Assert.Equal(Convert.ToBase64String(Encoding.Unicode.GetBytes("<svg>sig</svg>")), known.ScanEvents[1].Signature);
            Assert.Equal("Columbus", known.DeliverTo.Location.City);

            // With no user, the POD name and street lines are null but the postal code is still
            // given.
            TrackingResults anonymous = service.getViaItemID(null, "TRK-881");
            Assert.Null(anonymous.ScanEvents[1].PODName);
            Assert.Null(anonymous.ScanEvents[0].Location.AddressLine1);
            Assert.Equal("43215", anonymous.ScanEvents[1].Location.PostalCode);
        }

        // Signatures of several route stops, returned base64 of their SVG text.
        [Fact]
        public void SignaturesOfRouteStopsAreReturnedAsBase64Svg()
        {
            // Id 501 is asked for twice but comes back once, in the order of first appearance.
            var signatures = new SignatureService().GetSignatures(TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP, new List<decimal> { 501, 502, 501 }, Dispatcher());

            Assert.Equal(new[] { 501m, 502m }, signatures.Select(s => s.parentId));
            Assert.Equal("<svg><path d='M5 5 L9 1'/></svg>", Encoding.UTF8.GetString(Convert.FromBase64String(signatures[1].base64EncodedSignature)));
            Assert.All(signatures, s => Assert.Equal(TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP, s.type));
        }

        [Fact]
        public void SignatureOfAnotherFileTypeIsRefused()
        {
            // File type 7 is one the service refuses.
            var signature = new Signature { parentId = 501, type = TopLevelEnums.TYPE_SELECTOR.ROUTE_STOP, base64EncodedSignature = "PHN2Zy8+", fileType = (FileEnums.SIGNATURE_FILE_TYPE)7 };

            Assert.Throws<DataValidationException>(() => new SignatureService().UpsertSignature(signature, Dispatcher()));
        }

        // An attachment goes to S3 (the profile has keys) under its parent's path and comes back from there.
        [Fact]
        public void AttachmentIsStoredInS3AndReadBack()
        {
            byte[] content = Encoding.UTF8.GetBytes("delivered to rear door, signed by R. Alvarez");
            var attachment = new Attachment
            {
                parentDocType = FileEnums.PARENT_DOC_TYPE.ORDER, parentDocID = 12, fileName = "pod.txt",
                fileCategory = FileEnums.FILE_CATEGORY.POD_IMAGE, base64EncodedData = Convert.ToBase64String(content)
            };
            var service = new FileService();

            int id = service.UpsertAttachment(attachment, Dispatcher());

            string stored = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "S3", "lordevan-attachments", "XDispatch", "Attachments", "0", "12", "pod.txt");
            Assert.Equal(content, File.ReadAllBytes(stored));
            Attachment read = service.GetAttachment(id, Dispatcher());
            Assert.Equal(3101, id);
            Assert.Equal(content, Convert.FromBase64String(read.base64EncodedData));
        }

        [Fact]
        public void AttachmentLargerThanTheProfileAllowsIsRefused()
        {
            var attachment = new Attachment
            {
                parentDocType = FileEnums.PARENT_DOC_TYPE.ROUTE_STOP, parentDocID = 12, fileName = "big.txt",
                base64EncodedData = Convert.ToBase64String(new byte[800 * 1024])
            };

            var ex = Assert.Throws<DataValidationException>(() => new FileService().UpsertAttachment(attachment, Dispatcher()));
            Assert.Contains("1 MB", ex.Message);
        }

        // The barcode of an XD address point decodes back to the point's code.
        [Fact]
        public void AddressBarcodeDecodesToTheAddressPointCode()
        {
            string base64 = new BarcodeService().GetAddressBarcode(7, Dispatcher());

            // The base64 holds an image that Bitmap can read.
            using (var bitmap = new Bitmap(new MemoryStream(Convert.FromBase64String(base64))))
            {
                // Only CODE_128 is tried, and TryHarder makes the reader search the whole image.
                var result = new BarcodeReader { Options = { PossibleFormats = new[] { BarcodeFormat.CODE_128 }, TryHarder = true } }.Decode(bitmap);
                // The expected text depends on the global profile's customer id, so it is read
                // rather than hard-coded.
                string custId = new ProfileService().GetGlobalProfile(true).custId;
                Assert.NotNull(result);
                // The form is "X-", the customer id, "-L-", then address point 7.
                Assert.Equal("X-" + custId + "-L-7", result.Text);
            }
        }

        [Fact]
        public void AddressBarcodeIsRefusedToADriver()
        {
            Assert.Throws<PermissionDeniedException>(() => new BarcodeService().GetAddressBarcode(7, User.CreateDriverUser(4401)));
        }
    
        // A 'pieces' label of order 81001 (3 pieces, no parcels) is one label a piece, numbered "n of 3",
        // rendered by the ActiveReports service from the Rapidship label layout.
        [Fact]
        public void PiecesShippingLabelPdfHasALabelForEachPieceOfTheOrder()
        {
            var renderer = ReportStandIns.ActiveReports;
            var service = new ShippingLabelService();

            ShippingLabelInfo label = service.GetShippingLabel(Dispatcher(), 6, "area9disp");
            string pdf = Encoding.ASCII.GetString(service.GenerateShippingLabelPdf(label, 81001, Dispatcher(), usePieceCount: true));

            Assert.StartsWith("%PDF", pdf);
            // Each piece is one PDF text line, "(...) Tj", numbered "n of 3".
            Assert.Contains("(81001 Mill Lane Bakery 10002 1 of 3) Tj T*\n(81001 Mill Lane Bakery 10002 2 of 3) Tj T*\n(81001 Mill Lane Bakery 10002 3 of 3) Tj", pdf);
            // Split returns one more piece than there are separators, so minus one counts exactly
            // three text lines.
            Assert.Equal(3, pdf.Split(new[] { ") Tj T*" }, StringSplitOptions.None).Length - 1);   // one line a piece, none more
            // No label line is made for order 101.
            Assert.DoesNotContain("(101 ", pdf);
        }

        [Fact]
        public void PiecesShippingLabelOfAnOrderWithParcelsIsRefused()
        {
            var service = new ShippingLabelService();
            ShippingLabelInfo label = service.GetShippingLabel(Dispatcher(), 6, "area9disp");

            // Order 81002 has parcels, so a pieces label is refused for it.
            var e = Assert.Throws<DataValidationException>(() => service.GenerateShippingLabelPdf(label, 81002, Dispatcher(), usePieceCount: true));
            Assert.Equal(ShippingLabelService.PIECES_SHIPPING_LABEL_PARCELS_ON_ORDER_ERR, e.Message);
        }
    
        // An image search returns the found ids' images with their pictures (not the other images) and the
        // total count of matches the search reports.
        [Fact]
        public void ImageSearchReturnsTheFoundImagesWithTheirPictures()
        {
            // Page 1 of size 2: three matches, but only two images come back.
            PaginatedImages page = new ImageService().Get(Dispatcher(), 1, 2, searchText: "logo");

            Assert.Equal(3, page.totalCount);
            Assert.Equal(new[] { 601, 602 }, page.images.Select(i => i.id));
            Assert.Equal(new[] { "Logo small", "Logo large" }, page.images.Select(i => i.description));
            // Thirteen bytes are read from offset 1 of the stored picture.
            Assert.Equal("PNG-602-large", Encoding.ASCII.GetString(page.images[1].picture, 1, 13));
            // Image 699 is not stored.
            Assert.Throws<EntityDoesNotExistException>(() => new ImageService().Get(699, Dispatcher()));
        }
    }
}
