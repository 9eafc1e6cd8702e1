/*
 * Groups warehouse document entries under a string key for grouped list display. The constructor
 * fixes the key and copies the given items in. The key raises PropertyChanged only when its text
 * changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Warehouse.Models;

namespace Warehouse.ViewModels.Info
{
    public class GroupedItemInfoDoc : ObservableCollection<ItemInfoWarehouseDoc>
    {
        private string _key;

        public string Key
        {
            get => _key;
            // The setter is private, so the key cannot change after construction.
            private set
            {
                if (string.Equals(_key, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _key = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Key)));
            }
        }

        public GroupedItemInfoDoc(string key, IEnumerable<ItemInfoWarehouseDoc> items)
        {
            Key = key;
            foreach (var item in items)
            {
                // Adding to the inner Items list skips CollectionChanged, so filling the group
                // raises no per-item events.
                this.Items.Add(item);
            }
        }
    }
}
