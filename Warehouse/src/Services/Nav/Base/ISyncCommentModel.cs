/*
 * A syncable comment record: a line number and text, plus ISyncNavModel's id.
 */
namespace Warehouse.Services.Nav.Base
{
    public interface ISyncCommentModel : ISyncNavModel
    {
        /// <summary>
        /// Comment's LineNo.
        /// </summary>
        int LineNo { get; set; }

        string Comment { get; set; }
    }
}
