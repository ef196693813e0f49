/*
 * Pages through results: it positions within a page, counts the rows in a page, sizes the cache,
 * returns to the first page, and reports whether paging is supported.
 */
namespace EvdeFen.Sql
{
    public interface IPageResult
    {
        bool SetIndexWithinPage(int idx);
        int GetRowsInPage();
        void SetCacheSize(int size);
        int GetCacheSize();

        bool MoveToFirstPage();
        bool NextPage();

        bool IsPagingSupport();
    }
}
