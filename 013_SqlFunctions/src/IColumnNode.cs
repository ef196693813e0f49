/*
 * A node that combines ISegment and ITreeNode with table binding, ordinal and position setters,
 * left and right expressions, and a ColumnBucket operator. It can also clone itself with a new
 * slot, bind a ColumnInfo by index, copy from another node, and append its SQL text to a
 * TextBuilder.
 */
using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface IColumnNode : ISegment, ITreeNode {
    SqlTable GetTable();
    void SetOrdinal(int tableIndex);
    string GetText();
    void SetParent(ITreeNode alias);    
    int GetPosition2();   
    SqlExpression GetRightExpression();
    void CopyFrom(IColumnNode target);
    SqlExpression GetLeftExpression();
    void SetTable(SqlTable value);
    bool IsNull();
    
    SelectTranslator.ColumnMap.ColumnBucket GetOperator();
    
    int GetDepth();
    IColumnNode CloneWithSlot(int ty, SelectTranslator.ColumnMap.ColumnBucket value);
    void BindColumn(int index, ColumnInfo column);
    new TextBuilder AppendSql(TextBuilder target);
  }
}
