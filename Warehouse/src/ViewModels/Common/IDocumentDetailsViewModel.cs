namespace Warehouse.ViewModels.Common
{
    /// <summary>
    /// A document details page model: the document actions, the side menu and the quantity panel
    /// bind to it.
    /// </summary>
    public interface IDocumentDetailsViewModel : IDocumentActionsViewModel, IDocumentMenuViewModel, IDocumentQuantityPanel
    {
    }
}
