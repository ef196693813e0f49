/*
 * Keeps an ordered list of ChunkInfo entries and numbers each one as it is added. AddChunk sets
 * Index to the count before insertion, so entries get 0, 1, 2 in order. Flush empties the list,
 * and numbering then restarts at 0.
 */
using System;
using System.Data.CData.Snowflake;
using System.Windows.Forms;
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
	internal class ChunkCollection : IFlushable {
    	private TypedList<ChunkInfo> chunks = new TypedList<ChunkInfo>();
    	public virtual void Flush() {
    		this.chunks.Clear();
    	}
    	public virtual Boolean IsEmpty() {
    		Boolean empty = this.chunks.GetCount() == 0;
    		return empty;
    	}
    	public virtual void AddChunk(ChunkInfo chunk) {
    		chunk.Index = this.chunks.GetCount();
    		this.chunks.Add(chunk);
    	}
    	/// <summary>
    	/// Returns the held list itself rather than building a new one.
    	/// </summary>
    	public virtual TypedList<ChunkInfo> GetChunks() {
    		TypedList<ChunkInfo> result = this.chunks;
    		return result;
    	}
    }
}
