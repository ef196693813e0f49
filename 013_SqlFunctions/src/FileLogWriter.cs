/*
 * Appends queued log lines to a UTF-8 file and rotates the file by size. The file size is
 * estimated as the size on disk, read at open or at the last flush, plus the UTF-8 bytes written
 * since then. Before each line, once that estimate reaches the limit, the file is backed up and a
 * new one is started. All state changes happen under the static SyncRoot lock, which is re-entered
 * when rotation calls Close and Open from within Write.
 */
using System.Text;
using System.IO;


namespace SqlFunctions {
	sealed class FileLogWriter : LogWriter {
		private System.IO.TextWriter Writer;
		private long lMaxFileSize;
		private long lCurFileSize;
		private long lOutputBytes;
		
		public FileLogWriter(string LogSchema, long _lMaxFileSize, ObjectList LogList) : base(LogSchema, LogList) {
			Writer = null;
			lMaxFileSize = _lMaxFileSize;
			lCurFileSize = 0;
			lOutputBytes = 0;
		}
		protected internal override void Open() {
			lock (SyncRoot) {
				if (Writer == null) {
					Writer = new StreamWriter(path, true, System.Text.Encoding.UTF8);
					lCurFileSize = new FileHandle(path).GetSize();
					lOutputBytes = 0;
				}
			}
		}

		protected internal override void Write(string text, bool isLastMessage) {
			lock (SyncRoot) {
				if (Writer != null) {
					if (text != null) {
						RotateIfNeeded();
						Writer.WriteLine(text);
						lOutputBytes += Utilities.GetUtf8Bytes(text).Length;

						// Flushes at the end of each batch or after about 500 KB, then rereads the
						// real size so the estimate restarts from disk.
						if (isLastMessage || lOutputBytes > 512000) {
							Writer.Flush();
							lOutputBytes = 0;
							lCurFileSize = new FileHandle(path).GetSize();
						}
					}
				}
			}
		}
		
		protected internal override void Close() {
			lock (SyncRoot) {
				if (Writer != null) {
					Writer.Close();
				}
				lCurFileSize = new FileHandle(path).GetSize();
				lOutputBytes = 0;
				Writer = null;
			}
		}
	
		
		protected internal void RotateIfNeeded() {
			
			// A limit of zero or less turns rotation off. With a limit of 1,000,000, 990,000 bytes
			// on disk and 10,000 pending, the next line rotates.
			if (lMaxFileSize <= 0) {
				return;
			}

			//check if current file size has reached above max file size. In such a case
			//back up the current file and start a new one.
			if ((lOutputBytes + lCurFileSize) >= lMaxFileSize) {
				Close();
				Utilities.BackupFileWithTimestamp(path);
				Open();
			}

		}
		
	}
}
