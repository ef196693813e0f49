/*
 * Mutable field description with paired getters and setters for name, kind, column description and
 * a string item list.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;
using EvdeFen.Sql;

internal interface IFieldDescriptor
{
    string GetName();

    DataTypeMapper.yb GetKind();

    EvdeFen.Sql.ColumnInfo GetColumn();

    ItemList<string> GetItems();

    void SetName(string value);

    void SetKind(DataTypeMapper.yb value);

    void SetColumn(EvdeFen.Sql.ColumnInfo value);

    void SetItems(ItemList<string> value);
}
