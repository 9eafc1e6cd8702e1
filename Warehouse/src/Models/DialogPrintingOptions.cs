/*
 * Holds the state of a print dialog for a document header or a document line: which options to
 * offer, whether to ask for a quantity, and the title. Both context constructors pass their
 * options' list and flag to the list-based constructor, then build the title from that context.
 * When the options are null, there is no list and no quantity prompt, so AutoPrint is true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Warehouse.Resources;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.Models
{
    public class DialogPrintingOptions : INotifyPropertyChanged
    {
        public List<string> OptionList { get; private set; }
        public bool AskForQuantity { get; private set; }
        public int Quantity { get; set; }
        public string Title { get; set; }
        public string SelectedOption { get; set; }
        public bool ShowOptionList { get; set; }

        public ICommand CancelCommand { get; set; }
        public ICommand PrintCommand { get; set; }

        /// <summary>
        /// Printing can skip the dialog only when nothing is asked; for example, null options give
        /// false and false here, so AutoPrint is true.
        /// </summary>
        public bool AutoPrint => !AskForQuantity && !ShowOptionList;

        public DialogPrintingOptions(List<string> optionList, bool? askForQuantity)
        {
            OptionList = optionList;
            // A null flag becomes false, so the quantity is not asked for.
            AskForQuantity = askForQuantity ?? default;
            SelectedOption = OptionList?.FirstOrDefault();
            // A list holding only null or empty strings hides the selector, but SelectedOption
            // still takes its first entry, which is null or empty.
            ShowOptionList = OptionList != null && OptionList.Any(ol => !string.IsNullOrEmpty(ol));
            Quantity = 1;
        }

        public DialogPrintingOptions(IDocumentHeader header, HeaderPrintingOptions options)
            : this(options?.OptionList, options?.AskForQuantity)
        {
            // header is dereferenced here, so a null header throws even though null options are
            // accepted.
            var prefix = $"{header.DocType.GetString()} {header.No}";
            Title = string.Format(WarehouseStrings.PrintDialogTitle, prefix);
        }

        public DialogPrintingOptions(IDocumentLine line, LinePrintingOptions options)
            : this(options?.OptionList, options?.AskForQuantity)
        {
            // The prefix is the description followed by the item number in parentheses.
            var prefix = $"{line.Description} ({line.ItemNo})";
            Title = string.Format(WarehouseStrings.PrintDialogTitle, prefix);
        }

        /// <inheritdoc />
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
