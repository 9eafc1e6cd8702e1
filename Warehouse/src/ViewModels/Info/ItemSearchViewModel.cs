/*
 * Searches items by number and by description as the user types, and opens the item info page for
 * a chosen result. Each change to either search text starts a search, which is not awaited. A
 * Searching flag keeps searches from overlapping, and a snapshot of the texts lets a finished
 * search run again when the input moved on meanwhile. The Message property always tells the user
 * the current state: help, searching, no items, result count, or the service error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Warehouse.Models;
using Warehouse.Resources;
using Warehouse.Services;
using Xamarin.Forms;

namespace Warehouse.ViewModels.Info
{
	public class ItemSearchViewModel : WarehouseBaseViewModel
	{
		List<Item> _Items;
        string _searchNo;
        string _searchDescription;
        /// <summary>
        /// Snapshots of SearchNo and SearchDescription taken when a search starts. They are
        /// compared after it ends to detect input typed during the request.
        /// </summary>
        string _currentSearchNoResults;
        string _currentSearchDescriptionResults;
		Item _selectedItem;
        bool _searching;
        string _message;

		public List<Item> Items {
			get { return _Items; }
			set {
				if (object.Equals(Items, value))
					return;
				_Items = value;
				RaisePropertyChanged("Items");
			}
		}

		public Item SelectedItem {
			get { return _selectedItem; }
			set {
				if (object.Equals(_selectedItem, value))
					return;
				_selectedItem = value;
				RaisePropertyChanged("SelectedItem");

                // The call is not awaited. Navigation then sets SelectedItem back to null, which
                // re-enters this setter and stops early on the null check.
                ShowDetailsForSelectedItem();
			}
		}

        public string SearchNo
        {
            get { return _searchNo; }
            set
            {
                if (string.Equals(_searchNo, value, StringComparison.Ordinal)) { return; }

                _searchNo = value;
                RaisePropertyChanged("SearchNo");

                // The search is started without awaiting it, so typing is not blocked. Overlapping
                // calls are dropped by the Searching guard in SearchItems.
                SearchItems();
            }
        }

        public string SearchDescription
        {
            get { return _searchDescription; }
            set
            {
                if (string.Equals(_searchDescription, value, StringComparison.Ordinal)) { return; }

                _searchDescription = value;
                RaisePropertyChanged("SearchDescription");

                SearchItems();
            }
        }

        public bool Searching
        {
            get { return _searching; }
            set
            {
                if (_searching == value) { return; }

                _searching = value;
                RaisePropertyChanged("Searching");
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                if (string.Equals(_message, value, StringComparison.Ordinal)) { return; }

                _message = value;
                RaisePropertyChanged("Message");
            }
        }

		public ItemSearchViewModel()
		{			
            Message = WarehouseStrings.ItemSearchHelp;
        }

        public async Task SearchItems()
        {
            // A search already running ignores this call. The running search re-runs itself at the
            // end if the texts changed.
            if (Searching) { return; }

            Searching = true;
            Message = WarehouseStrings.Searching;

            _currentSearchNoResults = SearchNo;
            _currentSearchDescriptionResults = SearchDescription;

            // A text is only sent to the service when it has at least three characters. For
            // example, "AB" is ignored, while "ABC" is used as a filter.
            var searchNo = SearchNo != null && SearchNo.Length > 2;
            var searchDescription = SearchDescription != null && SearchDescription.Length > 2;
            // With neither text long enough, the list is cleared and the help message is shown
            // again, without calling the service.
            if (!searchNo && !searchDescription)
            {
                Searching = false;
                Message = WarehouseStrings.ItemSearchHelp;
                Items = new List<Item>();
                return;
            }

            try
            {
                // A filter that is too short is passed as null, so only the usable text filters
                // the query.
                var itemsFromOdata = await _services.SearchItems(searchNo ? SearchNo : null, searchDescription ? SearchDescription : null);
                var allItems = itemsFromOdata.ToList();
                Items = allItems.Take(250).ToList(); //The list is too long to list in the screen
                // The count in the message comes from the full result, not from the 250 shown. For
                // example, 400 matches display 250 rows, but the message reports 400.
                Message = Items.Count == 0
                            ? WarehouseStrings.NoItemsFound
                            : (Items.Count == 1
                                ? WarehouseStrings.ItemSearchSingleResultDescription
                                : string.Format(WarehouseStrings.ItemSearchResultsDescription, allItems.Count()));
            }
            catch (Exception e)
            {
                // On failure, the previous Items list stays as it was and the error text replaces
                // the message.
                Message = e.Message;
            }

            Searching = false;

            // Example: the user types "ABC", the search starts, then "ABCD" arrives. That call
            // returns early, so this comparison triggers a fresh search for "ABCD".
            if (_currentSearchNoResults != SearchNo || _currentSearchDescriptionResults != SearchDescription)
            {
                //Searching has changed while was searching, do it again with the new values
                await SearchItems();
            }
        }

		public async Task ShowDetailsForSelectedItem()
		{
			if (SelectedItem == null)
				return;

			await GoToPage<ItemInfoViewModel>(SelectedItem.No);

			// Clearing the selection makes choosing the same item again a real change, so it
			// navigates again.
			SelectedItem = null;
		}
	}
}
