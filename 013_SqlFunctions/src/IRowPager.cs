/*
 * Adds and removes row collections, returns a page, counts, and clears.
 */
namespace SqlFunctions {
  internal interface IRowPager {
    void Add(IRowCollection nodes);
    void Remove(IRowCollection nodes);
    IRowCollection GetPage();
    int GetCount();
    void Clear2();
  }
}
