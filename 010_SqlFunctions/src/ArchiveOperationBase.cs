/*
 * Holds the shared machinery for archive operations. ArchiveOperationBase keeps the options, the
 * busy state and the progress callbacks, and copies one entry's stream into a file or streamed
 * output. ArchiveFileSet adds an entry list with attribute and path-pattern filters and drives a
 * pass over it. A pass goes through Run: it opens the archive when state is not 1, calls
 * FinishArchive, sums totalBytes for the chosen entries, lets ProcessEntries call the subclass's
 * ProcessEntry for each entry, then calls CompleteArchive. Handlers reached through
 * progressHandler answer by changing one-element arrays passed to them.
 */
using System;
using System.IO;
using System.Security.Cryptography;
namespace SqlFunctions
{
	/// <summary>
	/// Base for archive operations. It holds the option fields read and written by GetOption, the
	/// state counter that IsBusy checks, and the helpers that raise every error as a
	/// CryptoException.
	/// </summary>
	internal abstract class ArchiveOperationBase : NetworkComponent
	{
		protected internal long position = 0L;
		/// <summary>
		/// Run proceeds without reopening only when state is 1, ProcessEntries sets 3 while it
		/// loops, and CleanUpAfterError resets it to 0.
		/// </summary>
		protected internal int state = 0;
		/// <summary>
		/// Stored and returned as given by SetEncoding and the "encoding" option; nothing in this
		/// class checks it.
		/// </summary>
		protected internal string encodingName = "";
		/// <summary>
		/// Set by Abort and checked while data is copied; the read loop in ExtractEntry keeps
		/// draining its source but stops handling blocks once this is true.
		/// </summary>
		protected internal bool aborted = false;
		protected internal bool deleteOnAbort = true;
		protected internal bool closeStreamAfterCompress = true;
		protected internal bool closeStreamAfterExtract = true;
		protected internal bool writeToFile = true;
		protected internal bool preserveModifiedTime = true;
		/// <summary>
		/// Only compared against null in ValidateOutput; when it is set, an empty archive name is
		/// still accepted.
		/// </summary>
		protected internal IStreamSource inputStream = null;
		protected internal IStreamSource outputStream = null;
		/// <summary>
		/// When true, ExtractEntry compares the bytes it copied with the size taken from
		/// source.jB() and reports code 156 on a mismatch.
		/// </summary>
		protected internal bool hasKnownSize = false;
		protected internal string hashAlgorithm = "";
		protected internal bool checkForFileLocks = false;
		internal IRemoteSink progressHandler = null;
		/// <summary>
		/// Besides its own meaning, it is the default answer EnsureWritableFile offers the handler
		/// when asking whether an existing file may be overwritten.
		/// </summary>
		protected internal bool keepPaths = true;
		protected internal bool streamingMode = false;
		protected internal bool overwriteReadOnlyFiles = false;
		/// <summary>
		/// Defaults to 4; SetCompressionLevel keeps it within 0 to 6.
		/// </summary>
		protected internal int compressionLevel = 4;
		protected internal bool outputToStream = false;
		/// <summary>
		/// Running count reported with each block; WriteBlock divides it by totalBytes to get a
		/// percentage.
		/// </summary>
		protected internal long bytesProcessed = 0L;
		protected internal long totalBytes = 0L;
		protected internal string archiveName = "";

		public ArchiveOperationBase(object owner) : base(owner)
		{
			tH(0);
		}

		protected internal bool IsBusy()
		{
			// States 2 and 3 count as busy; setters that call this raise code 125 instead of
			// changing options mid-operation.
			return state == 2 || state == 3;
		}

		protected internal int GetAttributes(FileEntry2 file, bool isDirectory)
		{
			return GetAttributeFlags(file, isDirectory, true);
		}

		/// <summary>
		/// Builds a DOS-style bit mask: 16 for a directory, 1 read-only, 2 hidden, 4 system, 32
		/// archive. A hidden, read-only file gives 2 | 1 = 3. When directoryKnown is false, the
		/// isDirectory argument is replaced by what the file reports.
		/// </summary>
		protected internal int GetAttributeFlags(FileEntry2 file, bool isDirectory, bool directoryKnown)
		{
			int flags = 0;
			if (!directoryKnown)
			{
				isDirectory = file.IsDirectory();
			}
			if (isDirectory)
			{
				flags |= 16;
			}
			System.IO.FileAttributes attributes = new System.IO.FileInfo(file.ResolvedFullPath()).Attributes;
			if ((attributes & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden)
			{
				flags |= 2;
			}
			if ((attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
			{
				flags |= 1;
			}
			if ((attributes & System.IO.FileAttributes.Archive) == System.IO.FileAttributes.Archive)
			{
				flags |= 32;
			}
			if ((attributes & System.IO.FileAttributes.System) == System.IO.FileAttributes.System)
			{
				flags |= 4;
			}
			return flags;
		}

		protected internal void SetAttributes(FileEntry2 file, int attributes)
		{
			// Casts the mask straight to FileAttributes, so the bit values above must match the
			// platform enum.
			new System.IO.FileInfo(file.ResolvedFullPath()).Attributes = (System.IO.FileAttributes)attributes;
		}

		public string GetHashAlgorithm()
		{
			return hashAlgorithm;
		}

		protected internal void ThrowError(int code, string message)
		{
			throw new CryptoException(code, message);
		}

		/// <summary>
		/// CryptoExceptions are rethrown unchanged so their code survives; any other exception is
		/// wrapped.
		/// </summary>
		protected internal void ThrowWrapped(System.Exception ex)
		{
			if (ex is CryptoException)
			{
				throw (CryptoException)ex;
			}
			throw new CryptoException(ex);
		}

		protected internal void ReportError(string message, int code, int index, string path)
		{
			ReportFileError(message, code, index, path, false);
		}

		/// <summary>
		/// The handler can change proceed[0]. Streaming mode forces the default to true. If the
		/// final value is false, the error becomes a CryptoException, so with no handler and
		/// streaming off, a call with proceedByDefault false always throws.
		/// </summary>
		protected internal void ReportFileError(string message, int code, int index, string path, bool proceedByDefault)
		{
			bool[] proceed = new bool[1];
			proceed[0] = streamingMode ? true : proceedByDefault;
			NotifyProblem(message, code, index, path, proceed);
			if (!proceed[0])
			{
				throw new CryptoException(code, message);
			}
		}

		/// <summary>
		/// Streams are closed only when an operation left state non-zero; IOExceptions from closing
		/// are swallowed so the reset to 0 always happens.
		/// </summary>
		protected internal void CleanUpAfterError()
		{
			if (state != 0)
			{
				try
				{
					CloseStreams();
				}
				catch (System.IO.IOException)
				{
				}
			}
			state = 0;
		}

		protected internal abstract void CloseStreams();

		public override void Dispose(bool disposing)
		{
			// Closing errors are swallowed so disposal always reaches base.Dispose; streams are
			// not closed when CryptoSettingsBase.m is set.
			if (disposing && !((CryptoSettingsBase)this).m)
			{
				try
				{
					CloseStreams();
				}
				catch (System.Exception)
				{
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Clamps rather than rejects: 9 becomes 6 and -1 becomes 0.
		/// </summary>
		public virtual void SetCompressionLevel(int level)
		{
			compressionLevel = level;
			if (compressionLevel < 0)
			{
				compressionLevel = 0;
			}
			if (compressionLevel > 6)
			{
				compressionLevel = 6;
			}
		}

		public void SetStreamingMode(bool value)
		{
			streamingMode = value;
		}

		public void SetOutputToStream(bool value)
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			outputToStream = value;
		}

		public bool IsOutputToStream()
		{
			return outputToStream;
		}

		protected internal void SetEncoding(string value)
		{
			encodingName = value;
		}

		public virtual void SetArchiveName(string name)
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			archiveName = name;
		}

		public virtual void Abort()
		{
			aborted = true;
		}

		/// <summary>
		/// The path is passed as a one-element array so the file-name handler can rename the
		/// target; callers read path[0] back afterwards. Returns whether the file may be written.
		/// </summary>
		internal bool EnsureWritableFile(string[] path, int index, bool append)
		{
			bool writable = false;
			string originalPath = path[0];
			FileEntry2 file = new FileEntry2(path[0]);
			if (!file.Exists())
			{
				writable = true;
			}
			else
			{
				// The handler sees keepPaths as the default overwrite answer; renaming the file
				// counts as permission to write, whatever the overwrite flag says.
				bool[] overwrite = new bool[1];
				overwrite[0] = keepPaths;
				NotifyFileNames(path, overwrite);
				writable = !originalPath.Equals(path[0]) || overwrite[0];
			}
			file = new FileEntry2(path[0]);
			if (file.Exists() && writable)
			{
				System.IO.FileInfo info = new System.IO.FileInfo(path[0]);
				if ((info.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
				{
					// With overwriteReadOnlyFiles set, the read-only flag is cleared and the old
					// file is removed first. Otherwise ReportError is called, which throws unless
					// streaming mode or the handler lets it continue.
					if (overwriteReadOnlyFiles)
					{
						info.Attributes &= ~System.IO.FileAttributes.ReadOnly;
						file.TryDelete();
					}
					else
					{
						writable = false;
						ReportError(string.Concat("File ", path[0], " exists and is readonly."), 112, index, path[0]);
					}
				}
			}
			// For a non-append write, the target is opened through FileWriteStream and ji is
			// called on it. An IOException there is reported with code 112 and the file counts as
			// unwritable.
			if (writable && !append)
			{
				try
				{
					FileWriteStream probe = new FileWriteStream(path[0]);
					probe.ji();
				}
				catch (System.IO.IOException ex)
				{
					ReportError(string.Concat("Unable to write file: ", CryptoException.W(ex)), 112, index, path[0]);
					return false;
				}
			}
			return writable;
		}

		/// <summary>
		/// Resets the byte counter and the abort flag for a new run. An empty archive name is
		/// accepted only if there is an input stream or output goes to the stream; otherwise code
		/// 119 is raised.
		/// </summary>
		protected internal virtual bool ValidateOutput()
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			bytesProcessed = 0L;
			aborted = false;
			if (archiveName.Equals(""))
			{
				if (inputStream == null && !outputToStream)
				{
					ThrowError(119, "No output would be produced. Specify an archive or enable streaming.");
				}
				return true;
			}
			try
			{
				string[] path = new string[1];
				path[0] = archiveName;
				bool writable = EnsureWritableFile(path, 0, false);
				// EnsureWritableFile may have renamed the archive, so the name is taken back from
				// the array before the parent directory is created.
				archiveName = path[0];
				if (writable)
				{
					EnsureDirectory(archiveName);
				}
				return writable;
			}
			catch (System.IO.IOException ex)
			{
				ThrowWrapped(ex);
				return false;
			}
		}

		/// <summary>
		/// Does nothing for a bare file name, where GetDirectoryPart returns an empty string.
		/// Raises code 113 if the directory cannot be created.
		/// </summary>
		protected internal void EnsureDirectory(string path)
		{
			string directory = GetDirectoryPart(path);
			if (directory == null || directory.Length == 0)
			{
				return;
			}
			if (!new FileEntry2(directory).Exists())
			{
				if (!CreateDirectories(directory))
				{
					ThrowError(113, "Failed to create necessary directories.");
				}
			}
		}

		/// <summary>
		/// Any failure, including a bad path, becomes a false return so that EnsureDirectory can
		/// raise its own error.
		/// </summary>
		private bool CreateDirectories(string path)
		{
			try
			{
				string fullPath = new FileEntry2(path).ResolvedFullPath();
				System.IO.Directory.CreateDirectory(System.IO.Path.GetFullPath(fullPath));
			}
			catch (System.Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Copies one entry from source to the target file, to the stream callbacks, or to both.
		/// Returns false when there is nowhere to write or the target is not writable. Errors are
		/// raised as CryptoExceptions, and a partly written file is removed after an abort when
		/// deleteOnAbort is set.
		/// </summary>
		internal bool ExtractEntry(string path, string name, IStreamSource source, long modifiedTime, int index, bool append)
		{
			if (path.Equals("") && !outputToStream)
			{
				return false;
			}
			IStreamSource output = null;
			if (!path.Equals("") && writeToFile)
			{
				if (!archiveName.Equals(""))
				{
					// Compares fully resolved paths so the archive being read cannot also be the
					// extraction target.
					if (PathEquals(new FileEntry2(path).ResolvedFullPath(), new FileEntry2(archiveName).ResolvedFullPath()))
					{
						throw new System.IO.IOException("Archive may not be overwritten when decompressing.");
					}
				}
				string[] target = new string[1];
				target[0] = path;
				if (!EnsureWritableFile(target, index, append))
				{
					return false;
				}
				// Picks up any rename made by the handler before the output stream is opened.
				path = target[0];
				output = (IStreamSource)(System.IO.Stream)new ForwardingStream((System.IO.Stream)(IStreamSource)new FileWriteStream(path, append));
			}
			try
			{
				byte[] buffer = new byte[BufferSize];
				int written = 0;
				int expected = 0;
				int count;
				if (hasKnownSize)
				{
					expected = source.jB();
				}
				// Keeps reading while source.wD returns a positive count. After an abort the loop
				// goes on draining the source without reporting or writing.
				while ((count = source.wD(buffer, 0, buffer.Length)) > 0)
				{
					if (!aborted)
					{
						// A source that knows its running total supplies bytesProcessed directly,
						// unless IsSingleEntry is true; otherwise counts are added up.
						// ArchiveFileSet returns true there, so it always adds them up.
						if (source is ISizeProvider && !IsSingleEntry())
						{
							bytesProcessed = ((ISizeProvider)source).GetTotalBytes();
						}
						else
						{
							bytesProcessed += count;
						}
						// Data bytes go to the handler only when output goes to the stream;
						// otherwise a null block still carries the progress figures.
						if (outputToStream)
						{
							WriteBlock(buffer, count, name, bytesProcessed);
						}
						else
						{
							WriteBlock(null, 0, name, bytesProcessed);
						}
						written += count;
						if (output != null)
						{
							output.ww(buffer, 0, count);
						}
						tm(0);
					}
				}
				// With no known total no percentage can be worked out, so a single 100 percent
				// report with CryptoSettingsBase.L marks the end of the entry.
				if (totalBytes == 0L)
				{
					ReportBlock(CryptoSettingsBase.L, name, 0L, 100);
				}
				// The handler gets proceed[0] as false, so a size mismatch throws code 156 unless
				// the handler sets it to true.
				if (hasKnownSize && written != expected && !aborted)
				{
					bool[] proceed = new bool[1];
					string message = "Unexpected EOF in archive.";
					NotifyProblem(message, 156, index, path, proceed);
					if (!proceed[0])
					{
						ThrowError(156, message);
					}
				}
			}
			catch (System.Exception ex)
			{
				// Calls ji on the output before the error is rethrown; failures from that call are
				// ignored so the original exception is the one raised.
				try
				{
					if (output != null)
					{
						output.ji();
					}
				}
				catch (System.Exception)
				{
				}
				ThrowWrapped(ex);
			}
			try
			{
				// ji is not called on CrcVerifyingStream and SeekableStream sources.
				if (!(source is CrcVerifyingStream) && !(source is SeekableStream))
				{
					source.ji();
				}
			}
			catch (CryptoException ex)
			{
				try
				{
					if (output != null)
					{
						output.ji();
					}
				}
				catch (System.Exception)
				{
				}
				// A CryptoException with code 127 goes through ReportError as a checksum failure,
				// which may continue; it is skipped after an abort. Other codes are rethrown.
				if (ex.o() == 127)
				{
					if (!aborted)
					{
						ReportError("The CRC checksum is incorrect.", 127, index, path);
					}
				}
				else
				{
					throw ex;
				}
			}
			// output is non-null here because this is the same condition under which it was
			// created.
			if (!path.Equals("") && writeToFile)
			{
				output.ji();
				if (aborted && deleteOnAbort)
				{
					try
					{
						new FileEntry2(path).TryDelete();
					}
					catch (System.Exception)
					{
					}
				}
				else if (preserveModifiedTime)
				{
					try
					{
						// A false return and an exception are both reported as code 128, so a
						// failure to set the date can be allowed to continue.
						if (!new FileEntry2(path).TrySetLastWriteUnixMillis(modifiedTime))
						{
							ReportError("Unable to set file date.", 128, index, path);
						}
					}
					catch (System.Exception)
					{
						ReportError("Unable to set file date.", 128, index, path);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Handles text settings by key. A key with no assignment returns the current value as
		/// text; an assignment stores the value and returns an empty string. Unknown keys fall
		/// through to the base class.
		/// </summary>
		protected internal override string GetOption(IniSetting setting)
		{
			if (setting.KeyMatches("encoding"))
			{
				if (setting.HasNoAssignment())
				{
					return encodingName;
				}
				SetEncoding(setting.GetValue());
				return "";
			}
			if (setting.KeyMatches("overwritereadonlyfiles"))
			{
				if (setting.HasNoAssignment())
				{
					return Convert.ToString(overwriteReadOnlyFiles);
				}
				overwriteReadOnlyFiles = setting.GetBool();
				return "";
			}
			if (setting.KeyMatches("DeleteOnAbort"))
			{
				if (setting.HasNoAssignment())
				{
					return Convert.ToString(deleteOnAbort);
				}
				deleteOnAbort = setting.GetBool();
				return "";
			}
			if (setting.KeyMatches("CloseStreamAfterCompress"))
			{
				if (setting.HasNoAssignment())
				{
					return Convert.ToString(closeStreamAfterCompress);
				}
				closeStreamAfterCompress = setting.GetBool();
				return "";
			}
			if (setting.KeyMatches("CloseStreamAfterExtract"))
			{
				if (setting.HasNoAssignment())
				{
					return Convert.ToString(closeStreamAfterExtract);
				}
				closeStreamAfterExtract = setting.GetBool();
				return "";
			}
			if (setting.KeyMatches("WriteToFile"))
			{
				if (setting.HasNoAssignment())
				{
					return Convert.ToString(writeToFile);
				}
				writeToFile = setting.GetBool();
				return "";
			}
			if (setting.KeyMatches("PreserveModifiedTime"))
			{
				if (setting.HasNoAssignment())
				{
					return Convert.ToString(preserveModifiedTime);
				}
				preserveModifiedTime = setting.GetBool();
				return "";
			}
			if (setting.KeyMatches("fileHashAlgorithm"))
			{
				if (setting.HasNoAssignment())
				{
					return hashAlgorithm ?? ("");
				}
				hashAlgorithm = setting.GetStringValue();
				return "";
			}
			if (setting.KeyMatches("CheckForFileLocks"))
			{
				if (setting.HasNoAssignment())
				{
					return Convert.ToString(checkForFileLocks);
				}
				checkForFileLocks = setting.GetBool();
				return "";
			}
			return base.GetOption(setting);
		}

		/// <summary>
		/// The percentage uses integer division: 512 of 2048 bytes gives 100 * 512 / 2048 = 25. It
		/// stays 0 when totalBytes is 0. A partly filled buffer is copied to an array of exactly
		/// length bytes so the handler never sees stale data.
		/// </summary>
		public void WriteBlock(byte[] data, int length, string name, long processed)
		{
			long percent = 0L;
			if (totalBytes != 0L)
			{
				percent = 100L * processed / totalBytes;
			}
			if (length != 0 && length < data.Length)
			{
				byte[] block = new byte[length];
				HelperUtilities.CopyIfNonEmpty(data, 0, block, 0, length);
				ReportBlock(block, name, processed, (int)percent);
			}
			else
			{
				ReportBlock(data, name, processed, (int)percent);
			}
		}

		protected internal virtual void ReportBlock(byte[] data, string name, long processed, int percent)
		{
			if (progressHandler != null)
			{
				progressHandler.OnChunk(data, name, processed, percent);
			}
		}

		/// <summary>
		/// Each Notify method forwards to progressHandler only when one is set. With none set, the
		/// arrays keep their defaults and the caller acts on them.
		/// </summary>
		public void NotifyFileNames(string[] names, bool[] overwrite)
		{
			if (progressHandler != null)
			{
				progressHandler.OnBatch(names, overwrite);
			}
		}

		public void NotifyProblem(string message, int code, int index, string path, bool[] proceed)
		{
			if (progressHandler != null)
			{
				progressHandler.OnMessage(message, code, index, path, proceed);
			}
		}

		public void NotifyEntryStatus(int index, bool[] skip)
		{
			if (progressHandler != null)
			{
				progressHandler.OnRowStatus(index, skip);
			}
		}

		public void NotifyEntryDone(int index)
		{
			if (progressHandler != null)
			{
				progressHandler.OnPageCompleted(index);
			}
		}

		protected internal string ToSystemPath(string path)
		{
			return path.Replace('/', DirectorySeparator);
		}

		/// <summary>
		/// Anything up to the last colon is cut off and local separators become '/', for names
		/// stored inside an archive.
		/// </summary>
		protected internal string ToArchivePath(string path)
		{
			int colon = path.LastIndexOf(':');
			if (colon != -1)
			{
				path = StringHelper.Cb(path, colon + 1);
			}
			return path.Replace(DirectorySeparator, '/');
		}

		/// <summary>
		/// Chooses among three cases: a separator at index 0 keeps only the leading separator, no
		/// separator gives an empty string, and a separator right after a colon keeps that
		/// separator.
		/// </summary>
		protected internal string GetDirectoryPart(string path)
		{
			int separator = FindLastSeparator(path);
			if (separator == 0)
			{
				return StringHelper.J(path, 0, 1);
			}
			if (separator == -1)
			{
				return "";
			}
			if (separator > 1 && path[separator - 1] == ':')
			{
				return StringHelper.J(path, 0, separator + 1);
			}
			return StringHelper.J(path, 0, separator);
		}

		protected internal string GetFileNamePart(string path)
		{
			int separator = FindLastSeparator(path);
			if (separator == -1)
			{
				return path;
			}
			return StringHelper.Cb(path, separator + 1);
		}

		/// <summary>
		/// Takes whichever of '\' and '/' comes last: for "a\b/c" that is index 3. Returns -1 if
		/// neither occurs.
		/// </summary>
		protected internal int FindLastSeparator(string path)
		{
			int backslash = path.LastIndexOf('\\');
			int slash = path.LastIndexOf('/');
			if (backslash > slash)
			{
				slash = backslash;
			}
			return slash;
		}

		/// <summary>
		/// Controls whether ExtractEntry may take bytesProcessed from the source's own running
		/// total; false here, true in ArchiveFileSet.
		/// </summary>
		protected internal virtual bool IsSingleEntry()
		{
			return false;
		}

		/// <summary>
		/// Size of the read buffer used for each copy in ExtractEntry.
		/// </summary>
		protected internal static int BufferSize = 4096;
		protected internal static char DirectorySeparator = FileEntry2.DirectorySeparator();
		/// <summary>
		/// When the platform separator is '/', path comparisons in this file are case-sensitive;
		/// otherwise they compare upper-cased text.
		/// </summary>
		protected internal static bool UsesForwardSlash = '/' == DirectorySeparator;
	}


	/// <summary>
	/// Adds a list of entries with per-entry inclusion flags and attribute filters. It also
	/// provides pattern matching against '|'-separated lists, used both to exclude files and to
	/// pick entries for RunOnList.
	/// </summary>
	internal abstract class ArchiveFileSet : ArchiveOperationBase
	{
		protected internal string baseDirectory = "";
		protected internal HeaderList entries = new HeaderList();
		/// <summary>
		/// Indexed in step with entries. It is grown only when shorter than the list, so after the
		/// list shrinks, slots past its end keep old values.
		/// </summary>
		protected internal bool[] entryIncluded = new bool[0];
		/// <summary>
		/// Besides directory use, it serves as an exclusion pattern list in ShouldAddEntry and Run.
		/// </summary>
		protected internal string outputDirectory = "";
		/// <summary>
		/// Attribute mask with the bits from GetAttributeFlags; entries whose r() shares any bit
		/// with it are skipped.
		/// </summary>
		protected internal int filterFlags = 0;
		/// <summary>
		/// Lets a pattern with a directory part and a wildcard also match files in subdirectories
		/// of that directory.
		/// </summary>
		protected internal bool includeSubdirectories;
		private bool extractFilesOnly = false;

		public ArchiveFileSet(object owner) : base(owner)
		{
			keepPaths = true;
			includeSubdirectories = true;
		}

		/// <summary>
		/// Resets each entry and closes any open streams before the name changes; IOExceptions come
		/// back as CryptoExceptions.
		/// </summary>
		public override void SetArchiveName(string name)
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			try
			{
				IsOutputToStream();
				base.CleanUpAfterError();
				base.SetArchiveName(name);
			}
			catch (System.IO.IOException ex)
			{
				ThrowWrapped(ex);
			}
		}

		/// <summary>
		/// Despite its name, it calls G(-1L) and T(-1L) on every entry.
		/// </summary>
		protected internal new void IsOutputToStream()
		{
			for (int index = 0; index < entries.F(); index++)
			{
				((ZipEntry)entries.x(index)).G(-1L);
				((ZipEntry)entries.x(index)).T(-1L);
			}
		}

		public void SetOutputDirectory(string directory)
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			outputDirectory = directory;
		}

		private void SetFilterFlags(int flags)
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			filterFlags = flags;
		}

		/// <summary>
		/// Tries AttributeParser.h first. If that throws, the letters H, S, A and R anywhere in the
		/// text, in either case, set bits 2, 4, 32 and 1, so "rh" gives 3.
		/// </summary>
		private void SetExcludedAttributes(string value)
		{
			try
			{
				SetFilterFlags(AttributeParser.h(value));
				return;
			}
			catch (System.Exception)
			{
			}
			int flags = 0;
			value = value.ToUpper();
			if (value.IndexOf('H') != -1)
			{
				flags |= 2;
			}
			if (value.IndexOf('S') != -1)
			{
				flags |= 4;
			}
			if (value.IndexOf('A') != -1)
			{
				flags |= 32;
			}
			if (value.IndexOf('R') != -1)
			{
				flags |= 1;
			}
			SetFilterFlags(flags);
		}

		/// <summary>
		/// Turns filterFlags back into letters in the order H, S, A, R, so a mask of 3 gives "HR";
		/// this is the text the "excludedattributes" option returns.
		/// </summary>
		public new string CleanUpAfterError()
		{
			string attributes = "";
			if ((filterFlags & 2) == 2)
			{
				attributes += "H";
			}
			if ((filterFlags & 4) == 4)
			{
				attributes += "S";
			}
			if ((filterFlags & 32) == 32)
			{
				attributes += "A";
			}
			if ((filterFlags & 1) == 1)
			{
				attributes += "R";
			}
			return attributes;
		}

		/// <summary>
		/// Returns extractFilesOnly; when it is true, ProcessEntries sets each entry's x value to
		/// the file-name part of o() before processing.
		/// </summary>
		public bool IsRecursive()
		{
			return extractFilesOnly;
		}

		public void SetRecursive(bool value)
		{
			extractFilesOnly = value;
		}

		public void SetKeepPaths(bool value)
		{
			keepPaths = value;
		}

		/// <summary>
		/// Sets includeSubdirectories rather than streamingMode; the base version stays reachable
		/// through base.SetStreamingMode.
		/// </summary>
		public new void SetStreamingMode(bool value)
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			includeSubdirectories = value;
		}

		/// <summary>
		/// '/' becomes the local separator and a trailing separator is added unless the input is
		/// empty, so AddEntry can put this directly in front of entry paths.
		/// </summary>
		public virtual void SetBaseDirectory(string directory)
		{
			baseDirectory = ToSystemPath(directory);
			if (!directory.Equals("") && !EndsWithSeparator(directory))
			{
				baseDirectory = baseDirectory + DirectorySeparator;
			}
		}

		protected internal override string GetOption(IniSetting setting)
		{
			if (setting.KeyMatches("excludedattributes"))
			{
				if (setting.HasNoAssignment())
				{
					return CleanUpAfterError() ?? ("");
				}
				SetExcludedAttributes(setting.GetStringValue());
				return "";
			}
			if (setting.KeyMatches("GuiAvailable"))
			{
				if (setting.HasNoAssignment())
				{
					return Convert.ToString(tY());
				}
				ti(setting.GetBool());
				return "";
			}
			if (setting.KeyMatches("ExtractFilesOnly"))
			{
				if (setting.HasNoAssignment())
				{
					return Convert.ToString(IsRecursive());
				}
				SetRecursive(setting.GetBool());
				return "";
			}
			return base.GetOption(setting);
		}

		/// <summary>
		/// Joins the entry path onto baseDirectory and raises code 112 if the result resolves
		/// outside it. If a directory already exists at that path, the entry is accepted only when
		/// its name ends with "/", and only its date is set. Otherwise the data goes through
		/// ExtractEntry without appending.
		/// </summary>
		protected internal bool AddEntry(string path, string name, IStreamSource source, long modifiedTime, int index)
		{
			if (!path.Equals("") && writeToFile)
			{
				path = baseDirectory + path;
				if (!IsWithinBaseDirectory(path))
				{
					throw new CryptoException(112, "Can't write file " + path + ": it lies outside the extraction directory.");
				}
				EnsureDirectory(path);
				if (FileExists(path))
				{
					if (!name.EndsWith("/"))
					{
						throw new CryptoException(112, "Can't write file " + path + ": a directory of that name already exists.");
					}
					if (preserveModifiedTime)
					{
						new FileEntry2(path).TrySetLastWriteUnixMillis(modifiedTime);
					}
					return true;
				}
			}
			try
			{
				return ExtractEntry(path, name, source, modifiedTime, index, false);
			}
			catch (System.IO.IOException ex)
			{
				ThrowWrapped(ex);
				return false;
			}
		}

		/// <summary>
		/// Both sides are resolved to full paths and given a trailing separator, so root
		/// "/data/out/" does not match "/data/out2/f": that path becomes "/data/out2/f/". An empty
		/// base directory means the current directory.
		/// </summary>
		private bool IsWithinBaseDirectory(string path)
		{
			string root = System.IO.Path.GetFullPath(baseDirectory.Length == 0 ? "." : baseDirectory);
			if (!EndsWithSeparator(root))
			{
				root = root + DirectorySeparator;
			}
			string full = System.IO.Path.GetFullPath(path);
			if (!EndsWithSeparator(full))
			{
				full = full + DirectorySeparator;
			}
			return full.StartsWith(root, UsesForwardSlash ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Returns true when the entry should be left out: its attributes hit the filter, it
		/// resolves to the archive itself, or it matches the outputDirectory pattern list with
		/// paths resolved. An entry whose o() is empty is always kept.
		/// </summary>
		protected internal bool ShouldAddEntry(int index)
		{
			ZipEntry entry = (ZipEntry)entries.x(index);
			if (entry.o().Equals(""))
			{
				return false;
			}
			if ((filterFlags & entry.r()) != 0)
			{
				return true;
			}
			if (!archiveName.Equals(""))
			{
				string entryPath = new FileEntry2(entry.o()).ResolvedFullPath();
				string archivePath = new FileEntry2(archiveName).ResolvedFullPath();
				if (entryPath.Equals(archivePath))
				{
					return true;
				}
			}
			return MatchPatternList(entry.o(), outputDirectory, true);
		}

		/// <summary>
		/// An entry with an ll() value needs a non-empty F() or code 124 is raised. Otherwise an
		/// empty path gives true and a directory gives false. When checkForFileLocks is set, the
		/// file is opened for reading with shared read access; if not, FileInput is used. An
		/// IOException is reported as code 111 and gives true.
		/// </summary>
		protected internal bool ValidateInputFile(string path, int index)
		{
			ZipEntry entry = (ZipEntry)entries.x(index);
			if (entry.ll() != null)
			{
				if (entry.F().Length == 0)
				{
					throw new CryptoException(124, "Must specify a compressed name when using the InputStream functionality.");
				}
				return false;
			}
			if (path.Equals(""))
			{
				return true;
			}
			if (new FileEntry2(path).IsDirectory())
			{
				return false;
			}
			try
			{
				if (checkForFileLocks)
				{
					System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
					stream.Close();
				}
				else
				{
					FileInput input = new FileInput(path);
					input.ji();
				}
			}
			catch (System.IO.IOException)
			{
				ReportError("Could not open file for read.", 111, index, path);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clears the counters, fills in a missing F() from the file-name part of o(), records each
		/// entry's inclusion and adds up totalBytes for the included ones. Entries with ll() count
		/// J.Length; the others count M().
		/// </summary>
		protected internal bool PrepareEntries()
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			base.CleanUpAfterError();
			bytesProcessed = 0L;
			totalBytes = 0L;
			if (entryIncluded.Length < entries.F())
			{
				entryIncluded = new bool[entries.F()];
			}
			for (int index = 0; index < entries.F(); index++)
			{
				ZipEntry entry = (ZipEntry)entries.x(index);
				if (entry.F().Equals(""))
				{
					entry.a(GetFileNamePart(entry.o()));
				}
				bool excluded = ShouldAddEntry(index);
				entryIncluded[index] = !excluded;
				if (!excluded)
				{
					if (entry.ll() != null)
					{
						totalBytes += entry.ll().J.Length;
					}
					else
					{
						totalBytes += entry.M();
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Order matters: streams are closed and state reset first, then the archive target is
		/// checked, and entries are prepared only if that check passes.
		/// </summary>
		protected internal override bool ValidateOutput()
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			base.CleanUpAfterError();
			if (!base.ValidateOutput())
			{
				return false;
			}
			return PrepareEntries();
		}

		/// <summary>
		/// Walks the entries with state 3 and stops early once aborted is set. Each CryptoException
		/// is reported per entry, so a handler that lets it continue moves on to the next entry.
		/// </summary>
		private void ProcessEntries(bool selectedOnly)
		{
			state = 3;
			for (int index = 0; index < entries.F(); index++)
			{
				if (aborted)
				{
					break;
				}
				bool[] skip = new bool[1];
				// In selected mode the default is to skip excluded entries; the handler can flip
				// the answer either way.
				skip[0] = selectedOnly ? !entryIncluded[index] : false;
				NotifyEntryStatus(index, skip);
				if (skip[0])
				{
					continue;
				}
				if ((((ZipEntry)entries.x(index)).r() & filterFlags) != 0)
				{
					continue;
				}
				OnBeforeEntry(index);
				try
				{
					if (IsRecursive())
					{
						((ZipEntry)entries.x(index)).x(GetFileNamePart(((ZipEntry)entries.x(index)).o()));
					}
					ProcessEntry(index);
				}
				catch (CryptoException ex)
				{
					// State drops to 1 while the error is reported, so the handler sees the
					// component as not busy. If ReportError throws, state stays at 1.
					state = 1;
					ReportError(ex.n(), ex.o(), index, ((ZipEntry)entries.x(index)).o());
					state = 3;
				}
				NotifyEntryDone(index);
			}
			state = 1;
		}

		protected internal virtual void OnBeforeEntry(int index)
		{
		}

		protected internal abstract void ProcessEntry(int index);

		protected internal abstract void FinishArchive();

		protected internal abstract void CompleteArchive();

		/// <summary>
		/// Shared driver for Abort and RunOnList. When selectedOnly is true, an entry is included
		/// if its F() matches pattern and does not match outputDirectory, both compared without
		/// resolving paths. Any exception clears the entry list and resets state before it is
		/// rethrown.
		/// </summary>
		private void Run(bool selectedOnly, string pattern)
		{
			try
			{
				aborted = false;
				if (IsBusy())
				{
					ThrowError(125, "Component is busy.");
				}
				// State 1 means the archive is already open from an earlier pass, so OpenArchive
				// is skipped.
				if (state != 1)
				{
					OpenArchive();
				}
				FinishArchive();
				bytesProcessed = 0L;
				totalBytes = 0L;
				if (selectedOnly)
				{
					if (entryIncluded.Length < entries.F())
					{
						entryIncluded = new bool[entries.F()];
					}
					for (int index = 0; index < entries.F(); index++)
					{
						entryIncluded[index] = MatchPatternList(((ZipEntry)entries.x(index)).F(), pattern, false)
							&& !MatchPatternList(((ZipEntry)entries.x(index)).F(), outputDirectory, false);
						if (entryIncluded[index])
						{
							totalBytes = totalBytes + ((ZipEntry)entries.x(index)).M();
						}
					}
				}
				else
				{
					for (int index = 0; index < entries.F(); index++)
					{
						totalBytes = totalBytes + ((ZipEntry)entries.x(index)).M();
					}
				}
				ProcessEntries(selectedOnly);
				CompleteArchive();
			}
			catch (System.Exception ex)
			{
				entries.Clear();
				base.CleanUpAfterError();
				ThrowWrapped(ex);
			}
		}

		public new virtual void Abort()
		{
			// Despite its name, it runs the whole pass over every entry with no pattern selection.
			Run(false, "");
		}

		public virtual void RunOnList(string pattern)
		{
			Run(true, pattern);
		}

		protected internal virtual void CreateEntry()
		{
			entries.Add(new ZipEntry());
		}

		/// <summary>
		/// SetArchiveName comes first, and it raises code 125 while busy. The two streaming calls
		/// differ: base.SetStreamingMode turns off streamingMode, while SetStreamingMode(true)
		/// turns includeSubdirectories on.
		/// </summary>
		public virtual void Reset()
		{
			SetArchiveName("");
			entries.Clear();
			SetFilterFlags(0);
			base.SetStreamingMode(false);
			SetOutputToStream(false);
			SetOutputDirectory("");
			SetBaseDirectory("");
			SetKeepPaths(true);
			SetStreamingMode(true);
			SetEncoding("");
			aborted = false;
		}

		public override void Dispose(bool disposing)
		{
			Reset();
			base.Dispose(disposing);
		}

		public abstract void ExecuteOperation();

		public abstract void OpenArchive();

		/// <summary>
		/// Checks path against each non-empty, trimmed token of the '|'-separated list. A token
		/// matches if it is equal to the path, if it ends in a separator and is a prefix of the
		/// path, if it has a directory part and its file-name wildcard fits the path's file name,
		/// or if it is a bare wildcard that fits the file name.
		/// </summary>
		protected internal bool MatchPatternList(string path, string patterns, bool resolvePaths)
		{
			StringTokenizer2 tokens = new StringTokenizer2(patterns, "|");
			while (tokens.HasMoreTokens())
			{
				string pattern = tokens.NextToken().Trim();
				if (pattern.Length == 0)
				{
					continue;
				}
				// With resolvePaths set, the directory parts of both the pattern and the path are
				// resolved to full paths. A token whose resolution throws IOException is skipped.
				// The resolved path is kept for later tokens.
				if (resolvePaths)
				{
					if (!GetDirectoryPart(pattern).Equals(""))
					{
						try
						{
							string directory = new FileEntry2(GetDirectoryPart(pattern)).ResolvedFullPath();
							if (!EndsWithSeparator(directory))
							{
								directory = directory + DirectorySeparator;
							}
							pattern = directory + GetFileNamePart(pattern);
						}
						catch (System.IO.IOException)
						{
							continue;
						}
					}
					if (!GetDirectoryPart(path).Equals(""))
					{
						try
						{
							string directory = new FileEntry2(GetDirectoryPart(path)).ResolvedFullPath();
							if (!EndsWithSeparator(directory))
							{
								directory = directory + DirectorySeparator;
							}
							path = directory + GetFileNamePart(path);
						}
						catch (System.IO.IOException)
						{
							continue;
						}
					}
				}
				if (PathEquals(path, pattern))
				{
					return true;
				}
				// A pattern such as "logs/" matches everything under logs. A path shorter than the
				// pattern still matches when adding either separator makes it equal.
				if (EndsWithSeparator(pattern))
				{
					if (pattern.Length <= path.Length)
					{
						if (PathEquals(StringHelper.J(path, 0, pattern.Length), pattern))
						{
							return true;
						}
					}
					else if (!EndsWithSeparator(path))
					{
						if (PathEquals(path + "\\", pattern) || PathEquals(path + "/", pattern))
						{
							return true;
						}
					}
				}
				string patternName = GetFileNamePart(pattern);
				if (!patternName.Equals(pattern))
				{
					// Same directory is enough. Otherwise the path's directory must start with the
					// pattern's directory and the pattern must contain a wildcard, and that second
					// route applies only when includeSubdirectories is set.
					if (PathEquals(GetDirectoryPart(pattern), GetDirectoryPart(path))
						|| (includeSubdirectories && PathStartsWith(WithTrailingSlash(GetDirectoryPart(path)), WithTrailingSlash(GetDirectoryPart(pattern))) && HasWildcard(pattern)))
					{
						string fileName = GetFileNamePart(path);
						if (fileName.Length > 0 && PathMatchesWildcard(fileName, patternName))
						{
							return true;
						}
					}
				}
				else
				{
					if (HasWildcard(pattern) && PathMatchesWildcard(GetFileNamePart(path), pattern))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Both sides use '/' before comparing, and the comparison ignores case when the separator
		/// is not '/'. On such a system "a\B.txt" equals "A/b.TXT".
		/// </summary>
		protected internal bool PathEquals(string first, string second)
		{
			first = first.Replace(DirectorySeparator, '/');
			second = second.Replace(DirectorySeparator, '/');
			if (!UsesForwardSlash)
			{
				first = first.ToUpper();
				second = second.ToUpper();
			}
			return first.Equals(second);
		}

		private string WithTrailingSlash(string path)
		{
			string normalized = path.Replace('\\', '/');
			return normalized.EndsWith("/") ? normalized : normalized + "/";
		}

		protected internal bool PathStartsWith(string path, string prefix)
		{
			if (!UsesForwardSlash)
			{
				path = path.ToUpper();
				prefix = prefix.ToUpper();
			}
			return path.StartsWith(prefix);
		}

		protected internal bool PathMatchesWildcard(string name, string pattern)
		{
			if (!UsesForwardSlash)
			{
				name = name.ToUpper();
				pattern = pattern.ToUpper();
			}
			return WildcardMatcher2.IsMatch(name, pattern);
		}

		/// <summary>
		/// '?' and '*' always count as wildcards; '[' counts unless a backslash comes right before
		/// it, so "[abc]" is a pattern and "\[abc]" is not.
		/// </summary>
		protected internal bool HasWildcard(string pattern)
		{
			for (int index = 0; index < pattern.Length; index++)
			{
				char current = pattern[index];
				if (current == '?' || current == '*')
				{
					return true;
				}
				if (current == '[' && !(index != 0 && pattern[index - 1] == '\\'))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true only for an existing directory; AddEntry relies on this to treat an
		/// existing directory at the target path as a directory entry.
		/// </summary>
		protected internal bool FileExists(string path)
		{
			return new FileEntry2(path).IsDirectory();
		}

		/// <summary>
		/// Accepts either separator character whatever the platform; an empty string gives false.
		/// </summary>
		protected internal bool EndsWithSeparator(string path)
		{
			if (path.Length == 0)
			{
				return false;
			}
			char last = path[path.Length - 1];
			return last == '/' || last == '\\';
		}

		/// <summary>
		/// Makes ExtractEntry add up its own block counts instead of asking the source for a
		/// running total.
		/// </summary>
		protected internal override bool IsSingleEntry()
		{
			return true;
		}

		protected internal static int DefaultListSize = 256;
	}
}
