/*
 * Groups bin contents under an ItemGroup key for grouped list display. The constructor fixes the
 * key and copies the items in without per-item change events.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Warehouse.Models;

namespace Warehouse.ViewModels.Info
{
    public class GroupedItemInfoStock : ObservableCollection<BinContent>
    {
        private ItemGroup _key;

        public ItemGroup Key
        {
            get => _key;
            private set
            {
                // Uses Equals, so an ItemGroup override decides whether the key counts as changed.
                if (Equals(_key, value))
                {
                    return;
                }
                _key = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Key)));
            }
        }

        public GroupedItemInfoStock(ItemGroup key, IEnumerable<BinContent> items)
        {
            Key = key;
            foreach (var item in items)
            {
                this.Items.Add(item);
            }
        }
    }
}
