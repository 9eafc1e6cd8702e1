/*
 * Attached to a CollectionView, it watches for child elements being added and moves any child
 * bound to a selected item into the "Selected" visual state. Single and multiple selection are
 * checked separately. AssociatedObject holds the view between attach and detach.
 */
using System;
using Xamarin.Forms;
using Warehouse.Controls.TableViewCells;
namespace Warehouse.Controls
{
    public class SelectionStateCollectionViewBehavior : Behavior<CollectionView>
    {
        private CollectionView associatedObject;
        private CollectionView AssociatedObject
        {
            get => associatedObject;
            set
            {
                if (Equals(associatedObject, value))
                    return;

                associatedObject = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The handler subscribed here is removed in OnDetachingFrom, which releases the view.
        /// </summary>
        protected override void OnAttachedTo(CollectionView bindable)
        {
            AssociatedObject = bindable;
            bindable.ChildAdded += OnChildAdded;
            base.OnAttachedTo(bindable);
        }

        protected override void OnDetachingFrom(CollectionView bindable)
        {
            AssociatedObject = null;
            bindable.ChildAdded -= OnChildAdded;
            base.OnDetachingFrom(bindable);
        }

        private void OnChildAdded(object sender, ElementEventArgs e)
        {
            // Single mode compares the child's BindingContext by reference with SelectedItem.
            // Other modes, such as None, do nothing.
            if (AssociatedObject.SelectionMode == SelectionMode.Single)
            {
                object selectedItem = AssociatedObject.SelectedItem;
                if (selectedItem == null)
                {
                    return;
                }

                if (e.Element?.BindingContext == selectedItem)
                {
                    VisualStateManager.GoToState((e.Element as VisualElement), "Selected");
                }
            }
            else if (AssociatedObject.SelectionMode == SelectionMode.Multiple)
            {
                var selectedItems = AssociatedObject.SelectedItems;
                // An empty or null selection means no child can match, so the method returns
                // early.
                if (selectedItems == null || selectedItems.Count == 0)
                {
                    return;
                }

                // Membership in SelectedItems decides whether the newly added child is shown as
                // selected.
                if (selectedItems.Contains(e.Element?.BindingContext))
                {
                    VisualStateManager.GoToState((e.Element as VisualElement), "Selected");
                }
            }
        }
    }
}
