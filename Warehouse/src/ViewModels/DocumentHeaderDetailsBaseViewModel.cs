/*
 * Holds one document header passed in on navigation and loads that header's comment text through
 * the shared services into the bindable Comments property when the header's Comment flag is set.
 * Init must run first, because UpdateComments reads DocumentHeader. LoadingComments is set to true
 * when a fetch starts, so a view can show progress while it runs.
 */
using System.Threading.Tasks;
using Realms;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels
{
    public abstract class DocumentHeaderDetailsBaseViewModel<HDR, LN> : WarehouseBaseViewModel
        where LN : RealmObject, IDocumentLine, new()
        where HDR : RealmObject, IDocumentHeader, new()
    {
        private HDR documentHeader;

        public HDR DocumentHeader
        {
            get => documentHeader;
            set
            {
                if (object.Equals(documentHeader, value))
                    return;
                this.documentHeader = value;
                this.RaisePropertyChanged("DocumentHeader");
            }
        }

        private string comments;

        public string Comments
        {
            get { return this.comments; }
            set
            {
                if (string.Equals(this.comments, value, System.StringComparison.Ordinal))
                    return;
                this.comments = value;
                this.RaisePropertyChanged("Comments");
            }
        }

        private bool loadingComments;

        public bool LoadingComments
        {
            get { return this.loadingComments; }
            set
            {
                if (this.loadingComments == value)
                    return;
                this.loadingComments = value;
                this.RaisePropertyChanged("LoadingComments");
            }
        }

        /// <summary>
        /// initData must be an HDR, or the cast throws InvalidCastException. UpdateComments is
        /// started without being awaited, so Init returns before the comments arrive.
        /// </summary>
        public override void Init(object initData)
        {
            DocumentHeader = (HDR)initData;
            if (DocumentHeader.Comment)
            {
                UpdateComments();
            }
        }

        /// <summary>
        /// A failed fetch does not throw to the caller; the exception's message is stored in
        /// Comments instead.
        /// </summary>
        public async Task UpdateComments()
        {
            LoadingComments = true;
            try
            {
                if (DocumentHeader == null || !DocumentHeader.Comment)
                    return;
                Comments = await _services.GetCommentsFor<HDR>(DocumentHeader);
            }
            catch (System.Exception e)
            {
                Comments = e.Message;
            }
            LoadingComments = false;
        }
    }
}
