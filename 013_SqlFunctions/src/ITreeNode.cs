/*
 * A query tree node that is also an IValueHolder. It resolves against an IQueryExecutor, exposes
 * children, branches and a parent, holds a position and an output index, has classification tests,
 * and reads values out of an IRowCollection. ISegment and IColumnNode build on it.
 */
using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface ITreeNode : IValueHolder {
    string GetName2();
    void Resolve(IQueryExecutor parent);
    ItemList<ISegment> GetChildren();
    bool HasExpression();
    bool IsFlattened();
    bool IsCorrelated();
    bool IsDerived();
    bool IsLiteral();
    bool IsGrouped();
    bool IsOrdered();
    bool IsAggregate();
    void ApplyOptions(IApplyOptions parser);
    string GetDisplayName();
    string GetTableAlias();
    ITreeNode GetParent();
    void ReplaceChild(ISegment leftChild, ISegment rightChild);
    int GetPosition(); 
    void SetPosition(int p);  
    int GetOutputIndex(); 
    void SetOutputIndex(int p);
    ColumnInfo CreateColumnInfo(int outIndex, int inIndex);
    IComparableItem GetValueFrom(IRowCollection nodes); 

    IComparableItem GetRowValue(IRowCollection nodes);

    ITreeNode[] GetBranches(); 

    bool IsEquivalentTo(ITreeNode q); 

    /// <summary>
    /// Overloads the object-taking SetValue inherited from IValueHolder with one that takes an
    /// IComparableItem.
    /// </summary>
    void SetValue(IComparableItem a); 

    IComparableItem GetBaseValue(); 
  }
}
