/*
 * Holds a markup document's settings and input handling around an XmlTokenizer and a
 * DelimitedTextWriter, together with the node types and namespace scope stack used to model parsed
 * elements. MarkupDocument loads text into the tokenizer from a source path, a caller-supplied
 * stream or inline text. It answers named configuration requests by reading or writing tokenizer,
 * writer or local settings, and relays events to its owner when that owner is an ArchiveBase.
 * ElementNode builds a tree with doubly linked child lists and walks it one path step at a time,
 * using QualifiedName for name matching and namespace entries for prefix lookup.
 * NamespaceScopeStack creates a per-element list only once a declaration arrives, so PushScope and
 * PopScope calls must pair up for lookups to see the right scopes.
 */
namespace SqlFunctions
{
	using System;
	using System.Data;
	using System.IO;
	using System.Text;
	//----------------------------------------------------------------------------------------------------
	// Represents the document context of type XContent.
	//----------------------------------------------------------------------------------------------------
	internal sealed class MarkupDocument : SynchronizedComponent, IConfigurable, IStreamWritable
	{
		//----------------------------------------------------------------------------------------------------
		// Constructor for this internal sealed class.
		//----------------------------------------------------------------------------------------------------
		public MarkupDocument(object owner, object settings) : base(settings)
		{
			// The owner is kept only when it is an ArchiveBase; any other owner, including null,
			// leaves archive null, and every event forwarder below then does nothing.
			bool notArchive = !(owner is ArchiveBase);
			if (!notArchive)
			{
				archive = (ArchiveBase)owner;
			}
			// Both helpers must exist before GetCharset runs, because that reset calls
			// tokenizer.Reset and textWriter.GetIncludeIv; moving these lines below the reset
			// would dereference null fields.
			this.tokenizer = new XmlTokenizer(this, settings);
			textWriter = new DelimitedTextWriter(this, settings);
			// A TlsException raised during the initial reset is swallowed so construction still
			// completes; fields the reset did not reach keep their field-initializer values.
			try
			{
				GetCharset();
			}
			catch (TlsException)
			{
			}
		}
		//----------------------------------------------------------------------------------------------------
		// Release the resources held by this object.
		//----------------------------------------------------------------------------------------------------
		public override void DisposeManaged(bool disposing)
		{
			// The tokenizer and the text writer receive the same disposing flag before the base
			// class releases its own resources.
			this.tokenizer.DisposeManaged(disposing);
			textWriter.DisposeManaged(disposing);
			base.DisposeManaged(disposing);
		}
		public void SetWriterFlag(bool value)
		{
			// No field of this object records the flag; it lives only in the tokenizer, so reading
			// it back has to go through the tokenizer.
			this.tokenizer.SetBuildDom(value);
		}
		public void SetInlineText(string value)
		{
			this.inlineText = value;
		}
		public void SetBuffer(string value)
		{
			// A fresh builder replaces the old one rather than appending to it, so earlier
			// buffered text is discarded; appending a null string adds nothing, leaving an empty
			// builder.
			buffer = new System.Text.StringBuilder();
			buffer.Append(value);
		}
		public void SetSourcePath(string value)
		{
			sourcePath = value;
		}
		public void SetOutputPath(string value)
		{
			outputPath = value;
		}
		public void SetVerbose(bool value)
		{
			verbose = value;
		}
		public void SetFormatting(bool value)
		{
			this.tokenizer.SetTreeMode(value);
		}
		public void EnsureFormatSupported(string value)
		{
			// When StringUtil.fY rejects the value, TlsException 702 is thrown. The encoding,
			// schema and namespace checks below use the same test, code and message, so a caller
			// cannot tell from the exception which of the four checks failed.
			bool supported = StringUtil.fY(value);
			if (!supported)
			{
				throw new TlsException(702, "Not yet implemented.");
			}
		}
		//----------------------------------------------------------------------------------------------------
		// Get the properties associated with this object.
		//----------------------------------------------------------------------------------------------------
		public string GetWriterOutput()
		{
			// The value comes from the tokenizer's current path rather than from any writer state
			// held here.
			string result = this.tokenizer.GetCurrentXPath();
			return result;
		}
		public void SetWriterValue(string value)
		{
			// Nothing is stored on this object; the value is only handed to the tokenizer's
			// ValidateXPath.
			this.tokenizer.ValidateXPath(value);
		}
		public string GetWriterState()
		{
			string result = this.tokenizer.GetNodeContent();
			return result;
		}
		public void EnsureEncodingSupported(string value)
		{
			bool supported = StringUtil.fY(value);
			if (!supported)
			{
				throw new TlsException(702, "Not yet implemented.");
			}
		}
		public void EnsureSchemaSupported(string value)
		{
			bool supported = StringUtil.fY(value);
			if (!supported)
			{
				throw new TlsException(702, "Not yet implemented.");
			}
		}
		public void EnsureNamespaceSupported(string value)
		{
			bool supported = StringUtil.fY(value);
			if (!supported)
			{
				throw new TlsException(702, "Not yet implemented.");
			}
		}
		public AttributeList IsNonWindowsMono()
		{
			AttributeList result = this.tokenizer.GetCurrentAttributes();
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Initialize internal objects to their original state.
		//----------------------------------------------------------------------------------------------------
		public void GetCharset()
		{
			// Restores per-document state. inputStream, outputStream, archive and the two
			// close-after-process flags are not touched, so those settings survive a reset.
			this.inlineText = "";
			buffer = new System.Text.StringBuilder();
			sourcePath = "";
			outputPath = "";
			// Returns the declaration to version "1.0", encoding "utf-8" and standalone true, the
			// same values its field initializers give.
			declaration.ResetToDefaults();
			verbose = false;
			closeInput = false;
			hasOutput = false;
			this.documentStarted = false;
			// The XML declaration flag goes back to true, which matches its initial value and
			// undoes any IncludeXMLDeclaration write made through ApplyConfig.
			includeXmlDeclaration = true;
			this.tokenizer.Reset();
			textWriter.GetIncludeIv();
		}
		//----------------------------------------------------------------------------------------------------
		// Read the content from the source file, the input stream or the inline text.
		//----------------------------------------------------------------------------------------------------
		public void LoadFromFile()
		{
			// Inline text is used only when no input stream is set and the source path does not
			// report a positive length. For example, with inputStream null and sourcePath "",
			// inlineText goes to the tokenizer; with a non-empty path, the file is read even if a
			// stream was also supplied.
			bool useInline = inputStream == null && !(GetLength(sourcePath) > 0);
			if (!useInline)
			{
				try
				{
					// The tokenizer is reset before a file or stream is read. The inline branch
					// below appends without a reset, so inline text is added to whatever the
					// tokenizer already holds.
					this.tokenizer.Reset();
					bool noFile = GetLength(sourcePath) <= 0;
					if (!noFile)
					{
						// A source path takes precedence and replaces any caller-supplied stream.
						// closeInput is set because this method opened the stream and so must
						// close it.
						inputStream = new FileContentStream(sourcePath);
						closeInput = true;
					}
					else
					{
						// For a caller-supplied stream, closing is decided by the
						// CloseInputStreamAfterProcess setting, which defaults to true.
						closeInput = closeInputStreamAfterProcess;
					}
					System.IO.TextReader reader = LockSignal.r(inputStream, base.State.Q());
					// Input is read in chunks of 131072 characters, and each chunk becomes its own
					// string for AppendText. A 300000-character file, for example, produces
					// appends of 131072, 131072 and 37856 characters.
					char[] chunk = new char[131072];
					int count;
					while ((count = reader.Read(chunk, 0, chunk.Length)) > 0)
					{
						string text = new string(chunk, 0, count);
						this.tokenizer.AppendText(text);
					}
				}
				catch (System.IO.IOException ex)
				{
					// An IOException is rewrapped as TlsException 305, with the path and the
					// detail text from TlsException.V in the message. Other exception types
					// propagate unchanged, and the finally block still runs for them.
					throw new TlsException(305, "Can't read file \"" + sourcePath + "\": " + TlsException.V(ex));
				}
				finally
				{
					// The stream is closed only when this load owns it and it is not null. Close
					// errors are ignored, and clearing inputStream means the next LoadFromFile
					// with an empty path falls back to inline text. A caller stream that is kept
					// open stays assigned, and a later call reads from it again.
					bool keepOpen = !closeInput || inputStream == null;
					if (!keepOpen)
					{
						try
						{
							inputStream.CloseStream();
						}
						catch (System.IO.IOException)
						{
						}
						inputStream = null;
					}
				}
			}
			else
			{
				this.tokenizer.AppendText(this.inlineText);
			}
		}
		//----------------------------------------------------------------------------------------------------
		// Get one or more types of properties depending on the specified flag.  This function goes upto the
		// base class to retrieve a property not found by this level.
		//----------------------------------------------------------------------------------------------------
		protected internal override string ApplyConfig(ConfigReader config)
		{
			string result;
			// Each property name is tried in turn and the first match wins. Inside most branches,
			// a true config.Q() selects the read path, which returns the current value as a
			// string, and a false one selects the write path, which takes config.c(), config.O()
			// or config.e() and returns "". Names that match nothing here fall through to
			// base.ApplyConfig.
			bool skip = !config.c("IgnoreBadAttributePrefixes");
			if (!skip)
			{
				skip = !config.Q();
				if (!skip)
				{
					// Boolean reads go through Convert.ToString, so a true setting is returned as
					// "True" and a false one as "False". The read calls IsNonWindowsMono while the
					// write calls SetIgnoreBadAttributePrefixes, and these pairs are kept exactly
					// as coded.
					result = System.Convert.ToString((object)this.tokenizer.IsNonWindowsMono());
				}
				else
				{
					this.tokenizer.SetIgnoreBadAttributePrefixes(config.c());
					result = "";
				}
			}
			else
			{
				skip = !config.c("IgnoreBadElementPrefixes");
				if (!skip)
				{
					skip = !config.Q();
					if (!skip)
					{
						// The read and write here go to the tokenizer's element-prefix getter and
						// setter, following the same true/false read-write split as the other
						// branches.
						result = System.Convert.ToString((object)this.tokenizer.IsIgnoreBadElementPrefixes());
					}
					else
					{
						this.tokenizer.SetIgnoreBadElementPrefixes(config.c());
						result = "";
					}
				}
				else
				{
					skip = !config.c("CacheContent");
					if (!skip)
					{
						skip = !config.Q();
						if (!skip)
						{
							// CacheContent has no copy on this object; both the read and the write
							// act on the tokenizer.
							result = System.Convert.ToString((object)this.tokenizer.IsCacheContent());
						}
						else
						{
							this.tokenizer.SetCacheContent(config.c());
							result = "";
						}
					}
					else
					{
						skip = !config.c("HTMLComments");
						if (!skip)
						{
							// HTMLComments does not test config.Q(); the whole request, read or
							// write, is delegated to the tokenizer's own ApplyConfig, and its
							// answer is returned as is.
							result = this.tokenizer.ApplyConfig(config);
						}
						else
						{
							skip = !config.c("ResolveXPathOnSet");
							if (!skip)
							{
								skip = !config.Q();
								if (!skip)
								{
									// For ResolveXPathOnSet, a read returns tokenizer.GetError()
									// while a write calls SetPlatformSecurity.
									result = System.Convert.ToString((object)this.tokenizer.GetError());
								}
								else
								{
									this.tokenizer.SetPlatformSecurity(config.c());
									result = "";
								}
							}
							else
							{
								skip = !config.c("CustomNamespace");
								if (!skip)
								{
									skip = !config.Q();
									if (!skip)
									{
										// A CustomNamespace read always yields "". Each write
										// makes one AddNamespaceDeclaration call with config.O(),
										// so repeated writes each add another declaration.
										result = "";
									}
									else
									{
										this.tokenizer.AddNamespaceDeclaration(config.O());
										result = "";
									}
								}
								else
								{
									skip = !config.c("PreserveWhitespace");
									if (!skip)
									{
										skip = !config.Q();
										if (!skip)
										{
											// The PreserveWhitespace read and write both act on
											// the tokenizer; no local field mirrors this setting.
											result = System.Convert.ToString((object)this.tokenizer.IsPreserveWhitespace());
										}
										else
										{
											this.tokenizer.SetPreserveWhitespace(config.c());
											result = "";
										}
									}
									else
									{
										skip = !config.c("ErrorOnEmptyAttr");
										if (!skip)
										{
											// ErrorOnEmptyAttr, like HTMLComments and
											// CheckPendingException, is passed whole to the
											// tokenizer's ApplyConfig.
											result = this.tokenizer.ApplyConfig(config);
										}
										else
										{
											// The read/write test is the reverse of the other
											// branches here: HasXPath is answered only when
											// config.Q() is false. With Q true, the request falls
											// through the remaining names and eventually reaches
											// base.ApplyConfig.
											skip = !config.c("HasXPath") || config.Q();
											if (!skip)
											{
												result = System.Convert.ToString((object)this.tokenizer.HasNode(config.O()));
											}
											else
											{
												skip = !config.c("CheckPendingException");
												if (!skip)
												{
													result = this.tokenizer.ApplyConfig(config);
												}
												else
												{
													skip = !config.c("AllowLeadingDigit");
													if (!skip)
													{
														skip = !config.Q();
														if (!skip)
														{
															// The AllowLeadingDigit read and write both go to
															// the tokenizer's leading-digit getter and setter.
															result = System.Convert.ToString((object)this.tokenizer.IsAllowLeadingDigit());
														}
														else
														{
															this.tokenizer.SetAllowLeadingDigit(config.c());
															result = "";
														}
													}
													else
													{
														skip = !config.c("FlushOnEOL");
														if (!skip)
														{
															skip = !config.Q();
															if (!skip)
															{
																// FlushOnEOL maps to the tokenizer's newline
																// normalization, through IsNormalizeNewlines on read
																// and SetNormalizeNewlines on write.
																result = System.Convert.ToString((object)this.tokenizer.IsNormalizeNewlines());
															}
															else
															{
																this.tokenizer.SetNormalizeNewlines(config.c());
																result = "";
															}
														}
														else
														{
															// XContents is handled only on the read path. A
															// write does not stop here; it continues down the
															// chain of names to the base class.
															skip = !config.c("XContents") || !config.Q();
															if (!skip)
															{
																result = this.tokenizer.GetRawInnerText();
															}
															else
															{
																skip = !config.c("CloseInputStreamAfterProcess");
																if (!skip)
																{
																	skip = !config.Q();
																	if (!skip)
																	{
																		// This setting is stored on this object.
																		// LoadFromFile consults it only when reading from a
																		// caller-supplied stream, not when it opens a file
																		// itself.
																		result = System.Convert.ToString((object)this.closeInputStreamAfterProcess);
																	}
																	else
																	{
																		this.closeInputStreamAfterProcess = config.c();
																		result = "";
																	}
																}
																else
																{
																	// The names CloseStream and
																	// CloseOutputStreamAfterProcess both read and write
																	// the same closeOutputStreamAfterProcess field.
																	skip = !config.c("CloseStream") && !config.c("CloseOutputStreamAfterProcess");
																	if (!skip)
																	{
																		skip = !config.Q();
																		if (!skip)
																		{
																			result = System.Convert.ToString((object)this.closeOutputStreamAfterProcess);
																		}
																		else
																		{
																			this.closeOutputStreamAfterProcess = config.c();
																			result = "";
																		}
																	}
																	else
																	{
																		skip = !config.c("QuoteChar");
																		if (!skip)
																		{
																			skip = !config.Q();
																			if (!skip)
																			{
																				// A QuoteChar read reports
																				// textWriter.HasPendingWork(). A write uses the
																				// first character of config.O(), so an empty string
																				// there throws IndexOutOfRangeException, and any
																				// further characters are ignored.
																				result = System.Convert.ToString((object)this.textWriter.HasPendingWork());
																			}
																			else
																			{
																				this.textWriter.SetQuoteChar(config.O()[0]);
																				result = "";
																			}
																		}
																		else
																		{
																			skip = !config.c("EOL");
																			if (!skip)
																			{
																				skip = !config.Q();
																				if (!skip)
																				{
																					// A null from the writer is turned into "", so
																					// callers always receive a string from this read.
																					result = this.textWriter.IsNonWindowsMono() ?? "";
																				}
																				else
																				{
																					this.textWriter.SetNewLine(config.O());
																					result = "";
																				}
																			}
																			else
																			{
																				skip = !config.c("IncludeXMLDeclaration");
																				if (!skip)
																				{
																					skip = !config.Q();
																					if (!skip)
																					{
																						// The value written here is reset to true by
																						// GetCharset, so it must be set again after every
																						// reset.
																						result = System.Convert.ToString((object)this.includeXmlDeclaration);
																					}
																					else
																					{
																						this.includeXmlDeclaration = config.c();
																						result = "";
																					}
																				}
																				else
																				{
																					skip = !config.c("Indent");
																					if (!skip)
																					{
																						skip = !config.Q();
																						if (!skip)
																						{
																							// Indent reads through GetKeySize and writes through
																							// SetDelimiter on the text writer; a null read
																							// becomes "".
																							result = this.textWriter.GetKeySize() ?? "";
																						}
																						else
																						{
																							this.textWriter.SetDelimiter(config.O());
																							result = "";
																						}
																					}
																					else
																					{
																						skip = !config.c("ExtraSpaceChars");
																						if (!skip)
																						{
																							skip = !config.Q();
																							if (!skip)
																							{
																								// ExtraSpaceChars pairs with the tokenizer's
																								// NameChars getter and setter, while ExtraNameChars
																								// below pairs with NameStartChars.
																								result = this.tokenizer.GetNameChars() ?? "";
																							}
																							else
																							{
																								this.tokenizer.SetNameChars(config.O());
																								result = "";
																							}
																						}
																						else
																						{
																							skip = !config.c("ExtraNameChars");
																							if (!skip)
																							{
																								skip = !config.Q();
																								if (!skip)
																								{
																									result = this.tokenizer.GetNameStartChars() ?? "";
																								}
																								else
																								{
																									this.tokenizer.SetNameStartChars(config.O());
																									result = "";
																								}
																							}
																							else
																							{
																								skip = !config.c("Offset");
																								if (!skip)
																								{
																									skip = !config.Q();
																									if (!skip)
																									{
																										// Offset can only be read. A write is accepted and
																										// returns "" without changing the position.
																										result = System.Convert.ToString((object)this.tokenizer.GetPosition());
																									}
																									else
																									{
																										result = "";
																									}
																								}
																								else
																								{
																									skip = !config.c("IncludeElementPrefix");
																									if (!skip)
																									{
																										skip = !config.Q();
																										if (!skip)
																										{
																											// The IncludeElementPrefix read returns
																											// tokenizer.GetCharset(), while a write calls
																											// SetKeepQualifiedNames.
																											result = System.Convert.ToString((object)this.tokenizer.GetCharset());
																										}
																										else
																										{
																											this.tokenizer.SetKeepQualifiedNames(config.c());
																											result = "";
																										}
																									}
																									else
																									{
																										skip = !config.c("DisableEvalEntityEvent");
																										if (!skip)
																										{
																											skip = !config.Q();
																											if (!skip)
																											{
																												// DisableEvalEntityEvent reads and writes the
																												// tokenizer's EvalEntityEvent setting directly, with
																												// no inversion applied here.
																												result = System.Convert.ToString((object)this.tokenizer.IsEvalEntityEvent());
																											}
																											else
																											{
																												this.tokenizer.SetEvalEntityEvent(config.c());
																												result = "";
																											}
																										}
																										else
																										{
																											skip = !config.c("FireAttributeEvent");
																											if (!skip)
																											{
																												skip = !config.Q();
																												if (!skip)
																												{
																													// FireAttributeEvent maps to the tokenizer's
																													// namespace-aware flag on both the read and write
																													// paths.
																													result = System.Convert.ToString((object)this.tokenizer.IsNamespaceAware());
																												}
																												else
																												{
																													this.tokenizer.SetNamespaceAware(config.c());
																													result = "";
																												}
																											}
																											else
																											{
																												skip = !config.c("StringProcessingOptions");
																												if (!skip)
																												{
																													skip = !config.Q();
																													if (!skip)
																													{
																														result = System.Convert.ToString((object)this.tokenizer.GetParseMode());
																													}
																													else
																													{
																														// This is the one branch in the chain whose write
																														// value comes from config.e() rather than config.c()
																														// or config.O().
																														this.tokenizer.SetParseMode(config.e());
																														result = "";
																													}
																												}
																												else
																												{
																													skip = !config.c("RawText") || !config.Q();
																													if (!skip)
																													{
																														// RawText, like XContents, answers only reads; a
																														// write continues down the chain of names.
																														result = this.tokenizer.GetTokenValue();
																													}
																													else
																													{
																														skip = !config.c("RemoveElement") || !config.Q();
																														if (!skip)
																														{
																															// RemoveElement and RemoveChildren act as commands:
																															// they run only on the read path, call
																															// NavigateToParent with true or false respectively,
																															// and return "".
																															this.tokenizer.NavigateToParent(true);
																															result = "";
																														}
																														else
																														{
																															skip = !config.c("RemoveChildren") || !config.Q();
																															if (!skip)
																															{
																																this.tokenizer.NavigateToParent(false);
																																result = "";
																															}
																															else
																															{
																																skip = !config.c("CurrentElementOffset") || !config.Q();
																																if (!skip)
																																{
																																	// CurrentElementOffset is answered by the
																																	// tokenizer's GetConfig. Any request left unmatched
																																	// after this check goes to the base class.
																																	result = this.tokenizer.GetConfig("CurrentElementOffset");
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
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Every branch above assigns result exactly once, so the single return covers all
			// property names.
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// The following methods forward the events to the owning archive, if any.
		//----------------------------------------------------------------------------------------------------
		public void Rename(string name)
		{
			// Each forwarder from here on checks archive first, so without an ArchiveBase owner
			// the event is dropped without error. Each one passes its arguments to exactly one
			// archive method, unchanged.
			bool noArchive = archive == null;
			if (!noArchive)
			{
				archive.Open(name);
			}
		}
		public void OnSchema(string name, string value)
		{
			bool noArchive = archive == null;
			if (!noArchive)
			{
				archive.OnEntryCopied(name, value);
			}
		}
		public void OnWarning(string text)
		{
			bool noArchive = archive == null;
			if (!noArchive)
			{
				archive.OnEntryAccessed(text);
			}
		}
		public void OnCancelled(string text)
		{
			bool noArchive = archive == null;
			if (!noArchive)
			{
				archive.OnEntryOpened(text);
			}
		}
		public void OnArrayEvent(string name, string[] values)
		{
			bool noArchive = archive == null;
			if (!noArchive)
			{
				archive.OnEntryList(name, values);
			}
		}
		public void OnRecord(string ns, string name, string qualifiedName, bool flag)
		{
			bool noArchive = archive == null;
			if (!noArchive)
			{
				archive.OnEntryReplaced(ns, name, qualifiedName, flag);
			}
		}
		public void OnNotice(string ns, string name, string qualifiedName, bool flag)
		{
			bool noArchive = archive == null;
			if (!noArchive)
			{
				archive.OnEntryRenamed(ns, name, qualifiedName, flag);
			}
		}
		public void OnRolledBack(string text)
		{
			bool noArchive = archive == null;
			if (!noArchive)
			{
				archive.OnEntryFlushed(text);
			}
		}
		public void OnClosing(string text)
		{
			bool noArchive = archive == null;
			if (!noArchive)
			{
				archive.OnEntryRemoved(text);
			}
		}
		public void OnStatus(string name, string value)
		{
			bool noArchive = archive == null;
			if (!noArchive)
			{
				archive.Touch(name, value);
			}
		}
		public void OnCommitted(string text)
		{
			bool noArchive = archive == null;
			if (!noArchive)
			{
				archive.Expire(text);
			}
		}
		/// <summary>
		/// When there is no archive, the report is dropped and the base Report is not called.
		/// </summary>
		public override void Report(int code, string message)
		{
			bool noArchive = archive == null;
			if (!noArchive)
			{
				archive.OnEntryStatus(code, message);
			}
		}
		public void NotifyMarkerSet(string text)
		{
			bool noArchive = archive == null;
			if (!noArchive)
			{
				archive.OnEntryDeleted(text);
			}
		}
		//----------------------------------------------------------------------------------------------------
		// Local variables.
		//----------------------------------------------------------------------------------------------------
		private XmlTokenizer tokenizer;
		/// <summary>
		/// Created once in the constructor and released in DisposeManaged. Several ApplyConfig
		/// properties, including QuoteChar, EOL and Indent, read or write it.
		/// </summary>
		private DelimitedTextWriter textWriter;
		private bool verbose;
		/// <summary>
		/// Created with the object and returned to its defaults by GetCharset, never replaced.
		/// </summary>
		private DeclarationInfo declaration = new DeclarationInfo();
		private string inlineText = "";
		/// <summary>
		/// SetBuffer and GetCharset each assign a new builder instead of clearing this one.
		/// </summary>
		private System.Text.StringBuilder buffer = new System.Text.StringBuilder();
		private string sourcePath = "";
		private string outputPath = "";
		/// <summary>
		/// Set on each stream load: true when LoadFromFile opened the file itself, otherwise copied
		/// from closeInputStreamAfterProcess. The finally block of the load reads it.
		/// </summary>
		private bool closeInput = false;
		private bool hasOutput = false;
		/// <summary>
		/// Either assigned by a load from a path or set by the caller; a load that closes the
		/// stream sets it back to null.
		/// </summary>
		private StreamWrapper2 inputStream = null;
		private StreamWrapper2 outputStream = null;
		/// <summary>
		/// Defaults to true, so a caller-supplied input stream is closed after loading unless this
		/// is changed through ApplyConfig.
		/// </summary>
		private bool closeInputStreamAfterProcess = true;
		private bool closeOutputStreamAfterProcess = true;
		private bool documentStarted = false;
		private bool includeXmlDeclaration = true;
		/// <summary>
		/// Assigned at most once, in the constructor, and read by every event forwarder.
		/// </summary>
		private ArchiveBase archive = null;
	}
	//----------------------------------------------------------------------------------------------------
	// Represents an attribute in an element.
	//----------------------------------------------------------------------------------------------------
	internal sealed class AttributeNode : AuthenticationBase
	{
		//----------------------------------------------------------------------------------------------------
		// A constructor for this object with initializations.
		//----------------------------------------------------------------------------------------------------
		public AttributeNode(string localName, string namespaceUri, string prefix, string value)
		{
			// The values are stored exactly as given. The comparison and formatting methods call
			// members on LocalName, Prefix, Value and NamespaceUri, so these are expected to be
			// non-null.
			this.LocalName = localName;
			NamespaceUri = namespaceUri;
			this.Prefix = prefix;
			Value = value;
		}
		//----------------------------------------------------------------------------------------------------
		// A constructor for this object with default values.
		//----------------------------------------------------------------------------------------------------
		public AttributeNode()
		{
			// Starting with empty strings keeps every member callable; ToString on a default node
			// produces the text =\"\" with an empty name.
			this.LocalName = "";
			NamespaceUri = "";
			this.Prefix = "";
			Value = "";
		}
		//----------------------------------------------------------------------------------------------------
		// Returns the name of this attribute.
		//----------------------------------------------------------------------------------------------------
		public string GetLocalName()
		{
			string result = this.LocalName;
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns the name of the namespace as in xmlns.
		//----------------------------------------------------------------------------------------------------
		public string GetNamespaceUri()
		{
			string result = NamespaceUri;
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Sets the name of the namespace as in xmlns.
		//----------------------------------------------------------------------------------------------------
		public void SetNamespaceUri(string value)
		{
			NamespaceUri = value;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns the prefix to this attribute.
		//----------------------------------------------------------------------------------------------------
		public string GetPrefix()
		{
			string result = this.Prefix;
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns the value associated with this attribute.
		//----------------------------------------------------------------------------------------------------
		public string GetValue()
		{
			string result = Value;
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Allows you to compare this attribute to the first parameter with possible prefix.
		//----------------------------------------------------------------------------------------------------
		public bool MatchesQualifiedName(string name)
		{
			bool result;
			// A colon after the first character switches to a prefixed comparison. With Prefix "x"
			// and LocalName "id", "x:id" and "id" both match, while ":id", whose colon is at index
			// 0, is compared to "id" as a whole and fails.
			bool noPrefix = name.IndexOf(":") <= 0;
			if (!noPrefix)
			{
				result = name.Equals(this.Prefix + ":" + this.LocalName);
			}
			else
			{
				result = name.Equals(this.LocalName);
			}
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Allows you to compare whether the supplied object represents the same attribute.  The first
		// parameter can be either a string or this type.  But, in case of string, it should not contain
		// the prefix.
		//----------------------------------------------------------------------------------------------------
		public override bool Equals(object obj)
		{
			AttributeNode other;
			bool result;
			// A string argument is matched as a possibly prefixed name. Another AttributeNode
			// matches when NamespaceUri and LocalName are equal, so nodes with different prefixes
			// or values can still be equal. Any other object goes to the base comparison.
			bool notMatched = !(obj is string);
			if (!notMatched)
			{
				result = this.MatchesQualifiedName((string)obj);
			}
			else
			{
				notMatched = !(obj is AttributeNode);
				if (!notMatched)
				{
					other = (AttributeNode)obj;
					result = NamespaceUri.Equals(other.NamespaceUri) && this.LocalName.Equals(other.LocalName);
				}
				else
				{
					result = base.Equals(obj);
				}
			}
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Calculate the hash code for this object.
		//----------------------------------------------------------------------------------------------------
		public override int GetHashCode()
		{
			int result = base.GetHashCode();
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns a string representation of this element.
		//----------------------------------------------------------------------------------------------------
		public override string ToString()
		{
			TextBuilder2 builder = new TextBuilder2();
			// An empty prefix adds nothing; otherwise the prefix and a colon come first, so Prefix
			// "a" with LocalName "id" starts the text "a:".
			bool noPrefix = this.Prefix.Length <= 0;
			if (!noPrefix)
			{
				builder.RY(this.Prefix + ":");
			}
			// The quote mark is chosen so the value's own double quotes stay intact: a value
			// containing a double quote is wrapped in single quotes, otherwise double quotes are
			// used. For example, a value He said "hi" with name x gives x='He said "hi"'.
			char quote = Value.IndexOf("\"") >= 0 ? '\'' : '"';
			builder.RY(this.LocalName + "=" + quote + Value + quote);
			string result = builder.s();
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns a (trivial) clone of this object.
		//----------------------------------------------------------------------------------------------------
		public override object Clone()
		{
			// MemberwiseClone copies the four string fields by reference. Strings are immutable,
			// so reassigning a field on the clone leaves the original unchanged.
			return MemberwiseClone();
		}
		//----------------------------------------------------------------------------------------------------
		// Local variables.
		//----------------------------------------------------------------------------------------------------
		internal string LocalName;
		internal string NamespaceUri;
		internal string Prefix;
		internal string Value;
	}
	//----------------------------------------------------------------------------------------------------
	// Represents the information required to process XML declaration.
	//----------------------------------------------------------------------------------------------------
	internal sealed class DeclarationInfo : AuthenticationBase
	{
		//----------------------------------------------------------------------------------------------------
		// A constructor for this object.
		//----------------------------------------------------------------------------------------------------
		public DeclarationInfo()
		{
		}
		//----------------------------------------------------------------------------------------------------
		// Initialize internal variables to their original state.
		//----------------------------------------------------------------------------------------------------
		public void ResetToDefaults()
		{
			// These are the same values the field initializers set, so a reset returns the object
			// to its state at construction.
			version = "1.0";
			this.encoding = "utf-8";
			standalone = true;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns a (trivial) clone of this object.
		//----------------------------------------------------------------------------------------------------
		public override object Clone()
		{
			// A shallow copy suffices because all three fields are strings or a bool.
			return MemberwiseClone();
		}
		//----------------------------------------------------------------------------------------------------
		// Local variables.
		//----------------------------------------------------------------------------------------------------
		private string version = "1.0";
		private string encoding = "utf-8";
		private bool standalone = true;
	}
	//----------------------------------------------------------------------------------------------------
	// Stores data about an element plus it behaves like an iterator to enable processing.
	//----------------------------------------------------------------------------------------------------
	internal sealed class ElementNode : AuthenticationBase
	{
		//----------------------------------------------------------------------------------------------------
		// Constructor for this object with the specified values.
		//----------------------------------------------------------------------------------------------------
		internal ElementNode(ElementNode parent, QualifiedName name, AttributeList namespaces, AttributeList attributes, int position, int offset)
		{
			// The parent is recorded, but the node is not linked into the parent's child list and
			// has no siblings yet; AppendChild does the linking. childCount starts at zero, and
			// ChildCache stays null until first requested.
			this.parent = parent;
			qualifiedName = name;
			this.isRoot = false;
			this.Namespaces = namespaces;
			Attributes = attributes;
			Position = position;
			this.Offset = offset;
			text = "";
		}
		//----------------------------------------------------------------------------------------------------
		// Constructor for this object.
		//----------------------------------------------------------------------------------------------------
		public ElementNode()
		{
			// A parameterless node is the root: it has no parent, an empty QualifiedName and empty
			// lists, and isRoot is true.
			Attributes = new AttributeList();
			this.Namespaces = new AttributeList();
			qualifiedName = new QualifiedName();
			this.isRoot = true;
			text = "";
		}
		//----------------------------------------------------------------------------------------------------
		// Retrieve the name of this element.
		//----------------------------------------------------------------------------------------------------
		public string GetDisplayName()
		{
			string result = qualifiedName.DisplayName;
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns the path prefix of this element.
		//----------------------------------------------------------------------------------------------------
		public string GetPathPrefix()
		{
			string result = qualifiedName.PathPrefix;
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns the namespace of this element.
		//----------------------------------------------------------------------------------------------------
		public string GetNamespace()
		{
			string result = qualifiedName.Namespace;
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns the full path name for this element.
		//----------------------------------------------------------------------------------------------------
		public string GetPath()
		{
			// The path is built recursively toward the root. With a parentless node "doc" and its
			// child "item", the child returns "/doc/item". A parameterless root with an empty
			// display name yields "/", so its child "a" yields "//a".
			string prefix = "";
			bool noParent = parent == null;
			if (!noParent)
			{
				prefix = parent.GetPath();
			}
			string path = prefix + "/" + GetDisplayName();
			return path;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns the parent element (if any) of this element.
		//----------------------------------------------------------------------------------------------------
		public ElementNode GetParent()
		{
			ElementNode result = parent;
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns the number of children of this element.
		//----------------------------------------------------------------------------------------------------
		public int GetChildCount()
		{
			int result = childCount;
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns the children list of this element.
		//----------------------------------------------------------------------------------------------------
		public AttributeList GetChildren()
		{
			// The child list is built lazily from the linked siblings and then reused. Insertions,
			// removals and clearing set it back to null, and callers receive the cached list
			// object itself.
			bool cached = !(ChildCache == null);
			if (!cached)
			{
				ChildCache = new AttributeList(childCount);
				for (ElementNode child = firstChild; child != null; child = child.nextSibling)
				{
					ChildCache.Add(child);
				}
			}
			AttributeList result = ChildCache;
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Given any prefix for a tag, this method returns the corresponding namespace (if any) for that
		// prefix by going back in this hierarcy which is more like an expanding stack.
		//----------------------------------------------------------------------------------------------------
		public string ResolveNamespace(string prefix)
		{
			// Each entry of Attributes is cast to NamespaceDeclaration, and the entry matches when
			// either its declared prefix or its URI equals the argument, in which case its URI is
			// returned. Without a match the search moves to the parent, and it ends with "" at a
			// node that has no parent.
			for (int index = 0; index < Attributes.p(); index++)
			{
				NamespaceDeclaration declaration = (NamespaceDeclaration)Attributes.L(index);
				bool notMatched = !declaration.GetDeclaredPrefix().Equals(prefix) && !declaration.GetUri().Equals(prefix);
				if (!notMatched)
				{
					return declaration.GetUri();
				}
			}
			return parent != null ? parent.ResolveNamespace(prefix) : "";
		}
		//----------------------------------------------------------------------------------------------------
		// Evaluate the specified XPath query and retrieve the result.
		//----------------------------------------------------------------------------------------------------
		public ElementNode SelectNodes(Tokenizer2 path, bool matchSelf)
		{
			ElementNode node = null;
			// One step is taken per call. After the node for this step is chosen, the recursion
			// below continues from that node with matchSelf false while path.D() is true and the
			// node is not null.
			string step = path.c();
			if (step.Equals("."))
			{
				node = this;
			}
			else if (step.Equals(".."))
			{
				node = parent;
			}
			else
			{
				int start = 0;
				int end = 0;
				string predicate = "";
				// A bracketed predicate is split off the step, so "item[2]" becomes step "item"
				// with predicate "2", both trimmed.
				if ((start = step.IndexOf("[")) > -1)
				{
					end = step.IndexOf("]", start);
					predicate = StringUtil.iL(step, start + 1, end).Trim();
					step = StringUtil.iL(step, 0, start).Trim();
				}
				// A prefixed step is rewritten to its namespace form: if "ns" resolves to URI U,
				// "ns:item" becomes "U/item", a slash being added only when U lacks one. This
				// matches the form QualifiedName.GetQualifiedPath produces. An unresolved prefix
				// ends the search with null.
				if ((start = step.IndexOf(":")) != -1)
				{
					string uri = ResolveNamespace(StringUtil.iL(step, 0, start).Trim());
					if (uri.Length == 0)
					{
						return null;
					}
					if (!uri.EndsWith("/"))
					{
						uri += "/";
					}
					step = uri + StringUtil.MR(step, start + 1).Trim();
				}
				// In matchSelf mode, this node itself must match the step. An empty step or "*"
				// always matches through MatchesName.
				if (matchSelf && step.Length > 0 && !MatchesName(step))
				{
					return null;
				}
				// A predicate is evaluated unless this node has no children and matchSelf is
				// false. In that case the plain child scan below runs over an empty list and node
				// stays null.
				if (predicate.Length > 0 && !(firstChild == null && !matchSelf))
				{
					// Numeric predicates are 1-based. Against the children a, item, b, item, the
					// step "item[2]" counts down on each match, 2 to 1 at the second child and 1
					// to 0 at the fourth, and stops at the fourth. "[0]", or a number above the
					// total child count, returns null.
					if (IsNumeric(predicate))
					{
						start = ParseNumber(predicate);
						if (firstChild == null && matchSelf)
						{
							// A node with no children that is matched against itself counts as a
							// single position, so only "[1]" is accepted.
							if (start != 1)
							{
								return null;
							}
						}
						else
						{
							if (start < 1 || start > childCount)
							{
								return null;
							}
							// The bounds check above uses the total child count, not the number of
							// matching children. If fewer children match than requested, the loop
							// runs past the last child and node ends as null.
							if (!matchSelf)
							{
								if (step.Length == 0)
								{
									node = (ElementNode)GetChildren().L(start - 1);
								}
								else
								{
									for (node = firstChild; node != null; node = node.nextSibling)
									{
										if (node.MatchesName(step))
										{
											start--;
										}
										if (start == 0)
										{
											break;
										}
									}
								}
							}
							else if (start != 1)
							{
								return null;
							}
						}
					}
					else if (predicate.StartsWith("@"))
					{
						string attributeName = "";
						string attributeValue = "";
						// An '=' found at index 2 or later splits the predicate into a name and a
						// value. Without one, as in "@id", only the name is taken, the value stays
						// "", and an attribute then matches only when its value is empty.
						if ((start = predicate.IndexOf("=", 1)) > 1)
						{
							attributeName = StringUtil.iL(predicate, 1, start).Trim();
							start++;
							end = predicate.Length - 1;
							// The quote character is taken from the last character, and repeated
							// copies are trimmed from both ends. For "@id='7'", start moves from 4
							// to 5 and end from 6 to 5, so the value is taken from index 5 up to
							// index 6, which is the single character 7.
							char quote = predicate[end];
							if (quote == '"' || quote == '\'')
							{
								while (start < end && predicate[start] == quote)
								{
									start++;
								}
							}
							quote = predicate[end];
							if (quote == '"' || quote == '\'')
							{
								while (end >= start && predicate[end] == quote)
								{
									end--;
								}
							}
							attributeValue = StringUtil.iL(predicate, start, end + 1).Trim();
						}
						else
						{
							attributeName = StringUtil.MR(predicate, 1).Trim();
						}
						// When searching children, the first child that matches both the step name
						// and the attribute pair is chosen; in matchSelf mode, this node is tested
						// instead.
						if (!matchSelf)
						{
							for (node = firstChild; node != null; node = node.nextSibling)
							{
								if (node.MatchesName(step) && node.HasAttribute(attributeName, attributeValue))
								{
									break;
								}
							}
						}
						else if (!HasAttribute(attributeName, attributeValue))
						{
							return null;
						}
					}
					else if (predicate.StartsWith("last()"))
					{
						// last() counts matching children back from the end: "last()" picks the
						// final match and "last()-1" the one before it, so among three "item"
						// children the second is selected. An empty offset, as in "last()-",
						// passes the digit check with value 0, and a non-numeric offset returns
						// null.
						end = 0;
						if ((start = predicate.IndexOf("-")) > -1)
						{
							string offsetText = StringUtil.MR(predicate, start + 1).Trim();
							if (IsNumeric(offsetText))
							{
								end = ParseNumber(offsetText);
							}
							else
							{
								return null;
							}
						}
						for (node = lastChild; node != null; node = node.previousSibling)
						{
							if (node.MatchesName(step))
							{
								if (end == 0)
								{
									break;
								}
								end--;
							}
						}
					}
					else
					{
						// Any predicate form other than a number, an "@" attribute test or last()
						// makes the step fail with null.
						return null;
					}
				}
				else if (!matchSelf)
				{
					// Without a predicate, the first child whose name matches the step is chosen,
					// or null when none matches.
					for (node = firstChild; node != null; node = node.nextSibling)
					{
						if (node.MatchesName(step))
						{
							break;
						}
					}
				}
			}
			// In matchSelf mode, the checks above only filter, and the result of this step is
			// always this node itself.
			if (matchSelf)
			{
				node = this;
			}
			ElementNode result;
			if (path.D() && node != null)
			{
				result = node.SelectNodes(path, false);
			}
			else
			{
				result = node;
			}
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns true if the specified tag name matches this element.
		//----------------------------------------------------------------------------------------------------
		public bool MatchesName(string name)
		{
			bool result;
			// An empty name or "*" acts as a wildcard; any other name is passed to the
			// QualifiedName pattern match.
			bool specific = name.Length != 0 && !name.Equals("*");
			if (!specific)
			{
				result = true;
			}
			else
			{
				result = qualifiedName.MatchesPattern(name);
			}
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns true if the specified string consists of digits only.
		//----------------------------------------------------------------------------------------------------
		private static bool IsNumeric(string value)
		{
			// An empty string passes this check, because the loop never runs; ParseNumber then
			// returns 0 for it.
			for (int index = 0; index < value.Length; index++)
			{
				bool digit = char.IsDigit(value[index]);
				if (!digit)
				{
					return false;
				}
			}
			return true;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns an integer from the supplied string
		//----------------------------------------------------------------------------------------------------
		private static int ParseNumber(string value)
		{
			int result = 0;
			for (int index = 0; index < value.Length; index++)
			{
				// Digits are accumulated left to right, so "42" becomes 0*10+4 = 4, then 4*10+2 =
				// 42.
				result = result * 10 + (value[index] - '0');
			}
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns true if the specified attribute pair exists in this element.
		//----------------------------------------------------------------------------------------------------
		public bool HasAttribute(string name, string value)
		{
			// A prefixed name is split at its first colon, so "x:id" becomes prefix "x" and name
			// "id".
			string prefix = "";
			int colon = name.IndexOf(":");
			bool skip = colon < 0;
			if (!skip)
			{
				prefix = StringUtil.iL(name, 0, colon);
				name = StringUtil.MR(name, colon + 1);
			}
			// The search runs over the Namespaces list, with each entry cast to AttributeNode.
			// When a prefix was given, entries with a different prefix are skipped. An unprefixed
			// name matches entries with any prefix, and both name and value must be equal exactly,
			// case included.
			for (int index = 0; index < this.Namespaces.p(); index++)
			{
				AttributeNode attribute = (AttributeNode)this.Namespaces.W(index);
				skip = prefix.Length <= 0 || attribute.GetPrefix().Equals(prefix);
				if (!skip)
				{
					continue;
				}
				skip = !attribute.GetLocalName().Equals(name) || !attribute.GetValue().Equals(value);
				if (!skip)
				{
					return true;
				}
			}
			return false;
		}
		//----------------------------------------------------------------------------------------------------
		// Adds a new child element to the end of the children list in this element.
		//----------------------------------------------------------------------------------------------------
		public void AppendChild(ElementNode child)
		{
			// The parent is set here, but the child is not removed from any earlier parent's list.
			// A child moved between parents should first be removed with RemoveChild, or two lists
			// would link to it.
			child.parent = this;
			this.InsertAfter(lastChild, child);
		}
		//----------------------------------------------------------------------------------------------------
		// Inserts the specified element after the given sibling in the children list.
		//----------------------------------------------------------------------------------------------------
		private void InsertAfter(ElementNode sibling, ElementNode child)
		{
			// The count is increased before linking. An empty list or a null sibling sends the
			// child to InsertFirst, so InsertAfter(null, x) places x at the front rather than the
			// end.
			childCount++;
			bool linked = firstChild != null && lastChild != null && sibling != null;
			if (!linked)
			{
				InsertFirst(child);
			}
			else
			{
				ElementNode next = sibling.nextSibling;
				sibling.nextSibling = child;
				child.previousSibling = sibling;
				child.nextSibling = next;
				// A new node inserted after the old last child has no successor and so becomes
				// lastChild; inserting in the middle leaves lastChild unchanged.
				linked = !(next == null);
				if (!linked)
				{
					lastChild = child;
				}
				ChildCache = null;
			}
		}
		//----------------------------------------------------------------------------------------------------
		// If the specified element can be added without any sort of special handling, this function is
		// invoked.
		//----------------------------------------------------------------------------------------------------
		private void InsertFirst(ElementNode child)
		{
			// An empty list makes the child both first and last with cleared sibling links.
			// Otherwise the child is prepended, and lastChild stays as it was.
			ElementNode first = firstChild;
			bool hasChildren = !(first == null);
			if (!hasChildren)
			{
				firstChild = lastChild = child;
				child.nextSibling = (child.previousSibling = null);
			}
			else
			{
				child.nextSibling = firstChild;
				firstChild.previousSibling = child;
				firstChild = child;
			}
			ChildCache = null;
		}
		//----------------------------------------------------------------------------------------------------
		// Removes the specified element from the children list in this element.  Note that only the
		// specified element is removed from the children list.
		//----------------------------------------------------------------------------------------------------
		public void RemoveChild(ElementNode child)
		{
			// A node whose parent is not this one is ignored, so childCount cannot drift on a
			// wrong call.
			bool isChild = child.parent == this;
			if (!isChild)
			{
				return;
			}
			// The neighbours are linked around the removed child, and firstChild or lastChild
			// moves when the child was at an end. The child's own parent and sibling fields are
			// left unchanged, so it still reports its old parent.
			childCount--;
			ElementNode previous = child.previousSibling;
			ElementNode next = child.nextSibling;
			bool exists = !(previous == null);
			if (!exists)
			{
				firstChild = next;
			}
			else
			{
				previous.nextSibling = next;
			}
			exists = !(next == null);
			if (!exists)
			{
				lastChild = previous;
			}
			else
			{
				next.previousSibling = previous;
			}
			ChildCache = null;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns the child element with the specified name.  If it can't be found, null will be returned.
		//----------------------------------------------------------------------------------------------------
		public ElementNode FindChild(string name)
		{
			// The first child in list order wins; an empty name or "*" returns the first child, if
			// there is one.
			for (ElementNode child = firstChild; child != null; child = child.nextSibling)
			{
				if (child.MatchesName(name))
				{
					return child;
				}
			}
			return null;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns the child element at the specified index in the children list.  If it doesn't exist, null
		// will be returned.
		//----------------------------------------------------------------------------------------------------
		public ElementNode GetChildAt(int index)
		{
			// The index is 0-based: index 2 skips two siblings. An index past the end gives null,
			// and a zero or negative index gives the first child because the loop never runs.
			ElementNode child = firstChild;
			while (index-- > 0 && child != null)
			{
				child = child.nextSibling;
			}
			return child;
		}
		//----------------------------------------------------------------------------------------------------
		// Removes all children in this element.
		//----------------------------------------------------------------------------------------------------
		public void ClearChildren()
		{
			// Each child loses its parent link, but the sibling links among the detached children
			// remain as they were.
			for (ElementNode child = firstChild; child != null; child = child.nextSibling)
			{
				child.parent = null;
			}
			firstChild = null;
			lastChild = null;
			ChildCache = null;
			childCount = 0;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns the raw text of this element.
		//----------------------------------------------------------------------------------------------------
		public string GetText()
		{
			// The raw text is returned exactly as last set by SetText, or "" as set by the
			// constructors.
			string result = text.ToString();
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Sets the raw text of this element.
		//----------------------------------------------------------------------------------------------------
		public void SetText(string value)
		{
			text = value;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns a (trivial) clone of this object.
		//----------------------------------------------------------------------------------------------------
		public override object Clone()
		{
			// MemberwiseClone is shallow, so the clone shares the parent, sibling and child
			// references, the attribute lists and the QualifiedName with the original.
			return MemberwiseClone();
		}
		//----------------------------------------------------------------------------------------------------
		// Local variables.
		//----------------------------------------------------------------------------------------------------
		private ElementNode parent;
		private ElementNode previousSibling;
		private ElementNode nextSibling;
		private ElementNode firstChild;
		private ElementNode lastChild;
		/// <summary>
		/// ResolveNamespace reads entries of this list as NamespaceDeclaration objects.
		/// </summary>
		internal AttributeList Attributes;
		/// <summary>
		/// HasAttribute reads entries of this list as AttributeNode objects.
		/// </summary>
		internal AttributeList Namespaces;
		/// <summary>
		/// A cached snapshot of the linked children; every change to the child list resets it to
		/// null so that GetChildren rebuilds it.
		/// </summary>
		internal AttributeList ChildCache;
		/// <summary>
		/// Holds the raw text of this element, set to "" by both constructors and replaced through
		/// SetText.
		/// </summary>
		internal string text;
		internal int Position;
		internal int Ordinal;
		internal int Offset;
		internal int Revision;
		/// <summary>
		/// InsertAfter, RemoveChild and ClearChildren keep this count in step with the linked list,
		/// and SelectNodes uses it for bounds checks.
		/// </summary>
		private int childCount;
		/// <summary>
		/// Set to true only by the parameterless constructor.
		/// </summary>
		private bool isRoot;
		private QualifiedName qualifiedName;
	}
	//----------------------------------------------------------------------------------------------------
	// Represents a tag along with its namespace.
	//----------------------------------------------------------------------------------------------------
	internal sealed class NamespaceDeclaration : AuthenticationBase
	{
		//----------------------------------------------------------------------------------------------------
		// A constructor for this object with no namespace or (empty) raw tag.
		//----------------------------------------------------------------------------------------------------
		public NamespaceDeclaration() : this("", "")
		{
		}
		//----------------------------------------------------------------------------------------------------
		// A constructor for this object with specified namespace and raw tag.
		//----------------------------------------------------------------------------------------------------
		public NamespaceDeclaration(string uri, string prefix)
		{
			// Both values are stored as given; Equals and ToString call members on them, so they
			// are expected to be non-null.
			this.uri = uri;
			this.prefix = prefix;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns the namespace.
		//----------------------------------------------------------------------------------------------------
		public string GetUri()
		{
			string result = uri;
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns the raw tag for this element/tag.
		//----------------------------------------------------------------------------------------------------
		public string GetDeclaredPrefix()
		{
			string result = prefix;
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Allows you to compare whether the supplied object represents the same namespace.  The first
		// parameter can be either a string or this type.  But, in case of string, it should not contain
		// the prefix.
		//----------------------------------------------------------------------------------------------------
		public override bool Equals(object obj)
		{
			string text;
			bool result;
			// A string containing a colon after its first character is compared as prefix + ":" +
			// text against prefix + ":" + uri, which amounts to text equal to uri. Any other
			// string is compared to uri directly, and a non-string goes to the base comparison.
			bool notString = !(obj is string);
			if (!notString)
			{
				text = (string)obj;
				notString = text.IndexOf(":") <= 0;
				if (!notString)
				{
					result = (prefix + ":" + text).Equals(prefix + ":" + uri);
				}
				else
				{
					result = text.Equals(uri);
				}
			}
			else
			{
				result = base.Equals(obj);
			}
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Calculate the hash code for this object.
		//----------------------------------------------------------------------------------------------------
		public override int GetHashCode()
		{
			int result = base.GetHashCode();
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns a string representation of this element.
		//----------------------------------------------------------------------------------------------------
		public override string ToString()
		{
			TextBuilder2 builder = new TextBuilder2();
			builder.RY("");
			// For the prefix "xmlns", no prefix text is added. Any other prefix adds a colon and
			// the prefix, so prefix "a" with URI U is passed to the builder as ":a" followed by
			// =\"U\".
			bool isDefault = prefix.Equals("xmlns");
			if (!isDefault)
			{
				builder.RY(":" + prefix);
			}
			builder.RY("=\"" + uri + "\"");
			string result = builder.s();
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns a (trivial) clone of this object.
		//----------------------------------------------------------------------------------------------------
		public override object Clone()
		{
			return MemberwiseClone();
		}
		//----------------------------------------------------------------------------------------------------
		// Local variables.
		//----------------------------------------------------------------------------------------------------
		private string uri;
		private string prefix;
	}
	//----------------------------------------------------------------------------------------------------
	// Represents the internals associated with a tag.
	//----------------------------------------------------------------------------------------------------
	internal sealed class QualifiedName
	{
		//----------------------------------------------------------------------------------------------------
		// Default constructor for this object.
		//----------------------------------------------------------------------------------------------------
		public QualifiedName()
		{
			// All four parts start empty, so GetQualifiedPath returns "" and MatchesPattern can be
			// called without null checks.
			Name = "";
			Namespace = "";
			PathPrefix = "";
			DisplayName = "";
		}
		//----------------------------------------------------------------------------------------------------
		// Constructor for this object with specified tag name.
		//----------------------------------------------------------------------------------------------------
		public QualifiedName(string name)
		{
			// The raw name doubles as the display name, and the namespace and path prefix stay
			// empty.
			Name = name;
			Namespace = "";
			PathPrefix = "";
			DisplayName = name;
		}
		//----------------------------------------------------------------------------------------------------
		// Constructor for this object with specified values.
		//----------------------------------------------------------------------------------------------------
		public QualifiedName(string ns, string name, string pathPrefix, string displayName)
		{
			Name = name;
			Namespace = ns;
			PathPrefix = pathPrefix;
			DisplayName = displayName;
		}
		//----------------------------------------------------------------------------------------------------
		// Return the full path name for the element in this tag.
		//----------------------------------------------------------------------------------------------------
		public string GetQualifiedPath()
		{
			// A separator is added only when a prefix exists without a trailing slash. PathPrefix
			// "U" with Name "item" gives "U/item", "U/" also gives "U/item", and an empty prefix
			// gives "item".
			string path = Name;
			bool noSeparator = PathPrefix.Length <= 0 || PathPrefix.EndsWith("/");
			if (!noSeparator)
			{
				path = "/" + path;
			}
			path = PathPrefix + path;
			string result = path;
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Returns true if the specified name matches either the raw tag name or the normalized tag name.
		//----------------------------------------------------------------------------------------------------
		public bool MatchesPattern(string pattern)
		{
			// The pattern is tested against the display name, then the raw name, and then, with
			// the argument order reversed, against the qualified path.
			bool result = StringUtil.MF(DisplayName, pattern) || StringUtil.MF(Name, pattern) || StringUtil.MF(pattern, GetQualifiedPath());
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Local variables.
		//----------------------------------------------------------------------------------------------------
		public string Name;
		public string Namespace;
		public string PathPrefix;
		public string DisplayName;
	}
	//----------------------------------------------------------------------------------------------------
	// Represents a stack-based collection of namespaces.
	//----------------------------------------------------------------------------------------------------
	internal sealed class NamespaceScopeStack
	{
		//----------------------------------------------------------------------------------------------------
		// Returns the target collection.
		//----------------------------------------------------------------------------------------------------
		public System.Collections.Generic.List<NamespaceDeclaration> GetCurrentScope()
		{
			// Returns the live list itself, not a copy. It is null when the innermost pushed scope
			// has no declarations yet.
			System.Collections.Generic.List<NamespaceDeclaration> result = this.current;
			return result;
		}
		//----------------------------------------------------------------------------------------------------
		// Removes all namespaces.
		//----------------------------------------------------------------------------------------------------
		public void ResetScopes()
		{
			// Clears the list of scopes, the current list and the pending count together, leaving
			// the stack empty.
			scopes.Clear();
			this.current = null;
			pendingScopes = 0;
		}
		//----------------------------------------------------------------------------------------------------
		// Add a namespace to the current collection.
		//----------------------------------------------------------------------------------------------------
		public void AddDeclaration(NamespaceDeclaration declaration)
		{
			// Lists are created only when needed. pendingScopes counts elements pushed without a
			// list of their own: all but the newest are recorded as null placeholders, and the
			// newest gets the new list. For example, three pushes followed by one add append two
			// nulls and then the list, raising the scope count by three.
			bool hasScope = !(this.current == null);
			if (!hasScope)
			{
				bool noPending = pendingScopes <= 0;
				if (!noPending)
				{
					for (int index = 0; index < pendingScopes - 1; index++)
					{
						scopes.Add((System.Collections.Generic.List<NamespaceDeclaration>)null);
					}
					pendingScopes = 0;
				}
				this.current = new System.Collections.Generic.List<NamespaceDeclaration>();
				scopes.Add(this.current);
			}
			this.current.Add(declaration);
		}
		//----------------------------------------------------------------------------------------------------
		// Add a situtation for a new element in the series.
		//----------------------------------------------------------------------------------------------------
		public void PushScope()
		{
			// A push allocates nothing; it only clears the current list and raises the pending
			// count.
			this.current = null;
			pendingScopes++;
		}
		//----------------------------------------------------------------------------------------------------
		// Remove namespaces declared in the current element.
		//----------------------------------------------------------------------------------------------------
		public void PopScope()
		{
			// Pops are matched against pending pushes first. If more pending pushes remain, the
			// method returns without touching the scopes. When the last pending push is consumed,
			// the scopes are kept and the current list is simply restored. Otherwise the innermost
			// scope entry is removed.
			bool keepScopes = false;
			int count;
			bool noPending = pendingScopes <= 0;
			if (!noPending)
			{
				pendingScopes--;
				bool lastPending = pendingScopes == 0;
				if (!lastPending)
				{
					return;
				}
				keepScopes = true;
			}
			// Trace: Push, then Add puts list L1 at index 0, then Push and Pop make current L1
			// again, and a final Pop removes L1 and leaves current null.
			count = scopes.Count;
			bool skip = keepScopes || !(count > 0);
			if (!skip)
			{
				count--;
				scopes.RemoveAt(count);
			}
			// The restored current list can be a null placeholder, in which case the next
			// AddDeclaration creates a new list.
			this.current = count > 0 ? scopes[count - 1] : null;
		}
		//----------------------------------------------------------------------------------------------------
		// This method returns the namespace associated with the tag, if any.
		//----------------------------------------------------------------------------------------------------
		public NamespaceDeclaration FindDeclaration(string prefix)
		{
			// A null prefix is treated as "", which is the form used for unprefixed declarations.
			bool hasPrefix = !(prefix == null);
			if (!hasPrefix)
			{
				prefix = "";
			}
			// Scopes are searched from innermost to outermost, null placeholders are skipped, and
			// within a scope the first matching declaration wins, so an inner declaration hides an
			// outer one with the same prefix. If nothing matches, the result is null.
			for (int scopeIndex = scopes.Count - 1; scopeIndex >= 0; scopeIndex--)
			{
				System.Collections.Generic.List<NamespaceDeclaration> scope = scopes[scopeIndex];
				bool empty = scope == null;
				if (!empty)
				{
					for (int index = 0; index < scope.Count; index++)
					{
						NamespaceDeclaration declaration = scope[index];
						bool notMatched = !prefix.Equals(declaration.GetDeclaredPrefix());
						if (!notMatched)
						{
							return declaration;
						}
					}
				}
			}
			return null;
		}
		//----------------------------------------------------------------------------------------------------
		// Local variables.
		//----------------------------------------------------------------------------------------------------
		private System.Collections.Generic.List<NamespaceDeclaration> current;
		/// <summary>
		/// Holds one entry per element that has declarations, ordered from outermost to innermost,
		/// with null entries for elements pushed without any declarations.
		/// </summary>
		private System.Collections.Generic.List<System.Collections.Generic.List<NamespaceDeclaration>> scopes = new System.Collections.Generic.List<System.Collections.Generic.List<NamespaceDeclaration>>();
		/// <summary>
		/// Counts pushes not yet represented in scopes; AddDeclaration and PopScope read and reduce
		/// it.
		/// </summary>
		private int pendingScopes = 0;
	}
}
