/*
 * Plain configuration types for server-side settings: a display name for each NavVersionId, text
 * labels for activity kinds, and printing options for each document type. PrintingOptions holds
 * one header options object and one line options object per document type, each created up front.
 * Both option classes expose their comma-separated Options string as a list through OptionList.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Warehouse.Models
{
    public class NavVersion
    {
        public NavVersionId Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Returns the display name, so list controls and string formatting show Name rather than
        /// the type name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Name is fixed here from id and is not recomputed if Id is set later.
        /// </summary>
        public NavVersion(NavVersionId id)
        {
            Id = id;

            switch (id)
            {
                case NavVersionId.Nav2013:
                    Name = "Dynamics NAV 2013";
                    break;
                case NavVersionId.Nav2013R2:
                    Name = "Dynamics NAV 2013R2";
                    break;
                case NavVersionId.Nav2015:
                    Name = "Dynamics NAV 2015";
                    break;
                case NavVersionId.Nav2016:
                    Name = "Dynamics NAV 2016";
                    break;
                case NavVersionId.Nav2017:
                    Name = "Dynamics NAV 2017";
                    break;
                case NavVersionId.Nav2018:
                    Name = "Dynamics NAV 2018";
                    break;
                case NavVersionId.BC:
                    Name = "Business Central";
                    break;
                // The online and sandbox variants share one display name, so Name alone cannot
                // tell them apart.
                case NavVersionId.BCSaaS:
                    Name = "Business Central online";
                    break;
                case NavVersionId.BCSandbox:
                    Name = "Business Central online";
                    break;
                // Any other value, such as an integer cast to NavVersionId with no case here, gets
                // "-".
                default:
                    Name = "-";
                    break;
            }
        }
    }

    /// <summary>
    /// Holds one text label per activity kind. All members are plain strings with no defaults, so
    /// each starts as null.
    /// </summary>
    public class OptionLabels
    {
        public string Activity { get; set; }

        public string Movement { get; set; }

        public string Pick { get; set; }

        public string Place { get; set; }

        public string PutAway { get; set; }

        public string Receipt { get; set; }

        public string Shipment { get; set; }

        public string Take { get; set; }
    }

    /// <summary>
    /// Every property starts as a fresh options object, so a new PrintingOptions has no null
    /// entries unless one is set to null later.
    /// </summary>
    public class PrintingOptions
    {
        // HEADERS ------------------------------------
        public HeaderPrintingOptions ReceiptHeader { get; set; } = new HeaderPrintingOptions();

        public HeaderPrintingOptions ShipmentHeader { get; set; } = new HeaderPrintingOptions();

        public HeaderPrintingOptions PickHeader { get; set; } = new HeaderPrintingOptions();

        public HeaderPrintingOptions PutawayHeader { get; set; } = new HeaderPrintingOptions();

        public HeaderPrintingOptions MovementHeader { get; set; } = new HeaderPrintingOptions();

        public HeaderPrintingOptions SalesOrderHeader { get; set; } = new HeaderPrintingOptions();

        public HeaderPrintingOptions SalesReturnHeader { get; set; } = new HeaderPrintingOptions();

        public HeaderPrintingOptions PurchaseOrderHeader { get; set; } = new HeaderPrintingOptions();

        public HeaderPrintingOptions PurchaseReturnHeader { get; set; } = new HeaderPrintingOptions();

        public HeaderPrintingOptions InboundTransferHeader { get; set; } = new HeaderPrintingOptions();

        public HeaderPrintingOptions OutboundTransferHeader { get; set; } = new HeaderPrintingOptions();

        // ITEMS ---------------------------------------
        public LinePrintingOptions ReceiptLine { get; set; } = new LinePrintingOptions();

        public LinePrintingOptions ShipmentLine { get; set; } = new LinePrintingOptions();

        public LinePrintingOptions PickLine { get; set; } = new LinePrintingOptions();

        public LinePrintingOptions PutawayLine { get; set; } = new LinePrintingOptions();

        public LinePrintingOptions MovementLine { get; set; } = new LinePrintingOptions();

        public LinePrintingOptions SalesOrderLine { get; set; } = new LinePrintingOptions();

        public LinePrintingOptions SalesReturnLine { get; set; } = new LinePrintingOptions();

        public LinePrintingOptions PurchaseOrderLine { get; set; } = new LinePrintingOptions();

        public LinePrintingOptions PurchaseReturnLine { get; set; } = new LinePrintingOptions();

        public LinePrintingOptions InboundTransferLine { get; set; } = new LinePrintingOptions();

        public LinePrintingOptions OutboundTransferLine { get; set; } = new LinePrintingOptions();
    }

    public class HeaderPrintingOptions
    {
        public bool Enabled { get; set; }

        public string Options { get; set; }

        /// <summary>
        /// Builds a new list on every read by splitting on commas with no trimming. "Copy,Label"
        /// gives ["Copy","Label"], "Copy, Label" gives ["Copy"," Label"], and an empty string gives
        /// a single empty entry.
        /// </summary>
        public List<string> OptionList
        {
            get
            {
                // A null Options yields null, not an empty list, so callers must check for null
                // before iterating.
                if (Options == null)
                    return null;
                return Options.Split(',').ToList();
            }
        }

        public bool AskForQuantity { get; set; }
    }

    /// <summary>
    /// Same shape and splitting rules as HeaderPrintingOptions, used for the line part of each
    /// document.
    /// </summary>
    public class LinePrintingOptions
    {
        public bool Enabled { get; set; }

        public string Options { get; set; }

        public List<string> OptionList
        {
            get
            {
                // As in the header version, null Options gives null, and any other value gives a
                // fresh split list on each read.
                if (Options == null)
                    return null;
                return Options.Split(',').ToList();
            }
        }

        public bool AskForQuantity { get; set; }
    }
}
