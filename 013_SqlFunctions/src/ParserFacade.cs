using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace SqlFunctions 
{
	internal sealed class ParserFacade : InteractiveSession, IDocumentSink
	{
		public ParserFacade(object writer, object owner) : base(owner)
		{
			if (writer is IJsonWriter)
			{
				this.writer = (IJsonWriter)writer;
			}
			this.reader = new JsonTreeReader(this, base.SyncRoot);
			this.State.V("UTF-8");
			try
			{
				// Resetting in the constructor puts every field and the reader into the same state
				// as a later reset; an error from it is not allowed to stop construction.
				GetIncludeIv();
			}
			catch (TlsException)
			{
			}
		}

		// <summary>
		// Returns whether DOM is being built or not.
		// </summary>
		// <returns>true, if DOM is being built; false, otherwise.</returns>
		public bool GetOaepParams()
		{
			bool retval = this.reader.GetIncludeIv();
			return retval;
		}
		
		// <summary>
		// Sets whether to build DOM or not.
		// </summary>
		// <param name="buildDOM">true, to build DOM; false, otherwise.</param>
		public void SetFlag(bool buildDOM) 
		{ 
			this.reader.SetBuildDom(buildDOM);
		}
		
		private JsonTreeReader reader;
		private bool keepOpen;
		private IJsonWriter writer;
		private string inputText = "";
		private System.Text.StringBuilder buffer = new System.Text.StringBuilder();
		private string sourcePath = "";
		private string recordFile = "";
		private bool ownsStream = false;
		private bool isProcessing = false;
		private StreamWrapper2 inputStream = null;
		private StreamWrapper2 outputStream = null;
		private bool closeInputStream = true;
		private bool closeOutputStream = true;
		private bool prettyPrint = false;
		private string errorPath = "";
		private bool returnRaw = true;
		private bool optionFlag = true;
		private ParseState state = new ParseState();
		
		// <summary>
		// Sets a string for input data to process.
		// </summary>
		// <param name="text">a string for input data to process.</param>
		public void SetInputText(string text)
		{
			inputText = text;
		}
		
		public void SetBufferText(string strContent)
		{
			buffer = new System.Text.StringBuilder();
			buffer.Append(strContent);
		}
		
		// <summary>
		// Sets the path of the file holding the input data to process.
		// </summary>
		// <param name="path">path of the file holding the input data.</param>
		public void SetSourcePath(string path)
		{
			sourcePath = path;
		}

		public void SetRecordFile(string path)
		{
			recordFile = path;
		}

		public void SetKeepOpen(bool value)
		{
			keepOpen = value;
		}

		public void SetBuildDom(bool isRawString)
		{
			returnRaw = isRawString;
		}
		
		public AttributeList UpdateLastActivity()
		{
			AttributeList retval = this.reader.GetSelectedNodes();
			return retval;
		}
		
		public string GetCharsetMode()
		{
			string retval = this.reader.GetCurrentValue();
			return retval;
		}
		
		public void RejectUnsupported(string processingOption)
		{
			// Only values accepted by StringUtil.fY are allowed; anything else is rejected with
			// code 702.
			bool flag = StringUtil.fY(processingOption);
			if (!flag)
			{
				throw new TlsException(702, "Not yet implemented.");
			}
		}

		public int GetDepth()
		{
			int retval = this.reader.GetCurrentIndex();
			return retval;
		}

		// <summary>
		// Sets the path whose presence in the processed data raises an error.
		// </summary>
		// <param name="path">the path to check after processing.</param>
		public void SetCharset(string path)
		{
			this.errorPath = path;
		}

		public string GetSynchronizeEvents()
		{
			string retval = this.reader.GetLastValue();
			return retval;
		}
		
		public void SetRecordText(string xpathNotation)
		{
			this.reader.SelectPathOrThrow(xpathNotation);
		}

		public string GetStatus()
		{
			string retval = this.reader.GetNodeText();
			return retval;
		}

		public void ValidateSupported(string parserLevel)
		{
			bool flag = StringUtil.fY(parserLevel);
			if (!flag)
			{
				throw new TlsException(702, "Not yet implemented.");
			}
		}

		public int GetKeySize()
		{
			int retval = this.reader.GetContentFlags();
			return retval;
		}
		
		public void SetOptionValue(int parserLevel)
		{
			this.reader.SetContentFlags(parserLevel);
		}

		// <summary>
		// Resets the receiver to its initial state.
		// </summary>
		public void GetIncludeIv()
		{
			// Options set through ApplyConfig, such as closeInputStream and prettyPrint, are not
			// touched here and survive a reset.
			errorPath = "";
			inputText = "";
			buffer = new System.Text.StringBuilder();
			sourcePath = "";
			recordFile = "";
			keepOpen = false;
			returnRaw = true;
			ownsStream = false;
			isProcessing = false;
			reader.Restart();
			state.Reset();
		}

		// <summary>
		// Starts processing input data specified by other setter methods.
		// </summary>
		public void UpdateDeadline()
		{
			// A multi-record input format (any value other than 0) cannot be combined with DOM
			// building.
			bool flag = reader.GetError() == 0 || !GetOaepParams();
			if (!flag)
			{
				throw new TlsException(202, "When InputFormat is not SINGLE(0), BuildDOM should be set to false.");
			}
			// A stream or a non-empty file path takes precedence over the text set with
			// SetInputText, which is only used when neither is present.
			flag = (inputStream == null && this.GetLength(sourcePath) <= 0);
			if (!flag)
			{
				try
				{
					reader.Restart();
					flag = this.GetLength(sourcePath) > 0;
					if (!flag)
					{
						// For a stream supplied by the caller, whether it is closed afterwards
						// follows the CloseInputStreamAfterProcess option; a file opened here is
						// always closed.
						ownsStream = closeInputStream;
					}
					else
					{
						inputStream = new FileContentStream(this.sourcePath);
						ownsStream = true;
					}

					TextReader sr = LockSignal.r(inputStream, State.Q());
					// The input is passed to the reader in 128K-character chunks, so a large file
					// is never held whole in memory here.
					const int bufferSize = 131072; // 128KB
					char[] arr = new char[bufferSize];
					int len;

					while ((len = sr.Read(arr, 0, bufferSize)) > 0)
					{
						this.reader.WriteChars(arr, 0, len);
					}
				}
				catch (IOException ioe)
				{
					throw new TlsException(305, "Can't read file \"" + this.sourcePath + "\": " + TlsException.V(ioe));
				}
				finally
				{
					// Close errors are ignored so they cannot replace an exception already leaving
					// the try block; the field is cleared so the next run does not reuse a closed
					// stream.
					if (ownsStream && inputStream != null)
					{
						try
						{
							inputStream.CloseStream();
						}
						catch (IOException)
						{
						}
						inputStream = null;
					}
				}
			}
			else
			{
				this.reader.WriteText(this.inputText);
			}
			// After processing, if the error path is set and present in the data, the text at that
			// path is raised as an error with code 0.
			flag = this.errorPath.Length > 0;
			if (flag)
			{
				flag = !this.reader.HasPath(this.errorPath);
				if (!flag)
				{
					this.reader.SelectPathOrThrow(this.errorPath);
					throw new TlsException(0, this.reader.GetNodeText());
				}
			}
		}

		// <summary>
		// Feeds characters to process.
		// </summary>
		// <param name="cbuf">char array to add.</param>
		// <param name="off">start offset in cbuf.</param>
		// <param name="len">number of characters to read.</param>
		public void AppendChars(char[] cbuf, int off, int len)
		{
			this.reader.WriteChars(cbuf, off, len);
		}

		public bool IsValidPath(string command)
		{
			return (this.reader.HasPath(command));
		}

		public bool IsValidName(string xpathExpression)
		{
			return (this.reader.TrySelectPath(xpathExpression));
		}

		public int GetLengthAt(int result)
		{
			return (this.reader.GetContextStack().U(result));
		}

		public string GetStringAt(int result)
		{
			return (this.reader.GetContextStack().r(result));
		}

		public int GetError()
		{
			return (this.reader.GetContextStack().W());
		}

		/// <summary>
		/// Each option is read when the reader asks for a value and written otherwise; a query
		/// returns the current setting as text, a write returns an empty string. Unknown names go
		/// to the base class.
		/// </summary>
		protected internal override string ApplyConfig(ConfigReader ipg)
		{
			if (ipg.c("CacheContent"))
			{
				if (ipg.Q())
				{
					return "" + this.reader.IsCompactBuffer();
				}
				else
				{
					this.reader.SetCompactBuffer(ipg.c());
				}
			}
			else if (ipg.c("ReturnRawString"))
			{
				if (ipg.Q())
				{
					return (!this.reader.GetRecordFile() ? "True" : "False");
				}
				else
				{
					this.reader.SetAllFlags(!ipg.c());
				}
			}
			else if (ipg.c("IgnoreExtraChars"))
			{
				if (ipg.Q())
				{
					return (this.reader.GetSynchronizeEvents() ? "True" : "False");
				}
				else
				{
					this.reader.SetIgnoreExtraChars(ipg.c());
				}
			}
			else if (ipg.c("FireEventsOnBrackets"))
			{
				if (ipg.Q())
				{
					return (this.reader.UsesCustomEventQueue() ? "True" : "False");
				}
				else
				{
					this.reader.SetCustomEventQueue(ipg.c());
				}
			}
			else if (ipg.c("XPathZeroBased"))
			{
				if (ipg.Q())
				{
					return (this.reader.IsPreserveOrder() ? "True" : "False");
				}
				else
				{
					this.reader.SetPreserveOrder(ipg.c());
				}
			}
			else if (ipg.c("TrackNameStackIndexes"))
			{
				if (ipg.Q())
				{
					return (this.reader.IsTrackArrays() ? "True" : "False");
				}
				else
				{
					this.reader.SetTrackArrays(ipg.c());
				}
			}
			else if (ipg.c("FireEndElementBeforeStackUpdate"))
			{
				if (ipg.Q())
				{
					return "" + this.reader.GetCharset();
				}
				else
				{
					this.reader.SetSuppressEvents(ipg.c());
				}
			}
			else if (ipg.c("StringProcessingOptions"))
			{
				if (ipg.Q())
				{
					return "" + this.GetKeySize();
				}
				else
				{
					this.SetOptionValue(ipg.e());
				}
			}
			else if (ipg.c("XpathNotation"))
			{
				if (ipg.Q())
				{
					return "" + this.reader.GetCharsetMode();
				}
				else
				{
					this.reader.SetKind(ipg.e());
				}
			}
			else if (ipg.c("CloseInputStreamAfterProcess"))
			{
				if (ipg.Q())
				{
					return "" + this.closeInputStream;
				}
				else
				{
					this.closeInputStream = ipg.c();
				}
			}
			else if (ipg.c("CloseOutputStreamAfterProcess"))
			{
				if (ipg.Q())
				{
					return "" + this.closeOutputStream;
				}
				else
				{
					this.closeOutputStream = ipg.c();
				}
			}
			else if (ipg.c("ShowXTextForComplexElement"))
			{
				if (ipg.Q())
				{
					return (this.reader.IsValidateContent() ? "True" : "False");
				}
				else
				{
					this.reader.SetValidateContent(ipg.c());
				}
			}
			else if (ipg.c("RecordStartDelimiter"))
			{
				if (ipg.Q())
				{
					return this.reader.GetOaepParams();
				}
				else
				{
					this.reader.SetRecordStartDelimiter(ipg.L());
				}
			}
			else if (ipg.c("RecordEndDelimiter"))
			{
				if (ipg.Q())
				{
					return this.reader.HasPendingWork();
				}
				else
				{
					this.reader.SetRecordEndDelimiter(ipg.L());
				}
			}
			else if (ipg.c("InputFormat"))
			{
				if (ipg.Q())
				{
					return "" + this.reader.GetError();
				}
				else
				{
					this.reader.SetInputFormat(ipg.e());
				}
			}
			else if (ipg.c("PrettyPrint"))
			{
				if (ipg.Q())
				{
					return "" + this.prettyPrint;
				}
				else
				{
					this.prettyPrint = ipg.c();
				}
			}
			else if (ipg.c("FireEventsForXML"))
			{
				if (ipg.Q())
				{
					return "" + this.reader.IsTrackCurrentValue();
				}
				else
				{
					// This option drives both the event queue setting and value tracking from one
					// boolean.
					this.reader.SetCustomEventQueue(ipg.c());
					this.reader.SetTrackCurrentValue(ipg.c());
				}
			}
			else
			{
				return (base.ApplyConfig(ipg));
			}
			return "";
		}

		/// <summary>
		/// Disposes the receivers. Allows this method to be invoked repeatedly.
		/// </summary>
		public override void DisposeManaged(bool waitForGc)
		{
			// The null check lets this run when the reader was never created or on repeated calls.
			if (reader != null)
			{
				reader.Dispose();
			}
			
			base.DisposeManaged(waitForGc);
		}

		public override void Report(int errorCode, string errorType)
		{
			// Events are dropped when no IJsonWriter was passed to the constructor.
			if (writer != null)
			{
				writer.WriteNamed(errorCode, errorType);
			}
		}
		
		public void Open(string x)
		{
			if (writer != null)
			{
				writer.WriteRaw(x);
			}
		}
		
		public void NotifyClose(string x)
		{
			if (writer != null)
			{
				writer.WriteComment(x);
			}
		}
		
		public void NotifyText(string x)
		{
			if (writer != null)
			{
				writer.WriteText(x);
			}
		}

		public void NotifyStep(string x)
		{
			if (writer != null)
			{
				writer.WriteAttribute(x);
			}
		}
	}

	internal sealed class ParseState
	{
		public void Reset()
		{
			items.Clear();
			group = null;
			count = 0;
		}

		private AttributeList items = new AttributeList();
		private System.Text.StringBuilder text = new System.Text.StringBuilder();
		
		private hlG group = null;
		private int count = 0;
	}

	internal sealed class PathNode2 : AuthenticationBase
	{
		private PathNode2 parent;
		private PathNode2 previous;

		internal int position;
		
		private PathNode2 next;
		private PathNode2 firstChild;
		private PathNode2 lastChild;

		internal int rank;

		internal int originalIndex;

		private int childCount = 0;
		private string nodeName = "";	// NODE NAME
		private int occurrence = 0;
		
		internal TextBuilder2 values = new TextBuilder2();

		private int level = 0;
		
		
		// <summary>
		// The empty default constructor.
		// </summary>
		public PathNode2()
		{
			
		}
		
		// <summary>
		// Creates an unnamed node.
		// </summary>
		// <param name="parent">the parent to initialize on.</param>
		// <param name="pos">the 0-based index position to initialize on.</param>
		public PathNode2(PathNode2 parent, int pos) : this(parent, "", pos)
		{
			
		}
		

		// <summary>
		// Creates a named node.
		// </summary>
		// <param name="parent">the parent to initialize on.</param>
		// <param name="name">the node name to initialize on.</param>
		// <param name="pos">the 0-based index position to initialize on.</param>
		public PathNode2(PathNode2 parent, string name, int pos)
		{
			nodeName = name;
			this.parent = parent;
			position = pos;
			originalIndex = pos;
		}

		public int GetLevel()
		{
			int retval = this.level;
			return retval;
		}

		public void SetLevel(int namedFlags)
		{
			this.level = namedFlags;
		}
		
		// <summary>
		// Gets the node name.
		// </summary>
		// <returns>the node name of this node.</returns>
		public string GetName()
		{
			return this.nodeName;
		}
		
		// <summary>
		// Sets the node name.
		// </summary>
		// <param name="name">the node name to set.</param>
		public void SetName(string name)
		{
			this.nodeName = name;
		}

		// <summary>
		// Returns a name of the node position. The name is the node name if set.
		// The index is shown otherwise.
		// </summary>
		// <returns></returns>
		private string GetDisplayName()
		{
			string retval;
			if (nodeName.Length > 0)
			{
				retval = nodeName;
			}
			else
			{
				// Unnamed nodes show their occurrence index, which is only set when a selector
				// picked this node by index.
				retval = "[" + occurrence + "]";
			}
			return retval;
		}
		
		// <summary>
		// Returns the path of this node, in JSON path notation or in slash notation.
		// </summary>
		// <returns>path notation of this node.</returns>
		public string GetPath(bool isNamespaceOn)
		{
			string retval = isNamespaceOn ? GetJsonPath() : GetSimplePath();
			return (retval);
		}
		
		// <summary>
		// Returns the slash-separated path of this node.
		// </summary>
		// <returns></returns>
		public string GetSimplePath()
		{
			string xpath = "";
			if (parent != null)
			{
				xpath = parent.GetSimplePath();
			}
			string retval = xpath + "/" + GetDisplayName();
			return retval;
		}

		// <summary>
		// Returns the JSON path segment of this node.
		// </summary>
		// <returns>Returns the JSON path segment of this node.</returns>
		private string GetJsonSegment()
		{
			string retval;
			if (nodeName.Length > 0)
			{
				// A node named "json" is taken as the root and printed as "$"; every other name is
				// quoted in brackets, so a path reads like "$['a'][0]['b']".
				if (nodeName.Equals("json"))
				{
					retval = "$";
				}
				else
				{
					retval = @"['" + nodeName + @"']";
				}
			}
			else
			{
				retval = "[" + occurrence + "]";
			}
			return retval;
		}

		// <summary>
		// Returns the JSON path of this node.
		// </summary>
		// <returns>Returns the JSON path of this node.</returns>
		public string GetJsonPath()
		{
			string xpath = "";
			if (parent != null)
			{
				xpath = parent.GetJsonPath();
			}
			string retval = xpath + GetJsonSegment();
			return (retval);
		}

		// <summary>
		// Gets the parent node.
		// </summary>
		// <returns>the parent node of this result node.</returns>
		public PathNode2 GetParent()
		{
			return (parent);
		}

		// <summary>
		// Returns copies of the child nodes together with their values.
		// </summary>
		// <returns>copies of the child nodes.</returns>
		public AttributeList GetChildren()
		{
			AttributeList retval = new AttributeList(this.childCount);
			PathNode2 node = firstChild;
			while (node != null)
			{
				// Each copy has no parent and no siblings, keeps the original position and carries
				// the value text, so changes to the copies do not reach this tree.
				PathNode2 n = new PathNode2(null, node.nodeName, node.position);
				n.SetValue(node.GetValue());
				retval.Add((object) n);
				node = node.next;
			}
			return retval;
		}
		
		// <summary>
		// Finds the node that a path entry selects below the receiver.
		// </summary>
		// <returns>the selected node, or null.</returns>
		public PathNode2 SelectNode(Tokenizer2 mineEntry, bool isMineLast, bool isUpNodeCounted)
		{
			PathNode2 subResult = null;

			string name = mineEntry.c();
			if (name.Equals(@"."))
			{
				subResult = this;
			}
			else if (name.Equals(@".."))
			{
				subResult = parent;
			}
			else
			{
				int i = 0;
				int j = 0;
				string indexStr = "";

				if ((i = name.IndexOf( '[' )) > -1)
				{
					j = name.IndexOf( ']', i );
					indexStr = StringUtil.iL(name, i + 1, j).Trim();
					name = StringUtil.iL(name, 0, i).Trim();
				}
				
				if (indexStr.Length > 0 && firstChild != null)
				{
					// A numeric index here is 1-based: "item[2]" picks the second child whose name
					// matches "item". With isUpNodeCounted the index is raised by one first, so
					// "item[1]" then picks the second match.
					if (IsNumber(indexStr))
					{
						i = ParseNumber(indexStr);

						if (isUpNodeCounted)
						{
							++i;
						}

						// The bound is checked against the count of all children, not only those
						// that match the name. An index within childCount can still run past the
						// last matching child, and then no node is found.
						if (i < 1 || i > childCount)
						{
							return(null);
						}
						
						// When this entry is the last one, a numeric index is only accepted as 1,
						// and the match falls through to the name test on the receiver itself
						// below.
						if (!isMineLast)
						{
							subResult = firstChild;
							while (true)
							{
								if (subResult.MatchesName(name))
								{
									--i;
								}
								
								if (i == 0)
								{
									break;
								}
								
								subResult = subResult.next;
								if (!(subResult != null))
								{
									break;
								}
							}
							
							if (subResult == null)
							{
								return(null);
							}
							// The stored occurrence is the index as written, before any
							// isUpNodeCounted shift, so GetDisplayName and GetJsonSegment show the
							// caller's number.
							subResult.occurrence = ParseNumber(indexStr);
						}
						else
						{
							if (i != 1)
							{
								return(null);
							}
						}
					}
					else if (indexStr.StartsWith("last()"))
					{
						j = 0;
						// "last()" selects the last matching child and "last()-N" steps back N
						// further matches. For "item[last()-1]" j is 1, and the walk from
						// lastChild skips one matching node.
						if ((i = indexStr.IndexOf( '-')) > -1)
						{
							string firstPara = StringUtil.MR(indexStr, i + 1).Trim();
							if (IsNumber(firstPara))
							{
								j = ParseNumber(firstPara);
							}
							else
							{
								return(null);
							}
						}
						
						subResult = lastChild;
						
						// The occurrence recorded for a last() selection is childCount minus the
						// offset. With 5 children and "last()-1" it is 4, whatever the names of
						// the skipped children.
						int n = subResult.parent.childCount - j;
						while (true)
						{
							if (subResult.MatchesName(name))
							{
								if (j == 0)
								{
									break;
								}
								--j;
							}
							
							subResult = subResult.previous;
							if (!(subResult != null))
							{
								break;
							}
						}
						
						if (subResult == null)
						{
							return(null);
						}
						subResult.occurrence = n;
					}
					else
					{
						return(null);
					}
				}
				// Index Free pattern
				else if (!isMineLast)
				{
					// FORWARD
					subResult = firstChild;
					while (subResult != null)
					{
						if (subResult.MatchesName(name))
						{
							break;
						}
						subResult = subResult.next;
					}
				}
			}

			// For the last entry, the receiver itself is the result whenever its own name matches,
			// replacing any child found above.
			if (isMineLast && MatchesName(name))
			{
				subResult = this;
			}

			// While the entry reports that more path steps remain, the search continues from the
			// found node; a null result ends the descent and is returned as is.
			if (mineEntry.D() && subResult != null)
			{
				return(subResult.SelectNode(mineEntry, false, isUpNodeCounted));
			}
			else
			{
				return(subResult);
			}
		}

		// <summary>
		// Finds the node that a path expression selects below the receiver.
		// </summary>
		// <returns>the selected node, or null.</returns>
		public PathNode2 SelectNodeByExpression(PathSegment mineEntry)
		{
			PathNode2 subResult = null;

			string name = mineEntry.h();
			// "@" and "$" both stand for the receiver, so the walk continues from the current node
			// without moving.
			if (name.Equals(@"@") || name.Equals(@"$"))
			{
				subResult = this;
			}
			else if (name.Equals(@".."))
			{
				return(null);
			}
			else
			{
				int i = 0;
				int j = 0;
				string indexStr = "";

				if ((i = name.IndexOf( "[")) > -1)
				{
					j = name.IndexOf( "]", i );
					indexStr = StringUtil.iL(name, i + 1, j).Trim();
					name = StringUtil.iL(name, 0, i).Trim();
				}
				
				if (indexStr.Length > 0 && firstChild != null)
				{
					if (IsNumber(indexStr))
					{
						// Unlike SelectNode, a numeric index in an expression is 0-based: "[0]" is
						// the first matching child, and valid values run from 0 to childCount - 1.
						i = ParseNumber(indexStr);

						if (i < 0 || i >= childCount)
						{
							return(null);
						}

						subResult = firstChild;
						while (true)
						{
							if (subResult.MatchesName(name))
							{
								--i;
							}
							
							// i drops below zero on the (index+1)-th matching child, which is the
							// 0-based match sought.
							if (i < 0)
							{
								break;
							}
							
							subResult = subResult.next;
							if (!(subResult != null))
							{
								break;
							}
						}
						
						if (subResult == null)
						{
							return(null);
						}
						subResult.occurrence = ParseNumber(indexStr);
					}
					else if (indexStr.StartsWith("last()"))
					{
						j = 0;
						if ((i = indexStr.IndexOf( "-")) > -1)
						{
							string firstPara = StringUtil.MR(indexStr, i + 1).Trim();
							if (IsNumber(firstPara))
							{
								j = ParseNumber(firstPara);
							}
							else
							{
								return(null);
							}
						}
						
						subResult = lastChild;
						
						int n = subResult.parent.childCount - j;
						while (true)
						{
							if (subResult.MatchesName(name))
							{
								if (j == 0)
								{
									break;
								}
								--j;
							}
							
							subResult = subResult.previous;
							if (!(subResult != null))
							{
								break;
							}
						}
						
						if (subResult == null)
						{
							return(null);
						}
						subResult.occurrence = n;
					}
					else
					{
						return(null);
					}
				}
				// Index Free pattern
				else
				{
					// FORWARD
					subResult = firstChild;
					while (subResult != null)
					{
						if (subResult.MatchesName(name))
						{
							break;
						}
						subResult = subResult.next;
					}
				}
			}

			if (mineEntry.r() && subResult != null)
			{
				return(subResult.SelectNodeByExpression(mineEntry));
			}
			else
			{
				return(subResult);
			}
		}

		// <summary>
		// Returns true if a command target qualifies this node.
		// </summary>
		// <param name="commandTarget">a command target to test.</param>
		// <returns>true if a command target qualifies this node.</returns>
		public bool MatchesName(string commandTarget)
		{
			bool retval;
			// An empty name or "*" matches any node, so "[3]" and "*[3]" both count every child.
			if (commandTarget.Length == 0 || commandTarget.Equals(@"*"))
			{
				retval = true;
			}
			else
			{
				retval = StringUtil.MF(this.nodeName, commandTarget);
			}
			return retval;
		}

		// <summary>
		// Returns true if numStr is a number, false otherwise.
		// </summary>
		// <param name="numStr">numeral String for check ability whether it is numeral or not.</param>
		private static bool IsNumber(string numStr)
		{
			// An empty string has no non-digit and so counts as a number. The selectors only call
			// this on a non-empty index or on the text after '-'.
			int i = 0;
			while (i < numStr.Length)
			{
				if (!char.IsDigit(numStr[i]))
				{
					return (false);
				}
				++i;
			}
			return (true);
		}

		// <summary>
		// Returns the int value of str.
		// </summary>
		// <param name="numStr">numeral String for unsigned integer conversion.</param>
		// <returns>The int value of str.</returns>
		private static int ParseNumber(string numStr)
		{
			// Accumulates decimal digits left to right by subtracting the code of '0'; "305" gives
			// ((0*10+3)*10+0)*10+5 = 305. Callers only pass text that IsNumber accepted.
			int r = 0;
			for (int i = 0; i < numStr.Length; i++)
			{
				r = r * 10 + (numStr[i] - 48);
			}
			return (r);
		}

		// <summary>
		// Adds a node to the receiver.
		// </summary>
		// <param name="node">a node to add.</param>
		public void AddChild(PathNode2 node)
		{
			node.parent = this;
			InsertAfter(lastChild, node);
		}

		// <summary>
		// Adds a node to the receiver. If the left node is null, add the node at the
		// list head.
		// </summary>
		// <param name="left">a node to set as left-wise node before a node.</param>
		// <param name="node">a node to add.</param>
		private void InsertAfter(PathNode2 left, PathNode2 node)
		{
			// The child count is raised before linking, on both branches, so it always equals the
			// number of nodes added.
			++childCount;
			PathNode2 right;
			// With no left neighbour or an empty list the node goes to the head; AddChild relies
			// on this to place the first child.
			if (firstChild == null || lastChild == null || left == null)
			{
				InsertFirst(node);
			}
			else
			{
				right = left.next;
				left.next = node;
				node.previous = left;
				node.next = right;

				// Only an insertion after the current tail moves lastChild; inserting in the
				// middle leaves it in place.
				if (right == null)
				{
					lastChild = node;
				}
			}
		}

		// <summary>
		// Adds a node to the head of the receiver.
		// </summary>
		// <param name="node">node a node to insert at list head.</param>
		private void InsertFirst(PathNode2 node)
		{
			PathNode2 right = firstChild;
			if (right == null)
			{
				// The first child is both head and tail and must have no stale sibling links.
				firstChild = (lastChild = node);
				(node).previous = ((node).next = null);
			}
			else
			{
				node.next = firstChild;
				firstChild.previous = node;
				firstChild = node;
			}
		}
		
		// <summary>
		// Returns the value that this result sees.
		// </summary>
		// <returns>the value that this result sees.</returns>
		public string GetValue()
		{
			return (values.s());
		}

		// <summary>
		// Sets a value that this result sees.
		// </summary>
		public void SetValue(string text)
		{
			// The value buffer is emptied before the new text goes in, so SetValue replaces and
			// does not append.
			values.V(0);
			values.RY(text);
		}

		// <summary>
		// Returns a copy of this object.
		// </summary>
		// <returns>a copy of this object.</returns>
		public override object Clone()
		{
			// A shallow copy shares parent, sibling and child links and the value builder with
			// this node.
			object retval = this.MemberwiseClone();
			return retval;
		}
	}
}
