/*
 * Declares cursor, lookup and row contracts for result data. ICommandHandle walks a sequence of
 * ResultRow values, either through explicit positional calls or through enumeration. ResultRow
 * exposes one row as name/value pairs with indexed and multi-valued access, backed by a
 * non-generic Hashtable and ArrayList that callers can swap in or out.
 */
using SqlFunctions;
using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions
{
    /// <summary>
    /// Inherits both generic and non-generic IEnumerable, so implementers supply both GetEnumerator
    /// forms. MoveNext here is its own member, not IEnumerator.MoveNext, and the contract does not
    /// say whether the positional members share state with enumeration.
    /// </summary>
    internal interface ICommandHandle : IEnumerable<ResultRow>, IEnumerable
    {
        bool MoveNext();

        bool MoveTo(int index);

        ResultRow GetCurrent();

        ResultRow GetNext();

        void Apply(ISchemaEditor editor);

        void Reset();

        void SetFilter(DetailedException error);

        ResultRow GetFirst();

        bool HasValue();

        int GetPosition();

        void SetPosition(int position);

        int GetLength();

        void SetLength(int length);

        int GetOffset();

        void SetOffset(int offset);
    }

    internal interface IRecordFinder
    {
        void FindRecord(string table, string key, string value);

        TypeBinding FindRecordAt(string name, int index);
    }

    internal interface IModelBase : IChainable
    {
        ExportSettings GetModel();
    }

    /// <summary>
    /// Chain returns another IChainable, so calls can be strung one after another; IModelBase adds
    /// GetModel on top of that.
    /// </summary>
    internal interface IChainable
    {
        IChainable Chain(string name);

        TypeBinding ChainAt(string name, int index);
    }

    /// <summary>
    /// ResultRow is an interface despite its name. GetTable, SetTable, GetList and SetList use
    /// non-generic collections, so values read through them come back as object and need casting.
    /// </summary>
    internal interface ResultRow
    {
        string GetText(string name);

        void SetPair(string name, string value);

        string GetValueByName(string name);

        string GetValueAt(string name, int index);

        int GetIndex(string name);

        string[] GetKeys();

        string[] GetValues(string name);

        void AddPair(string name, string value);

        void AddPairAt(string name, string value, int position);

        void AddIndexed(int index, string value);

        void AddIndexedAt(int index, string value, int position);

        void Remove(string name);

        void Merge(ResultRow other);

        void SetReadOnly(bool readOnly);

        bool IsReadOnly();

        Hashtable GetTable();

        void SetTable(Hashtable table);

        ArrayList GetList();

        void SetList(ArrayList list);

        int CountOf(string name);

        void SetPairValue(string name, string value);

        void SetListValue(string name, ArrayList values);

        string GetValueIndexed(int index);

        string GetValueRange(int index, int position);

        int GetIndexOf(int index);
    }
}
