/*
 * Receives coded messages and integer percentage progress updates from a running operation.
 */
using System.Data.Common;
using System.Xml.Serialization;
using EvdeFen.Sql;
using CData.Utilities.Core;
using SqlFunctions;

namespace SqlFunctions
{
    internal interface IProgressListener
    {
        void OnMessage(int code, string message);

        void OnProgress(int percent);
    }
}
