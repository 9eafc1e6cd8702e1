/*
 * Replaces Xamarin.Forms.CollectionView so every instance gets a
 * SelectionStateCollectionViewBehavior when constructed.
 */
using Xamarin.Forms;

namespace Warehouse.Controls
{
    public class CollectionView : Xamarin.Forms.CollectionView
    {
        public CollectionView()
        {
            Behaviors.Add(new SelectionStateCollectionViewBehavior());
        }

    }
}
