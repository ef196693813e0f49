/*
 * Result reader: fill buffers, read pages of value nodes, get the current token, the state and any
 * stored Exception, then close.
 */
using System;
namespace SqlFunctions
{
    internal interface IResultSet2
    {
        void Close();
        bool TryFillBuffer();
        string GetCurrentToken();
        RecordList<IValueNode> ReadPage();
        RecordList<IValueNode> ReadPageRows();
        ColumnInfoCollection GetState();
        Exception GetError();
    }
}
