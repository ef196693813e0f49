/*
 * Implements a cache tag for scripts: the constructor validates the tag's attributes, Execute2
 * decides per request whether to replay a cached copy or start recording a new one, and Invalidate
 * and SaveCache persist results afterwards. IsCacheValid judges freshness from the cache file's
 * stored timestamp, checked against the script's last write time and then against either a
 * dependency list or a duration in minutes. A replay sets complete, which makes Invalidate skip
 * saving. Recording wraps the request's input source in a CacheTeeStream, whose cache side
 * SaveCache closes. Execute2 must run before Invalidate and SaveCache, because it sets cacheFile,
 * cacheKey and cacheStream.
 */
using System;
using System.IO;

namespace SqlFunctions
{
	internal sealed class CacheTag : IDataBinding
	{
		private ScriptNode node;
		private string name = null;
		private CacheTeeStream cacheStream = null;
		private string priority = "default";
		/// <summary>
		/// Minutes. -1 means no duration was given, so an explicit duration="-1" also counts as
		/// absent in the constructor's check.
		/// </summary>
		internal long Duration = -1;
		private FormatTemplate file = null;
		private FormatTemplate dependency = null;
		private FormatTemplate recurseDependency = null;
		private FormatTemplate key = null;
		private FormatTemplate update = null;
		private string cacheFile = null;
		private string table = null;
		/// <summary>
		/// Built by Execute2 from the request URL and the key template. When key is used, this
		/// class reads and writes no cache file.
		/// </summary>
		private string cacheKey = null;
		/// <summary>
		/// Execute2 clears this for .rst or .aspx scripts that have an input source. It picks text
		/// replay (true) or raw byte copy (false), and a new recording starts only when it is
		/// false.
		/// </summary>
		public bool ShouldCache = true;
		/// <summary>
		/// Set once a cached copy has been fully replayed, so that Invalidate does not save over
		/// it.
		/// </summary>
		private bool complete = false;
		private int format = 0;
		private string scriptPath = null;

		public CacheTag(ScriptNode node)
		{
			this.node = node;
			name = Descriptor.QualifiedName(node);
			this.scriptPath = this.node.bzo.cao;

			OperationFactory.Create(this.node.f());

			// The tag is rejected unless ScriptNode2.ScriptStrings matches node.f().x(). The error
			// message names node.f().g() as the parent.
			bool isScriptChild = ScriptNode2.ScriptStrings.Matches(this.node.f().x());
			if (!isScriptChild)
			{
				string tagName = name;
				string[] parts =
				{
					"Only results of a script can be cached, ",
					name,
					" cannot be a child of ",
					this.node.f().g(),
					"."
				};
				throw new ParseFailure(tagName, String.Concat(parts), node);
			}

			// Process the attributes.
			IObjectHolder attributes = node.bzh.CreateIterator();
			// Attributes are handled in order, so a repeated attribute keeps its last value. Any
			// name not listed below throws a ParseFailure.
			while (attributes.IsDirty())
			{
				TagAttribute attribute = (TagAttribute) attributes.GetObject();
				string attributeName = attribute.J();
				string attributeValue = attribute.y();

				if (attributeName.Equals("duration"))
				{
					try
					{
						// Non-numeric or out-of-range text makes int.Parse throw, and that is
						// reported as a ParseFailure. For example, "10" gives 10 minutes.
						Duration = int.Parse(attributeValue);
					}
					catch (Exception)
					{
						throw new ParseFailure(name, "Duration is specifed as number of minutes a feed may be cached before it is refreshed, '" + attributeValue + "' does not represent minutes.", node);
					}
				}
				else if (attributeName.Equals("file"))
				{
					file = new FormatTemplate(attributeValue, node);
				}
				else if (attributeName.Equals("key"))
				{
					key = new FormatTemplate(attributeValue, node);
				}
				else if (attributeName.Equals("update"))
				{
					update = new FormatTemplate(attributeValue, node);
				}
				else if (attributeName.Equals("priority"))
				{
					attributeValue = attributeValue.ToLower();
					// Both spellings, notremoveable and notremovable, are accepted. The value is
					// lower-cased first, so "High" is stored as high.
					bool isKnown = attributeValue.Equals("low") || attributeValue.Equals("belownormal") || attributeValue.Equals("normal") || attributeValue.Equals("abovenormal") ||
					               attributeValue.Equals("high") || attributeValue.Equals("notremoveable") || attributeValue.Equals("notremovable");
					if (!isKnown)
					{
						throw new ParseFailure(name, "Cache priority must be one of the following: Low, BelowNormal, Normal, AboveNormal, High, NotRemovable.", node);
					}

					priority = attributeValue;
				}
				else if (attributeName.Equals("dependency"))
				{
					dependency = new FormatTemplate(attributeValue, node);
				}
				else if (attributeName.StartsWith("recursedep"))
				{
					recurseDependency = new FormatTemplate(attributeValue, node);
				}
				else if (attributeName.Equals("format"))
				{
					attributeValue = attributeValue.ToLower();
					bool isRss = attributeValue.Equals("rss");
					if (isRss)
					{
						format = 0;
					}
					else
					{
						throw new ParseFailure(name, "Format must be one of the following: Rss.", node);
					}
				}
				else if (attributeName.Equals("table"))
				{
					table = attributeValue;
				}
				else
				{
					throw new ParseFailure(name, "Unknown attribute " + attributeName + ".", node);
				}
			}

			// A file cache needs a duration or a dependency to judge freshness. A key-only tag
			// passes because file is null.
			bool isValid = Duration != -1 || dependency != null || file == null;
			if (!isValid)
			{
				throw new ParseFailure(GetKeywordName(), "The 'duration' (in minutes) or dependency must be specified to use the file cache.", node);
			}

			// Example: a tag with only duration="5" fails here, because it has neither a file nor
			// a key.
			isValid = file != null || key != null;
			if (!isValid)
			{
				throw new ParseFailure(GetKeywordName(), "Either a file or a key must be specified to cache contents.", node);
			}
		}

		/// <summary>
		/// Saves the given feed to the cache file.
		/// </summary>
		public void Invalidate(RequestContext context, ObjectList items)
		{
			// Nothing is saved after a replay, or when Execute2 set neither a file nor a key.
			bool skip = complete || cacheFile == null && cacheKey == null;
			if (!skip)
			{
				try
				{
					// A key alone saves nothing here. Exceptions from FeedCache.SaveFeedToCache
					// are discarded.
					skip = cacheFile == null;
					if (!skip)
					{
						FeedCache.SaveFeedToCache(context, items, cacheFile);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Checks to see if the current cached file is still valid.  If so, replays it; otherwise opens a cache file.
		/// </summary>
		public void Execute2(RequestContext context)
		{
			// ShouldCache is turned off only for .rst or .aspx scripts that have an input source.
			// A null scriptPath leaves it unchanged.
			bool skip = this.scriptPath == null || !this.scriptPath.EndsWith(".rst") && !this.scriptPath.EndsWith(".aspx") || context.GetInputSource() == null;
			if (!skip)
			{
				ShouldCache = false;
			}

			skip = key == null;
			if (!skip)
			{
				// Key mode only records this key, which Invalidate treats as a reason not to skip.
				// The file branch is not used at all.
				cacheKey = MelmeTroUtils.GetCurrentRequestUrl() + "_" + key.Evaluate(context);
			}
			else
			{
				string filePath = file.Evaluate(context);
				cacheFile = MelmeTroUtils.ResolvePath(context, filePath);

				IFileSystem fileService = (IFileSystem) context.CreateService("file.service");
				long[] timestamp = new long[1];

				// timestamp is a one-element array, so IsCacheValid can return the cache file's
				// stored time alongside its result.
				skip = !IsCacheValid(context, timestamp, fileService);
				if (!skip)
				{
					bool canServe = this.CanServeCache(context, filePath, timestamp[0]);
					skip = !canServe;
					if (!skip)
					{
						// ShouldCache true replays through the MTV text writer. False copies raw
						// bytes into the input source.
						skip = !ShouldCache;
						if (!skip)
						{
							ReadCacheAsText(context, fileService);
						}
						else
						{
							this.CopyCacheToOutput(context, fileService);
						}
					}
					else
					{
						complete = true;
					}
				}
				else
				{
					// A stale or missing cache is recorded only when ShouldCache is false. Then
					// everything later written to the request's source also goes into a buffered
					// CacheFileStream.
					skip = ShouldCache;
					if (!skip)
					{
						try
						{
							CacheFileStream fileStream = new CacheFileStream(cacheFile, context);
							CacheTeeStream teeStream = new CacheTeeStream(context.GetInputSource(), fileStream, context);

							cacheStream = teeStream;
							context.SetSource(teeStream);
						}
						catch (Exception ex)
						{
							// A failure here is passed to context.S.O. The request goes on without
							// recording, and cacheStream stays null.
							context.S.O("Could not open the cache file " + cacheFile + ".", ex);
						}
					}
				}
			}
		}

		/// <summary>
		/// Determines if the cached file is still valid.
		/// </summary>
		private bool IsCacheValid(RequestContext context, long[] timestamp, IFileSystem fileService)
		{
			string forceUpdate;

			bool skip;
			bool isValid;

			// If an update template exists and StringSlicer.t accepts its evaluated value with
			// "true", the cache counts as stale without looking at the file.
			skip = update == null;
			if (!skip)
			{
				forceUpdate = update.Evaluate(context);
				skip = !StringSlicer.t(forceUpdate, "true");
				if (!skip)
				{
					return false;
				}
			}

			try
			{
				// Any failure reading this value, for example when the cache file is not there,
				// counts as stale.
				timestamp[0] = fileService.GetFileSize(cacheFile);
			}
			catch (Exception)
			{
				return false;
			}

			FileHandle script = new FileHandle(this.scriptPath);
			// The cache is valid only if the script was last written strictly before the stored
			// time. An equal time counts as stale.
			skip = script.GetLastWriteTimeMillis() < timestamp[0];
			if (!skip)
			{
				isValid = false;
			}
			else
			{
				skip = dependency == null;
				if (!skip)
				{
					string dependencies = dependency.Evaluate(context);
					// An empty evaluated dependency list throws, rather than falling back to the
					// duration.
					skip = !Utilities.IsNullOrEmpty(dependencies);
					if (!skip)
					{
						throw new DetailedException(GetKeywordName(), "The dependency list should not be empty.");
					}

					// Recursion is on only when recursedep is present and parses as true.
					// Unparseable text counts as false.
					bool recurse = recurseDependency != null && Utilities.ParseBoolOrDefault(recurseDependency.Evaluate(context), false);
					isValid = !AreDependenciesModified(timestamp[0], dependencies, recurse, fileService);
				}
				else
				{
					// Example: a stored time of 1,000,000 ms with Duration 5 stays valid until the
					// current Unix time passes 1,300,000 ms.
					isValid = timestamp[0] + Duration * 60 * 1000 > SystemUtil.GetUnixTimeMilliseconds();
				}
			}

			return isValid;
		}

		/// <summary>
		/// Returns true or false, as to whether the specified dependencies are stale.
		/// </summary>
		private bool AreDependenciesModified(long timestamp, string dependencies, bool recurse, IFileSystem fileService)
		{
			// The list is comma-separated and trimmed. The first path found newer than the
			// timestamp ends the scan with true.
			ObjectList paths = MelmeTroUtils.SplitTrimmed(dependencies, ",");
			int index = 0;

			while (index < paths.GetCount())
			{
				string path = (string) paths.GetAt(index);

				try
				{
					if (fileService is IFileStore)
					{
						IFileStore store = (IFileStore) fileService;
						if (IsPathModified(timestamp, path, recurse, store))
						{
							return true;
						}
					}
					else
					{
						if (recurse)
						{
							// This exception is thrown inside the try, so the catch below wraps it
							// again with the dependency path.
							throw new DetailedException(GetKeywordName(), "File service does not support Recurse Dependency mode. " + fileService.ToString());
						}

						if (fileService.GetFileSize(path) > timestamp)
						{
							return true;
						}
					}
				}
				catch (Exception ex)
				{
					// Every failure for a single path, including the recursion error above,
					// becomes one DetailedException naming that path.
					throw new DetailedException(GetKeywordName(), "Could not check the last modified time for the dependency: " + path + ". The error was " + ExceptionFormatter.L(ex));
				}

				index++;
			}

			return false;
		}

		/// <summary>
		/// Recursively checks to see if the specified dependendies are stale, including any
		/// contained dependencies.  Uses depth-first search.
		/// </summary>
		private bool IsPathModified(long timestamp, string path, bool recurse, IFileStore store)
		{
			if (store.GetFileSize(path) > timestamp)
			{
				return true;
			}

			// Only paths for which store.wj returns "dir" are listed. The path itself has already
			// been compared above.
			if (Utilities.EqualsInvariant(store.wj(path, ""), "dir"))
			{
				MTX[] entries = store.Query(path, "*", "");

				for (int index = 0; entries != null && index < entries.Length; index++)
				{
					string entryPath = entries[index].I;

					// Direct files in a directory are always compared. Subdirectories are
					// descended depth-first only when recurse is true.
					if (Utilities.EqualsInvariant(store.wj(entryPath, ""), "dir"))
					{
						if (recurse && IsPathModified(timestamp, entryPath, recurse, store))
						{
							return true;
						}
					}
					else
					{
						if (store.GetFileSize(entryPath) > timestamp)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Reads a cached feed from the file and copies it to the output.
		/// </summary>
		private void CopyCacheToOutput(RequestContext context, IFileSystem fileService)
		{
			StreamWrapper input = null;

			try
			{
				// The bytes are copied in chunks of 204800 bytes (200 × 1024), so large cache
				// files are never held whole.
				byte[] chunk = new byte[204800];
				input = (StreamWrapper) fileService.OpenRead(cacheFile, "r", false);
				int count = 0;

				// StreamWrapper.ReadBlock turns a zero-byte read into -1, which ends this loop.
				while ((count = input.Read(chunk)) != -1)
				{
					context.GetInputSource().WriteBlock(chunk, 0, count);
				}

				// Reached only after the whole file has been copied. If any failure is swallowed
				// first, complete stays false and Invalidate may still save.
				complete = true;
			}
			catch (Exception)
			{
			}
			finally
			{
				if (input != null)
				{
					try
					{
						input.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Reads a cached feed from the file as text.
		/// </summary>
		private void ReadCacheAsText(RequestContext context, IFileSystem fileService)
		{
			StreamWrapper input = null;
			MTV writer = new MTV(context);

			try
			{
				byte[] chunk = new byte[204800];
				input = (StreamWrapper) fileService.OpenRead(cacheFile, "r", false);
				int count = 0;
				System.Text.Decoder decoder = System.Text.Encoding.UTF8.GetDecoder();
				// Sized by GetMaxCharCount, so one full chunk always fits when decoded.
				char[] chars = new char[System.Text.Encoding.UTF8.GetMaxCharCount(chunk.Length)];

				while ((count = input.Read(chunk)) != -1)
				{
					// One decoder is kept across chunks, so a multi-byte UTF-8 character split
					// across a chunk boundary is decoded whole.
					int charCount = decoder.GetChars(chunk, 0, count, chars, 0);
					writer.x(new string(chars, 0, charCount));
				}

				// As with the byte copy, complete is set only when the whole file has been read
				// without an exception.
				complete = true;
			}
			catch (Exception)
			{
			}
			finally
			{
				if (input != null)
				{
					try
					{
						input.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Determines whether the cached copy may be served.
		/// </summary>
		private bool CanServeCache(RequestContext context, string path, long timestamp)
		{
			// Returns true for every input, so Execute2 replays whenever IsCacheValid succeeds.
			bool canServe = true;
			bool result = canServe;

			return result;
		}

		public bool IsComplete()
		{
			bool isComplete = complete;
			return isComplete;
		}

		public void SaveCache(RequestContext context, Exception error)
		{
			try
			{
				// The cache file is written only if recording started and the request ended
				// without an error. Closing the tee's cache side makes CacheFileStream write its
				// buffered bytes to cacheFile.
				bool skip = cacheStream == null || error != null;
				if (!skip)
				{
					cacheStream.CloseCacheFile();
				}
			}
			catch (Exception ex)
			{
				context.S.O("Could not write to the cache.", ex);
			}
		}

		public string GetKeywordName()
		{
			string keywordName = name;
			return keywordName;
		}

		public void Serialize(CodeBuilder builder)
		{
			// With a DefaultCodeBuilder this always throws through RejectStandaloneCompile. Other
			// builders are only told the keyword is unsupported.
			bool isDefault = builder is DefaultCodeBuilder;
			if (isDefault)
			{
				RejectStandaloneCompile((DefaultCodeBuilder) builder);
			}
			else
			{
				builder.Unsupported(GetKeywordName());
			}
		}

		/// <summary>
		/// Cache tags are only compiled through the root keyword.
		/// </summary>
		private void RejectStandaloneCompile(DefaultCodeBuilder builder)
		{
			throw new DetailedException(GetKeywordName(), "MIRORELCacheKeyWord only should be compiled via MIRORELRootKeyWord.");
		}

		public string CompileToString(CodeBuilder builder)
		{
			string result;

			bool isDefault = builder is DefaultCodeBuilder;
			if (isDefault)
			{
				result = Compile((DefaultCodeBuilder) builder);
			}
			else
			{
				builder.Unsupported(GetKeywordName());

				result = null;
			}

			return result;
		}

		private string Compile(DefaultCodeBuilder builder)
		{
			string variableName;

			bool hasNode = node != null;
			if (hasNode)
			{
				builder.WriteSource(node).NewLine();
			}

			// The order of these arguments is the order used in the generated declaration. The
			// last entry is passed as a literal string.
			object[] arguments =
			{
				GetKeywordName(),
				Duration,
				file,
				key,
				priority,
				dependency,
				recurseDependency,
				format,
				table,
				update,
				"getFileBeingParsed()"
			};
			variableName = builder.DeclareVariable("MIRORELCacheKeyWord", arguments);
			builder.EndStatement();

			return variableName;
		}

		/// <summary>
		/// Replaces the script path that IsCacheValid uses for the script's last write time, and
		/// that Execute2 uses for its .rst or .aspx check.
		/// </summary>
		public void SetRootPath(string path)
		{
			this.scriptPath = path;
		}

		internal static KeywordScope Descriptor = new KeywordScope("cache", "mirorel:cache", "api:cache", "arc:cache", new string[0]);
	}
}
