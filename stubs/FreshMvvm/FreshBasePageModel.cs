// Stand-in for FreshMvvm's FreshBasePageModel: the page model base with change notification and navigation hooks.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace FreshMvvm
{
    public abstract class FreshBasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the model's page leaves its navigation stack (popped, popped to root,
        /// removed, or its modal container closed).
        /// </summary>
        public event EventHandler PageWasPopped;

        public IPageModelCoreMethods CoreMethods { get; set; }

        /// <summary>The model that pushed this one; PopPageModel(data) hands it the data.</summary>
        internal FreshBasePageModel PreviousPageModel { get; set; }

        /// <summary>Called once with the push data, before the page is bound to the model.</summary>
        public virtual void Init(object initData)
        {
        }

        /// <summary>Called with the data a page pushed from this one returned when it was popped.</summary>
        public virtual void ReverseInit(object returnedData)
        {
        }

        protected virtual void ViewIsAppearing(object sender, EventArgs e)
        {
        }

        protected virtual void ViewIsDisappearing(object sender, EventArgs e)
        {
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void WireEvents(Page page)
        {
            page.Appearing += (sender, e) => ViewIsAppearing(sender, e);
            page.Disappearing += (sender, e) => ViewIsDisappearing(sender, e);
        }

        internal void RaisePageWasPopped()
        {
            PageWasPopped?.Invoke(this, EventArgs.Empty);
        }
    }
}
