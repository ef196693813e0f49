/*
 * Maps one path string to another, resolved path string.
 */
using System.Data.Common;
using System.Xml.Serialization;
using EvdeFen.Sql;
using CData.Utilities.Core;
using SqlFunctions;

namespace SqlFunctions
{
    internal interface IPathResolver2
    {
        string Resolve(string path);
    }
}
