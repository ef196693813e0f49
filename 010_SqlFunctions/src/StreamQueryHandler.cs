using System;
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;
namespace SqlFunctions {
	/// <summary>
	/// Command handler which streams the rows produced for a data source object.
	/// </summary>
	internal sealed class StreamQueryHandler : QueryHandlerBase {
		private IRowWriter writer;
		private OperationIterator iterator;

		public StreamQueryHandler(MetadataResolver connection, IScriptContext cmd, object data, ColumnCollection props, IRowWriter handler): base(connection, cmd, data, props) {
			writer = handler;
		}
		 
		/// <summary>
		/// Prepares the command for execution.
		/// </summary>
		public override void ExecuteWithRetry() {
			// The source is cast to string without a check, so any other source type throws
			// InvalidCastException.
			ObjectLocation sste = context.FindObject((string)source);
			if(sste != null) {
					
				// When options are supplied, the same collection is passed through and not copied.
				ColumnCollection props = base.options;
				if(props == null) {
					props = new ColumnCollection();
				}
				iterator = context.CreateObjectHandle(target, sste, props, writer);
			}
			if(iterator != null) {
				iterator.SetOverflowPolicy(1);
				iterator.SetTimeoutSeconds(-1);
				if(writer is IIndexSink) {
					iterator.SetStateListener((IIndexSink)writer);
				}
			}
		}
		
		/// <summary>
		/// Reads all rows produced by the command.
		/// </summary>
		/// <returns>The rows.</returns>
		public override RecordList<IValueNode> FetchWithRetry() {
			RecordList<IValueNode> output = new RecordList<IValueNode>();
			// When the source does not resolve, no iterator is made and the result is an empty
			// list.
			if(iterator == null) {
				return output;
			}

			// Waits indefinitely for each batch and returns only after the iterator reports it is
			// finished.
			while(!iterator.IsFinished() && iterator.WaitForItems(-1)) {
				output.Add(iterator.ReadItem());
			}
			return output;
		}
	}
	
	/// <summary>
	/// Base exception carrying a category and wrapping an underlying exception (if any).
	/// </summary>
	internal class ContextException : Exception
	{
		private string category;
		private string fullMessage;
		
		public ContextException(string category, string message) : base(message)
		{
			this.category = category;
			// A null category is written as an empty string, so the full message becomes " --
			// message".
			fullMessage = (category == null ? "" : category) + " -- " + message;
		}
		
		public ContextException(string category, string message, Exception cause) : base(message, cause)
		{
			this.category = category;
			fullMessage = (category == null ? "" : category) + " -- " + message;
		}
	}
	
	/// <summary>
	/// Exception thrown to kill an attempt to look for more channels
	/// after the last channel is reached.
	/// </summary>
	internal sealed class ChannelExhaustedException : ContextException {
		public ChannelExhaustedException(Exception cause) : base("Cluster", "No more channels.", cause) {
		}
	}
	
	
	/// <summary>
	/// Implementation of the Comparer class which sorts a string array
	/// by the sequence order configured in a hash table.
	/// </summary>
	internal sealed class HashtableKeyList : NamedItemCollection<string> {
		private Hashtable order = null;
		
		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="hashTable">Key/value pairs where key is a string and the value is an integer.</param>
		public HashtableKeyList(Hashtable hashTable) : base (new string[] {})
		{
			// Every key must be a string, or the foreach cast throws InvalidCastException.
			foreach (string key in hashTable.Keys) {
				items.Add(key);
			}
			
			order = hashTable;
		}
		
		/// <summary>
		/// Compare the string values by their integer value in the hash table.
		/// </summary>
		/// <param name="x">Left string for comparison.</param>
		/// <param name="y">Right string for comparison.</param>
		/// <returns>1 if left is greater, -1 if right is greater, 0 if they are equal.</returns>
		public override int CompareItems(string x, string y) {
			// Every compared key must map to a boxed int; a missing key gives null and this cast
			// throws.
			int leftInt = (int)order[x];
			int rightInt = (int)order[y];

			if(leftInt > rightInt) {
				return 1;
			}
			else if(leftInt < rightInt) {
				return -1;
			}
			
			return 0;
		}
		
		protected internal override string GetKeyName(string a)
		{
			string result = null;
			return result;
		}
	}
	
}
