/*
 * Writer that Logger uses for console targets: each non-null queued line is printed to standard
 * output under the static SyncRoot lock shared with file writers, and Open and Close hold nothing.
 */
using System;


namespace SqlFunctions {
	sealed class ConsoleLogWriter : LogWriter {

		public ConsoleLogWriter(string strSchema, ObjectList logList) : base (strSchema, logList) {
		}
		protected internal override void Open() {
			//do nothing here.
		}

		protected internal override void Write(string text, bool isLastMessage) {
			lock (SyncRoot) {
				if (text != null) {
					Console.WriteLine(text);
				}
			}
		}

		protected internal override void Close() {
			//do nothing here.
		}
	}
}
