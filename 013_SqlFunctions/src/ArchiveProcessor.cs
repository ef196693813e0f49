/*
 * Base for archive operations: it holds options and per-run state, checks the output file before a
 * run, and passes progress, file-list, failure and option queries to an optional IArchiveCallback.
 * A run starts with IsNonWindowsMono, which clears counters and, when an archive path is set,
 * resolves the target through PrepareOutputFile and EnsureDirectory. Phase drives the busy checks:
 * while it is 2 or 3, setting the archive path or streaming mode throws code 125.
 * GetSynchronizeEvents and disposal call the subclass's ReleaseResources. ApplyConfig reads or
 * writes named options and hands unknown names to the base class.
 */
using System;
using System.IO;

namespace SqlFunctions
{
	internal abstract class ArchiveProcessor : InteractiveSession
	{
		protected internal long Offset = (long)0;

		/// <summary>
		/// 0 means idle, and GetSynchronizeEvents then skips ReleaseResources; GetError treats 2
		/// and 3 as busy.
		/// </summary>
		protected internal int Phase = (int)0;

		protected internal string TextEncoding = "";

		protected internal bool Cancelled = false;

		protected internal bool DeleteOnAbort = true;

		protected internal bool CloseStreamAfterCompress = true;

		protected internal bool CloseStreamAfterExtract = true;

		protected internal bool WriteToFile = true;

		protected internal bool PreserveModifiedTime = true;

		protected internal StreamWrapper2 Output2 = (StreamWrapper2)null;

		protected internal StreamWrapper2 Input = (StreamWrapper2)null;

		protected internal bool Streaming = false;

		protected internal string FileHashAlgorithm = "";

		protected internal bool CheckForFileLocks = false;

		/// <summary>
		/// When null, every callback wrapper below does nothing, so the flag arrays passed to them
		/// keep their starting values.
		/// </summary>
		internal IArchiveCallback Handler = (IArchiveCallback)null;

		protected internal bool OverwriteExisting = true;

		protected internal bool AlwaysOverwrite = false;

		protected internal bool OverwriteReadOnlyFiles = false;

		/// <summary>
		/// Kept within 0 to 6 by UpdateTimeoutState.
		/// </summary>
		protected internal int CompressionLevel = 4;

		protected internal bool StreamingMode = false;

		protected internal long BytesWritten = (long)0;

		/// <summary>
		/// While 0, WriteBuffer reports 0 percent instead of dividing.
		/// </summary>
		protected internal long TotalSize = (long)0;

		protected internal string ArchivePath = "";

		public ArchiveProcessor(object owner)
			: base(owner)
		{
			SetMaxCount(0);
		}

		protected internal abstract void ReleaseResources();

		protected internal void ThrowCodedError(int code, string message)
		{
			OnBeforeThrow();
			throw new TlsException(code, message);
		}

		protected internal void ThrowError(Exception error)
		{
			OnBeforeThrow();
			// A TlsException is rethrown as it is, so its code survives; any other exception is
			// wrapped.
			bool wrap = !(error is TlsException);
			if (!wrap)
			{
				throw (TlsException)error;
			}
			throw new TlsException(error);
		}

		protected internal void ReportFailure(string message, int code, int index, string fileName)
		{
			CheckFileOverwrite(message, code, index, fileName, false);
		}

		protected internal void CheckFileOverwrite(string message, int code, int index, string fileName, bool overwrite)
		{
			// The handler may change this flag. With no handler, ReportFailure (overwrite false)
			// throws unless AlwaysOverwrite is set.
			bool[] confirmed = new bool[] { overwrite || AlwaysOverwrite };
			ConfirmOverwrite(message, code, index, fileName, confirmed);
			bool accepted = confirmed[0];
			if (!accepted)
			{
				throw new TlsException(code, message);
			}
		}

		private void OnBeforeThrow()
		{
		}

		protected internal void GetSynchronizeEvents()
		{
			// Resources are released only when a run has moved Phase off 0. An IOException is
			// ignored so that Phase is still reset.
			bool idle = Phase == 0;
			if (!idle)
			{
				try
				{
					ReleaseResources();
				}
				catch (IOException)
				{
				}
			}
			Phase = 0;
		}

		public override void DisposeManaged(bool disposing)
		{
			// Releases resources once, on an explicit dispose. Exceptions are swallowed so that
			// base disposal always runs.
			bool skip = !disposing || Disposed;
			if (!skip)
			{
				try
				{
					ReleaseResources();
				}
				catch (Exception)
				{
				}
			}
			base.DisposeManaged(disposing);
		}

		protected internal bool GetError()
		{
			// Phases 2 and 3 count as busy; the setters and IsNonWindowsMono throw code 125 while
			// this is true.
			bool busy = (Phase == 2 || Phase == 3);
			return busy;
		}

		public virtual void UpdateTimeoutState(int level)
		{
			CompressionLevel = level;
			// Clamps to 0 to 6: 9 becomes 6 and -1 becomes 0.
			bool inRange = CompressionLevel >= 0;
			if (!inRange)
			{
				CompressionLevel = 0;
			}
			inRange = CompressionLevel <= 6;
			if (!inRange)
			{
				CompressionLevel = 6;
			}
		}

		public void SetAlwaysOverwrite(bool value)
		{
			AlwaysOverwrite = value;
		}

		public void SetStreamingMode(bool value)
		{
			bool idle = !GetError();
			if (!idle)
			{
				ThrowCodedError((int)125, "Component is busy.");
			}
			StreamingMode = value;
		}

		public bool GetCharset()
		{
			bool streaming = StreamingMode;
			return streaming;
		}

		protected internal void SetEncoding(string encoding)
		{
			TextEncoding = encoding;
		}

		public virtual void SetArchivePath(string path)
		{
			bool idle = !GetError();
			if (!idle)
			{
				ThrowCodedError((int)125, "Component is busy.");
			}
			ArchivePath = path;
		}

		public virtual void HasPendingWork()
		{
			Cancelled = true;
		}

		/// <summary>
		/// fileNames[0] is in and out: the handler may replace it through ValidateFiles, and the
		/// caller reads it back. Returns whether the file at the final name is to be written.
		/// </summary>
		internal bool PrepareOutputFile(string[] fileNames, int index, bool skipWriteCheck)
		{
			bool overwrite = false;
			string originalName = fileNames[(int)0];
			PathHelper path = new PathHelper(fileNames[(int)0]);
			bool check = path.c();
			if (!check)
			{
				overwrite = true;
			}
			else
			{
				bool[] confirmed = new bool[] { OverwriteExisting };
				ValidateFiles(fileNames, confirmed);
				// A name changed by the handler counts as consent; otherwise the handler's flag,
				// starting from OverwriteExisting, decides.
				overwrite = (!originalName.Equals(fileNames[(int)0]) || confirmed[(int)0]);
			}
			// Rebuilt because the handler may have swapped the name.
			path = new PathHelper(fileNames[(int)0]);
			check = (!path.c() || !overwrite);
			if (!check)
			{
				FileInfo info = new FileInfo(fileNames[(int)0]);
				check = !((info.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
				if (!check)
				{
					// A read-only target is only made writable when OverwriteReadOnlyFiles is set.
					// Otherwise ReportFailure throws code 112 unless the handler or
					// AlwaysOverwrite accepts.
					check = !OverwriteReadOnlyFiles;
					if (!check)
					{
						info.Attributes &= (FileAttributes)(~FileAttributes.ReadOnly);
						path.B();
					}
					else
					{
						overwrite = false;
						this.ReportFailure("File " + fileNames[(int)0] + " exists and is readonly.", (int)112, index, fileNames[(int)0]);
					}
				}
			}
			// With skipWriteCheck set, the FileRecorder step is skipped. Its IOException turns
			// into a failure report and a false result.
			check = (!overwrite || skipWriteCheck);
			bool result;
			if (!check)
			{
				try
				{
					FileRecorder recorder = new FileRecorder(fileNames[(int)0]);
					recorder.kk();
				}
				catch (IOException error)
				{
					this.ReportFailure("Unable to write file: " + TlsException.V(error), (int)112, index, fileNames[(int)0]);
					result = false;
					return result;
				}
			}
			result = overwrite;
			return result;
		}

		protected internal virtual bool IsNonWindowsMono()
		{
			bool result;
			bool check = !GetError();
			if (!check)
			{
				ThrowCodedError((int)125, "Component is busy.");
			}
			// Counters and the cancel flag reset at the start of each run.
			BytesWritten = (long)0;
			Cancelled = false;
			// With no archive path, output must go to Output2 or streaming must be enabled.
			// Otherwise code 119 is thrown.
			check = !ArchivePath.Equals("");
			if (!check)
			{
				check = !(Output2 == null);
				if (!check)
				{
					check = StreamingMode;
					if (!check)
					{
						ThrowCodedError((int)119, "No output would be produced. Specify an archive or enable streaming.");
					}
				}
				result = true;
			}
			else
			{
				try
				{
					string[] fileNames = new string[] { ArchivePath };
					bool prepared = PrepareOutputFile(fileNames, (int)0, false);
					// Stores any replacement name chosen during preparation. The directory is
					// created only when the file is to be written.
					ArchivePath = fileNames[(int)0];
					check = !prepared;
					if (!check)
					{
						EnsureDirectory(ArchivePath);
					}
					result = prepared;
				}
				catch (IOException error)
				{
					// ThrowError always throws, so the assignment after it is never reached.
					ThrowError(error);
					result = false;
				}
			}
			return result;
		}

		protected internal void EnsureDirectory(string fileName)
		{
			string directory = GetDirectoryPart(fileName);
			// A bare file name has no directory part, so nothing is created.
			bool check = (directory == null || directory.Length == (int)0);
			if (!check)
			{
				PathHelper path = new PathHelper(directory);
				check = path.c();
				if (!check)
				{
					bool created = CreateDirectories(directory);
					check = created;
					if (!check)
					{
						ThrowCodedError((int)113, "Failed to create necessary directories.");
					}
				}
			}
		}

		private bool CreateDirectories(string directory)
		{
			try
			{
				string fullName = new PathHelper(directory).x();
				Directory.CreateDirectory(Path.GetFullPath(fullName));
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		protected internal override string ApplyConfig(ConfigReader config)
		{
			// For each known option: when config.Q() is true, the current value is returned as
			// text. Otherwise the new value is read from config and stored, and "" is returned.
			bool skip = !config.c("encoding");
			string result;
			if (!skip)
			{
				skip = !config.Q();
				if (!skip)
				{
					result = TextEncoding;
				}
				else
				{
					SetEncoding(config.O());
					result = "";
				}
			}
			else
			{
				skip = !config.c("overwritereadonlyfiles");
				if (!skip)
				{
					skip = !config.Q();
					if (!skip)
					{
						result = "" + OverwriteReadOnlyFiles;
					}
					else
					{
						OverwriteReadOnlyFiles = config.c();
						result = "";
					}
				}
				else
				{
					skip = !config.c("DeleteOnAbort");
					if (!skip)
					{
						skip = !config.Q();
						if (!skip)
						{
							result = "" + DeleteOnAbort;
						}
						else
						{
							DeleteOnAbort = config.c();
							result = "";
						}
					}
					else
					{
						skip = !config.c("CloseStreamAfterCompress");
						if (!skip)
						{
							skip = !config.Q();
							if (!skip)
							{
								result = "" + CloseStreamAfterCompress;
							}
							else
							{
								CloseStreamAfterCompress = config.c();
								result = "";
							}
						}
						else
						{
							skip = !config.c("CloseStreamAfterExtract");
							if (!skip)
							{
								skip = !config.Q();
								if (!skip)
								{
									result = "" + CloseStreamAfterExtract;
								}
								else
								{
									CloseStreamAfterExtract = config.c();
									result = "";
								}
							}
							else
							{
								skip = !config.c("WriteToFile");
								if (!skip)
								{
									skip = !config.Q();
									if (!skip)
									{
										result = "" + WriteToFile;
									}
									else
									{
										WriteToFile = config.c();
										result = "";
									}
								}
								else
								{
									skip = !config.c("PreserveModifiedTime");
									if (!skip)
									{
										skip = !config.Q();
										if (!skip)
										{
											result = "" + PreserveModifiedTime;
										}
										else
										{
											PreserveModifiedTime = config.c();
											result = "";
										}
									}
									else
									{
										skip = !config.c("fileHashAlgorithm");
										if (!skip)
										{
											skip = !config.Q();
											if (!skip)
											{
												result = (FileHashAlgorithm ?? "");
											}
											else
											{
												FileHashAlgorithm = config.L();
												result = "";
											}
										}
										else
										{
											skip = !config.c("CheckForFileLocks");
											if (!skip)
											{
												skip = !config.Q();
												if (!skip)
												{
													result = "" + CheckForFileLocks;
												}
												else
												{
													CheckForFileLocks = config.c();
													result = "";
												}
											}
											else
											{
												result = base.ApplyConfig(config);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Percent is 100 * position / TotalSize; position 512 of 2048 gives 25.
		/// </summary>
		public void WriteBuffer(byte[] buffer, int count, string name, long position)
		{
			long percent = (long)0;
			bool check = TotalSize == (long)0;
			if (!check)
			{
				percent = 100L * position / TotalSize;
			}
			// The whole buffer is passed when count is 0 or at least buffer.Length. Otherwise a
			// new array of exactly count bytes is built from its start.
			check = (count == (int)0 || !(count < buffer.Length));
			if (!check)
			{
				byte[] part = new byte[count];
				ArrayHelper.y(buffer, (int)0, part, (int)0, count);
				WriteData(part, name, position, (int)percent);
			}
			else
			{
				WriteData(buffer, name, position, (int)percent);
			}
		}

		protected internal virtual void WriteData(byte[] data, string name, long position, int percent)
		{
			bool noHandler = Handler == (IArchiveCallback)null;
			if (!noHandler)
			{
				Handler.OnBlockEvent(data, name, position, percent);
			}
		}

		public void ValidateFiles(string[] fileNames, bool[] overwrite)
		{
			bool noHandler = Handler == (IArchiveCallback)null;
			if (!noHandler)
			{
				Handler.OnListEvent(fileNames, overwrite);
			}
		}

		public void ConfirmOverwrite(string message, int code, int index, string fileName, bool[] confirmed)
		{
			bool noHandler = Handler == (IArchiveCallback)null;
			if (!noHandler)
			{
				Handler.OnRecordEvent(message, code, index, fileName, confirmed);
			}
		}

		public void QueryOption(int option, bool[] answer)
		{
			bool noHandler = Handler == (IArchiveCallback)null;
			if (!noHandler)
			{
				Handler.OnBitsEvent(option, answer);
			}
		}

		public void ReportPercent(int percent)
		{
			bool noHandler = Handler == (IArchiveCallback)null;
			if (!noHandler)
			{
				Handler.Reserve(percent);
			}
		}

		protected internal string SetThreadCulture(string entryName)
		{
			// Turns stored '/' separators into the local DirectorySeparator.
			string localName = entryName.Replace('/', DirectorySeparator);
			return localName;
		}

		protected internal string ToRelativeEntryName(string fileName)
		{
			// For "C:\dir\a.txt" colon is 1, so MR gets index 2 before the local separators become
			// '/'.
			int colon = fileName.LastIndexOf(':');
			bool noColon = colon == -1;
			if (!noColon)
			{
				fileName = StringUtil.MR(fileName, colon + (int)1);
			}
			string entryName = fileName.Replace(DirectorySeparator, '/');
			return entryName;
		}

		protected internal string GetDirectoryPart(string fileName)
		{
			int separator = FindLastSeparator(fileName);
			// Index 0 covers rooted names such as "/a.zip"; iL then gets 0 and 1.
			bool check = !(separator == (int)0);
			string directory;
			if (!check)
			{
				directory = StringUtil.iL(fileName, (int)0, (int)1);
			}
			else
			{
				check = !(separator == -1);
				if (!check)
				{
					directory = "";
				}
				else
				{
					// For "C:\a.zip" the separator is at 2 and index 1 is ':', so iL gets 0 and 3
					// and not 0 and 2.
					check = (separator > (int)1 && fileName[separator - (int)1] == ':');
					if (!check)
					{
						directory = StringUtil.iL(fileName, (int)0, separator);
					}
					else
					{
						directory = StringUtil.iL(fileName, (int)0, separator + (int)1);
					}
				}
			}
			return directory;
		}

		protected internal string GetFileName(string fileName)
		{
			int separator = FindLastSeparator(fileName);
			bool check = !(separator == -1);
			string name;
			if (!check)
			{
				name = fileName;
			}
			else
			{
				// With no separator the name is returned whole; otherwise MR gets the index just
				// past it.
				name = StringUtil.MR(fileName, separator + (int)1);
			}
			return name;
		}

		protected internal int FindLastSeparator(string fileName)
		{
			int backslash = fileName.LastIndexOf('\\');
			int slash = fileName.LastIndexOf('/');
			// Takes whichever separator comes last: for "a/b\c" that is the '\' at 3. It is -1
			// when neither is present.
			bool check = backslash <= slash;
			int result;
			if (!check)
			{
				slash = backslash;
			}
			result = slash;
			return result;
		}

		protected internal virtual bool GetThreadUICulture()
		{
			bool result = false;
			return result;
		}

		protected internal static int BufferSize = (int)4096;

		protected internal static char DirectorySeparator = PathHelper.p();

		/// <summary>
		/// True when the local separator is '/', in which case SetThreadCulture's replacement
		/// leaves names unchanged.
		/// </summary>
		protected internal static bool IsSlashSeparator = '/' == DirectorySeparator;
	}
}
