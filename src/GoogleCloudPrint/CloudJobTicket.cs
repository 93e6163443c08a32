using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace LordeVan.MiddleTier.GoogleCloudPrint
{
    /// <summary>
    /// https://developers.google.com/cloud-print/docs/cjt#print
    /// </summary>
    [DataContract]
    public class CloudJobTicket
    {
        /// <summary>
        /// Always print <value>1.0</value>
        /// </summary>
        [DataMember(Order = 1)]
        [Description("Version")]
        public string version { get; set; }

        /// <summary>
        /// Holds the print ticket for the job <see cref="GoogleCloudPrint.PrintTicket"/>
        /// </summary>
        [DataMember(Order = 2)]
        [Description("Print ticket")]
        public PrintTicket print { get; set; }
    }

    /// <summary>
    /// With [DataContract] only [DataMember] properties are written, in the given Order. Members
    /// marked EmitDefaultValue = false are left out while null, so unset options never reach the
    /// ticket JSON.
    /// </summary>
    [DataContract]
    public class PrintTicket
    {
        /// <summary>
        /// Printer-specific capabilities that do not have analogs in the standardized ticket vocabulary
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 1)]
        [Description("List of vendor-specific print features")]
        public List<VendorTicketItem> vendor_ticket_item { get; set; }

        /// <summary>
        /// Color printing option
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 2)]
        [Description("Color information")]
        public ColorTicketItem color { get; set; }

        /// <summary>
        /// Duplex printing option
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 3)]
        [Description("Duplex information")]
        public DuplexTicketItem duplex { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 4)]
        [Description("Page orientation information")]
        public PageOrientationTicketItem page_orientation { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 5)]
        [Description("Copies information")]
        public CopiesTicketItem copies { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 6)]
        [Description("Margin information")]
        public MarginsTicketItem margins { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 7)]
        [Description("DPI information")]
        public DpiTicketItem dpi { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 8)]
        [Description("Fit to Page information")]
        public FitToPageTicketItem fit_to_page { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 9)]
        [Description("Page range information")]
        public PageRangeTicketItem page_range { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 10)]
        [Description("Media size information")]
        public MediaSizeTicketItem media_size { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 11)]
        [Description("Collation information")]
        public CollateTicketItem collate { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 12)]
        [Description("Reverse order information")]
        public ReverseOrderTicketItem reverse_order { get; set; }

        /// <summary>
        /// Parses a PrinterCapabilities into a PrintTicket, with optional defaults
        /// </summary>
        /// <param name="capabilities"></param>
        /// <param name="margins"></param>
        /// <param name="dpi"></param>
        /// <param name="ftp"></param>
        /// <param name="range"></param>
        /// <param name="reverse"></param>
        /// <returns></returns>
        public static PrintTicket FromPrinterCapabilitiesWithDefaults(PrinterCapabilities capabilities, MarginsTicketItem margins = null, DpiTicketItem dpi = null, FitToPageTicketItem ftp = null, PageRangeTicketItem range = null, ReverseOrderTicketItem reverse = null)
        {
            // Margins default to 1 inch (25400 microns) on every side and dpi to 300 x 300 when
            // not supplied. fit_to_page and reverse_order stay null, and so are omitted, unless
            // passed. With null capabilities only margins, dpi, page_range and those two are set.
            PrintTicket ticket = new PrintTicket();
            ticket.margins = margins ?? new MarginsTicketItem();
            ticket.dpi = dpi ?? new DpiTicketItem();
            ticket.fit_to_page = ftp;
            ticket.reverse_order = reverse;
            // A null range, a null interval list and an empty list all count as zero. Each is
            // replaced by one interval with start 1 and end omitted, which covers every page.
            if ((range?.interval?.Count ?? 0) == 0)
            {
                range = new PageRangeTicketItem();
                range.interval = new List<PageRangeInterval>();
                range.interval.Add(new PageRangeInterval());
            }
            ticket.page_range = range;
            if (capabilities != null)
            {
                //Get available printer capabilities
                if(capabilities.vendor_capability != null)
                {
                    // Every vendor capability is echoed back, using its display_name as the
                    // selected value.
                    ticket.vendor_ticket_item = new List<VendorTicketItem>();
                    foreach (var item in capabilities.vendor_capability)
                        ticket.vendor_ticket_item.Add(VendorTicketItem.FromVendorCapability(item));
                }
                // Color is always present once capabilities exist, as an empty item when the
                // printer lists no color option. Duplex, by contrast, stays null in that case.
                ticket.color = new ColorTicketItem();
                var defaultColor = GetDefaultOption(capabilities.color?.option);
                if (defaultColor != null)
                    ticket.color = ColorTicketItem.FromColorOption(defaultColor);
                var defaultDuplex = GetDefaultOption(capabilities.duplex?.option);
                if (defaultDuplex != null)
                    ticket.duplex = new DuplexTicketItem(defaultDuplex.type);
                ticket.page_orientation = new PageOrientationTicketItem();
                var defaultOrient = GetDefaultOption(capabilities.page_orientation?.option);
                if (defaultOrient != null)
                    ticket.page_orientation = new PageOrientationTicketItem(defaultOrient.type);
                // Copies are fixed at 1 here; callers wanting more must overwrite this after the
                // call.
                ticket.copies = new CopiesTicketItem(1);
                ticket.media_size = new MediaSizeTicketItem();
                var defaultMediaSize = GetDefaultOption(capabilities.media_size?.option);
                if (defaultMediaSize != null)
                    ticket.media_size = MediaSizeTicketItem.FromMediaSizeOption(defaultMediaSize);
                // A missing collate capability gives collate = false. Because EmitDefaultValue is
                // true, it is still written.
                ticket.collate = new CollateTicketItem(capabilities.collate?.is_default ?? false);
            }
            return ticket;
        }

        /// <summary>
        /// Returns null for a null or empty list. Otherwise returns the first option flagged
        /// is_default, or the first option when none is flagged.
        /// </summary>
        private static T GetDefaultOption<T>(List<T> options) where T : PrinterCapabilityOption
        {
            if (options == null || options.Count == 0)
                return null;
            T option = options.FirstOrDefault(o => o.is_default);
            if (option == null)
                return options[0];
            return option;
        }
    }

    [DataContract]
    public class VendorTicketItem
    {
        public VendorTicketItem() { }

        /// <summary>
        /// ID of the vendor-specific capability
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [Description("Id of the vendor-specific capability")]
        public string id { get; set; }

        /// <summary>
        /// Name of the value to select for the capability
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [Description("Value for the vendor-specific capability")]
        public string value { get; set; }

        /// <summary>
        /// A null capability gives an item with id and value both null, which serializes as an
        /// empty object.
        /// </summary>
        public static VendorTicketItem FromVendorCapability(Vendor_Capability capability)
        {
            VendorTicketItem item = new VendorTicketItem();
            if(capability != null)
            {
                item.id = capability.id;
                item.value = capability.display_name;
            }
            return item;
        }
    }

    [DataContract]
    public class ColorTicketItem
    {
        public ColorTicketItem() { }

        /// <summary>
        /// ID to use for this color setting
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [Description("Color selection vendor id")]
        public string vendor_id { get; set; }

        /// <summary>
        /// Color type
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [Description("Color selection type")]
        public string type { get; set; }

        public static ColorTicketItem FromColorOption(ColorOption option)
        {
            ColorTicketItem item = new ColorTicketItem();
            if(option != null)
            {
                item.type = option.type;
                item.vendor_id = option.vendor_id;
            }
            return item;
        }
    }

    [DataContract]
    public class DuplexTicketItem
    {
        public DuplexTicketItem() { }

        public DuplexTicketItem(string type)
        {
            this.type = type;
        }

        /// <summary>
        /// Duplex printing option
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [Description("Duplex type")]
        public string type { get; set; }
    }

    [DataContract]
    public class PageOrientationTicketItem
    {
        public PageOrientationTicketItem() { }

        public PageOrientationTicketItem(string type)
        {
            this.type = type;
        }

        /// <summary>
        /// Orientation type
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [Description("Page orientation type")]
        public string type { get; set; }
    }

    [DataContract]
    public class CopiesTicketItem
    {
        public CopiesTicketItem()
        {
        }

        public CopiesTicketItem(int copies)
        {
            // Zero or negative counts are clamped to 1: 0 gives 1 and 3 stays 3. The parameterless
            // constructor keeps the initializer value of 1.
            this.copies = copies <= 0 ? 1 : copies;
        }

        /// <summary>
        /// Number of copies to print - defaults to 1
        /// </summary>
        [DataMember(EmitDefaultValue = true)]
        [Description("Number of copies - defaults to 1")]
        public int copies { get; set; } = 1;
    }

    [DataContract]
    public class MarginsTicketItem
    {
        public MarginsTicketItem()
        {
        }

        /// <summary>
        /// Truncates toward zero through InchesToMicrons: 0.25 in gives 6350 on all four sides.
        /// </summary>
        public MarginsTicketItem(decimal singleMargin)
        {
            int microns = PrintConversionUtility.InchesToMicrons(singleMargin);
            top_microns = microns;
            right_microns = microns;
            bottom_microns = microns;
            left_microns = microns;
        }

        /// <summary>
        /// xMargin sets left and right, and yMargin sets top and bottom. For example (0.5, 0.25)
        /// gives left/right 12700 and top/bottom 6350.
        /// </summary>
        public MarginsTicketItem(decimal xMargin, decimal yMargin)
        {
            int mySideMicrons = PrintConversionUtility.InchesToMicrons(yMargin);
            int xSideMicrons = PrintConversionUtility.InchesToMicrons(xMargin);
            top_microns = mySideMicrons;
            right_microns = xSideMicrons;
            bottom_microns = mySideMicrons;
            left_microns = xSideMicrons;
        }

        /// <summary>
        /// Top margin in microns - defaults to the equivalent of 1 inch
        /// </summary>
        [DataMember(EmitDefaultValue = true)]
        [Description("Top microns - defaults to the equivalent of 1 inch")]
        public int top_microns { get; set; } = 25400;

        /// <summary>
        /// Right  margin in microns - defaults to the equivalent of 1 inch
        /// </summary>
        [DataMember(EmitDefaultValue = true)]
        [Description("Right microns - defaults to the equivalent of 1 inch")]
        public int right_microns { get; set; } = 25400;

        /// <summary>
        /// Bottom  margin in microns - defaults to the equivalent of 1 inch
        /// </summary>
        [DataMember(EmitDefaultValue = true)]
        [Description("Bottom microns - defaults to the equivalent of 1 inch")]
        public int bottom_microns { get; set; } = 25400;

        /// <summary>
        /// Left  margin in microns - defaults to the equivalent of 1 inch
        /// </summary>
        [DataMember(EmitDefaultValue = true)]
        [Description("Left microns - defaults to the equivalent of 1 inch")]
        public int left_microns { get; set; } = 25400;
    }

    [DataContract]
    public class DpiTicketItem
    {
        public DpiTicketItem() { }

        /// <summary>
        /// A null or empty vendorId leaves vendor_id null, so it is omitted from the ticket.
        /// </summary>
        public DpiTicketItem(int xDpi, int yDpi, string vendorId = null)
        {
            horizontal_dpi = xDpi;
            vertical_dpi = yDpi;
            if (!string.IsNullOrEmpty(vendorId))
                vendor_id = vendorId;
        }

        /// <summary>
        /// Horizontal DPI, defaults to 300
        /// </summary>
        [DataMember(EmitDefaultValue = true)]
        [Description("Horizontal DPI - defaults to 300")]
        public int horizontal_dpi { get; set; } = 300;

        /// <summary>
        /// Vertical DPI, defaults to 300
        /// </summary>
        [DataMember(EmitDefaultValue = true)]
        [Description("Vertical DPI - defaults to 300")]
        public int vertical_dpi { get; set; } = 300;

        /// <summary>
        /// ID vendor for dpi options
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [Description("Vendor specific ID for this DPI setting")]
        public string vendor_id { get; set; }

        /// <summary>
        /// Doubles the value: 150 lpi gives 300 dpi.
        /// </summary>
        public static int DpiFromLpi(int lpi) => lpi * 2;
    }

    [DataContract]
    public class FitToPageTicketItem
    {
        public FitToPageTicketItem() { }

        /// <summary>
        /// Type of fit to page options
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [Description("Fit to page type")]
        public string type { get; set; }
    }

    [DataContract]
    public class PageRangeTicketItem
    {
        public PageRangeTicketItem() { }

        /// <summary>
        /// Interval of pages to include in the print job
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [Description("Page range interval")]
        public List<PageRangeInterval> interval { get; set; }
    }

    /// <summary>
    /// end = 0 is the int default and is omitted under EmitDefaultValue = false, leaving the
    /// interval open-ended from start.
    /// </summary>
    [DataContract]
    public class PageRangeInterval
    {
        public PageRangeInterval() { }

        /// <summary>
        /// First page of the interval, one-based - defaults to 1
        /// </summary>
        [DataMember(EmitDefaultValue = true)]
        [Description("Beginning page of the interval")]
        public int start { get; set; } = 1;

        /// <summary>
        /// Last page of the interval, one-based - left out when 0
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [Description("Ending page of the interval - if left out, all available pages after start will be included")]
        public int end { get; set; }
    }

    [DataContract]
    public class MediaSizeTicketItem
    {
        public MediaSizeTicketItem() { }

        /// <summary>
        /// Inches are converted with truncation, so a 4 x 6 in label gives 101600 x 152400 microns.
        /// </summary>
        public MediaSizeTicketItem(decimal width, decimal height, bool isContinuousFeed, string vendorId)
        {
            width_microns = PrintConversionUtility.InchesToMicrons(width);
            height_microns = PrintConversionUtility.InchesToMicrons(height);
            is_continuous_feed = isContinuousFeed;
            vendor_id = vendorId;
        }

        /// <summary>
        /// Width of the page, in microns - defaults to the equivalent of 8.5 inches
        /// </summary>
        [DataMember(EmitDefaultValue = true)]
        [Description("Width microns - defaults to the equivalent of 8.5 inches")]
        public int width_microns { get; set; } = 215900;

        /// <summary>
        /// Height of the page, in microns - defaults to the equivalent of 11 inches
        /// </summary>
        [DataMember(EmitDefaultValue = true)]
        [Description("Height microns - defaults to the equivalent of 11 inches")]
        public int height_microns { get; set; } = 279400;

        /// <summary>
        /// Whether the page is continuous feed - defaults to false
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [Description("Whether this is continuous feed")]
        public bool is_continuous_feed { get; set; }

        /// <summary>
        /// Vendor-specific ID for the media
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [Description("Vendor specific ID for this media size")]
        public string vendor_id { get; set; }

        /// <summary>
        /// is_continuous_feed is not copied from the option and stays false. A null option keeps
        /// the letter-size defaults of 215900 x 279400.
        /// </summary>
        public static MediaSizeTicketItem FromMediaSizeOption(MediaSizeOption option)
        {
            MediaSizeTicketItem item = new MediaSizeTicketItem();
            if (option != null)
            {
                item.height_microns = option.height_microns;
                item.vendor_id = option.vendor_id;
                item.width_microns = option.width_microns;
            }
            return item;
        }
    }

    [DataContract]
    public class CollateTicketItem
    {
        public CollateTicketItem() { }

        public CollateTicketItem(bool collate)
        {
            this.collate = collate;
        }

        /// <summary>
        /// Whether to collate the printed copies, used only when copies.copies is greater than 1.
        /// </summary>
        [DataMember(EmitDefaultValue = true)]
        [Description("Whether copies will be collated")]
        public bool collate { get; set; }
    }

    [DataContract]
    public class ReverseOrderTicketItem
    {
        public ReverseOrderTicketItem() { }

        /// <summary>
        /// Indicates if pages should be printed in reverse order. When false, the pages are printed in order of ascending page number.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [Description("Whether printing order will be reversed")]
        public bool reverse_order { get; set; }
    }


    /// <summary>
    /// Fixed ratios: 25400 microns per inch, 20 twips per point, and 1440 twips per inch (72 points
    /// x 20). InchesToMicrons casts decimal to int, which truncates and throws OverflowException
    /// above about 84546 inches.
    /// </summary>
    public static class PrintConversionUtility
    {
        /// <summary>
        /// Converts inches to microns, for use in print ticket settings
        /// </summary>
        /// <param name="inches"></param>
        /// <returns></returns>
        public static int InchesToMicrons(decimal inches) => (int)(inches * 25400);

        /// <summary>
        /// Converts microns back to inches
        /// </summary>
        /// <param name="microns"></param>
        /// <returns></returns>
        public static double MicronsToInches(decimal microns) => (double)microns / 25400d;

        /// <summary>
        /// Converts Twips to Points - used extremely for fonts and graphics
        /// </summary>
        /// <param name="twips">Twips value to convert</param>
        /// <returns>Points version</returns>
        public static double TwipsToPoints(double twips)
        {
            // 240 twips gives 12 points.
            return twips / 20;
        }

        /// <summary>
        /// Converts Points to Twips - used extremely for fonts and graphics
        /// </summary>
        /// <param name="points">Points to convert</param>
        /// <returns>Twips version</returns>
        public static double PointToTwips(double points)
        {
            return points * 20;
        }

        /// <summary>
        /// Convert Twips (1/20 point) to Inches.
        /// </summary>
        /// <param name="twips"></param>
        /// <returns></returns>
        public static double TwipsToInches(double twips)
        {
            // 720 twips gives 0.5 inch.
            return (twips / 1440);
        }

        /// <summary>
        /// Convert Inches to Twips (1/20 point).
        /// </summary>
        /// <param name="inches"></param>
        /// <returns></returns>
        public static double InchesToTwips(double inches)
        {
            return inches * 1440;
        }
    }
}
