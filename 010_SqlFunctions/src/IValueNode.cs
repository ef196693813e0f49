/*
 * Named record whose names can hold several values, addressed by name, by name and position, or by
 * field index. Raw Hashtable and ArrayList views can be read and replaced wholesale.
 */
using System.Collections;

namespace SqlFunctions
{
    internal interface IValueNode
    {
        string GetNameOf(string name);
        void SetAttribute(string name, string value);
        string GetValue(string name);
        /// <summary>
        /// Position access by name pairs this getter with GetValueCount and with the index argument
        /// of InsertValue.
        /// </summary>
        string GetIndexedValue(string name, int index);
        int GetValueCount(string name);
        string[] GetNames();
        string[] GetValueArray(string name);
        void SetValue(string name, string value);
        void InsertValue(string name, string value, int index);
        void SetValueAt(int index, string value);
        void InsertValueAt(int index, string value, int position);
        void RemoveField(string name);
        void CopyFrom(IValueNode source);
        void SetFlag(bool flag);
        bool HasRecordData();
        /// <summary>
        /// These collections are non-generic, so their elements come back as object and need casts.
        /// </summary>
        Hashtable GetHashtable();
        void SetHashtable(Hashtable table);
        ArrayList GetValueRows();
        void SetValueRows(ArrayList rows);
        int CountValues(string name);
        void SetText(string name, string text);
        void SetValueList(string name, ArrayList values);
        string GetValueByIndex(int index);
        string GetNthValue(int index, int position);
        int GetFieldLength(int index);
    }
}
