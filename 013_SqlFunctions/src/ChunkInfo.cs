/*
 * Holds plain public fields for one chunk. Index is set by ChunkCollection.AddChunk to the chunk's
 * position; Url, Size, Offset and Count are set by whoever creates it.
 */
using System;
using System.Data.CData.Snowflake;
using System.Windows.Forms;
using System.Drawing;
using System.Net.Sockets;
using System.IO.Ports;
using System.Transactions;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using EvdeFen.Sql;
using EvdeFen.Sql.Data;

namespace SqlFunctions {
    internal class ChunkInfo {
    	public String Url;
    	public Int32 Index;
    	public Int32 Size;
    	public Int32 Offset;
    	public Int32 Count;
    }
}
