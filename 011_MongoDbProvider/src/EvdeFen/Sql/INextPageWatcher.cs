/*
 * Receives a notice when a result moves to its next page and another when a page ends.
 */
namespace EvdeFen.Sql
{
    public interface INextPageWatcher
    {
        void OnNextPage(object sender);
        void OnPageEnd(PageInfo nextPage);
    }
}
