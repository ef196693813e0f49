/*
 * Turns the attributes of a call element into evaluable parameters and checks how they may be
 * combined. At run time it evaluates them into a shared execution state and loads the operation.
 * It then opens the call, input, output and meta scopes on the request context and has the
 * operation read its feed. Handle takes each feed item, applies paging, and then either saves the
 * item for caching or runs the first block, the child keywords, formatted output and the finally
 * block for it. Run drives the whole sequence, sends errors through the catch handlers and, in its
 * outer finally, closes the scopes it opened and rebinds the out and meta items. Compile emits
 * equivalent code for three kinds of code builders.
 */
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Implements the "call" keyword, which invokes a feed operation and runs its
	/// body once for every item the operation returns.
	/// </summary>
	internal sealed class CallKeyword : IDocumentVisitor, IExpressionVisitor, IRowWriter
	{
		/// <summary>
		/// Catch keywords taken out of the children by SetElseBranch, tried in insertion order by
		/// HandleException.
		/// </summary>
		protected internal ValueList ExceptionHandlers;
		protected internal AttributeValue ReturnParameter;
		protected internal AttributeValue Page;
		protected internal AttributeValue PageSizeParam;
		/// <summary>
		/// Set by Handle for any incoming item, including items outside the requested page, and
		/// read by Run to choose between the last block and the else block.
		/// </summary>
		protected internal bool Started;
		protected internal AttributeItem InputReference;
		protected internal AttributeValue InputItem;
		protected internal AttributeItem MetaData;
		protected internal AttributeValue MetaParameter;
		protected internal AttributeValue HttpMethod;
		protected internal ElementNode Node;
		protected internal AttributeItem MetaReference;
		protected internal AttributeItem OutputReference;
		protected internal AttributeItem Output;
		protected internal AttributeValue OutParameter;
		public AttributeValue OperationName;
		protected internal AttributeValue HttpHeaders;
		protected internal AttributeValue Password;
		/// <summary>
		/// These four scope flags are set only when Initialize actually pushes the matching scope,
		/// so the finally block in Run pops exactly what was pushed; Initialize resets them to
		/// false first.
		/// </summary>
		protected internal bool FeedScopeOpen;
		protected internal bool TemplateScopeOpen;
		protected internal bool ReferenceScopeOpen;
		protected internal bool OutputScopeOpen;
		protected internal AttributeValue User;
		protected internal AttributeValue AuthToken;
		private string ignorePrefix;
		private string name = null;
		protected internal string MetaKey = null;
		protected internal string OutputKey = null;
		protected internal AttributeValue AuthType = null;
		protected internal FinallyElement FinallyBlock = null;
		private bool trace = false;
		public string CacheKey = null;
		/// <summary>
		/// Set by Run just before the cached output is passed back through Handle, so that pass
		/// runs the item body instead of saving it again.
		/// </summary>
		protected internal bool Cached = false;
		protected internal IDocumentVisitor ElseStatement = null;
		protected internal bool PreambleDone = false;
		protected internal string FeedName = null;
		protected internal FirstElement FirstBlock = null;
		protected internal IFormatter Template = null;
		protected internal AttributeValue Formatter = null;
		protected internal bool SkipPaging = false;
		/// <summary>
		/// Incremented by Handle before the page test, so the first item of a run has index 1.
		/// </summary>
		protected internal int RecordIndex = 0;
		protected internal LastStatement LastBlock = null;
		protected internal int Priority = 1;
		/// <summary>
		/// Holds _op and, when enabled, _index; Initialize adds it as a child of the output item so
		/// scripts can read these values.
		/// </summary>
		protected internal AttributeItem MagicAttributes = new AttributeItem("mirorel:call magicattrs", false, false);
		public string MetaName = "_meta";
		public ITokenHandler Operation = null;
		protected internal string Comment = null;
		public string OutputName = "_out";
		protected internal int PageNumber = 1;
		/// <summary>
		/// Stays -1 until Initialize sets up paging from page or pagesize.
		/// </summary>
		protected internal int ItemsPerPage = -1;
		protected internal bool IsPaged = false;
		protected internal StreamWrapper ResponseWriter = null;
		/// <summary>
		/// Created by Initialize when a feed name or paging is in use; entry 0 is a copy of the
		/// meta item and later entries are copies of saved items.
		/// </summary>
		protected internal ValueList SavedFeed = null;
		protected internal string CacheUri = null;
		private string savedAuthToken = null;
		private ExecState state = new ExecState();
		private AttributeValue separator = null;
		private string workingDirectory = null;
		private string fileName = null;
		private AttributeValue proxyHost = null;
		private AttributeValue proxyPort = null;
		private AttributeValue proxyUser = null;
		private AttributeValue proxyPassword = null;
		private AttributeValue proxyAuthType = null;
		private AttributeValue proxySslType = null;
		private AttributeValue sslProtocols = null;

		/// <summary> Reads the parameters of the call from the attributes of the node.
		/// </summary>
		/// <exception cref="ScriptException">If a parameter is unknown, invalid or missing.
		/// </exception>
		public CallKeyword(ElementNode node)
		{
			// Construction only parses and validates the attributes; the run-time state is reset
			// again in Initialize.
			Started = false;
			Node = node;
			name = Definition.ResolveName(node);
			Priority = Node.Priority;
			workingDirectory = Node.Location.WorkingDirectory;
			fileName = Node.Location.FileName;
			ExceptionHandlers = new ValueList();
			// The meta item name defaults to _meta, so the meta wrapper is installed even when no
			// meta attribute is given.
			MetaParameter = new AttributeValue("_meta", Node);
			IValueSource attributes = node.Attributes.Iterate();
			while (attributes.HasNext())
			{
				AttributeNode attribute = (AttributeNode)attributes.Next();
				string tag = attribute.GetName();
				string value = attribute.GetValue();
				// An attribute with an empty value is skipped entirely, so it behaves as if it
				// were absent and is not checked against the known tags.
				if (!TextUtil2.IsEmpty(value))
				{
					// Any tag starting with "op" in any case is taken as the operation name, for
					// example "op" or "operation".
					if (TextUtil2.ToLowerCase(tag).StartsWith("op"))
					{
						OperationName = new AttributeValue(value, Node);
					}
					else
					{
						if (StringUtil2.EqualsIgnoreCase(tag, "in") || StringUtil2.EqualsIgnoreCase(tag, "input"))
						{
							InputItem = new AttributeValue(value, Node);
						}
						else
						{
							if (StringUtil2.EqualsIgnoreCase(tag, "out") || StringUtil2.EqualsIgnoreCase(tag, "output"))
							{
								OutParameter = new AttributeValue(value, Node);
							}
							else
							{
								if (StringUtil2.EqualsIgnoreCase(tag, "meta"))
								{
									MetaParameter = new AttributeValue(value, Node);
								}
								else
								{
									if (StringUtil2.EqualsIgnoreCase(tag, "return") || StringUtil2.EqualsIgnoreCase(tag, "diff"))
									{
										ReturnParameter = new AttributeValue(value, Node);
									}
									else
									{
										if (StringUtil2.EqualsIgnoreCase(tag, "format"))
										{
											this.Formatter = new AttributeValue(value, Node);
										}
										else
										{
											if (StringUtil2.EqualsIgnoreCase(tag, "cache") || StringUtil2.EqualsIgnoreCase(tag, "save"))
											{
												// The cache or save name must parse as a plain
												// attribute name; a null parse result, an array name
												// or an indexed name is rejected.
												AttributeInfo saveStorage = TextUtil2.ParseAttribute(value);
												if (!(saveStorage != null && !saveStorage.IsArray && !saveStorage.IsIndexed))
												{
													throw new ScriptException(this.GetName(), "Invalid attribute name in feed parameter of " + this.GetName() + " Name used :" + value, Node);
												}
												FeedName = saveStorage.Name;
											}
											else
											{
												if (StringUtil2.EqualsIgnoreCase(tag, "page"))
												{
													Page = new AttributeValue(value, Node);
												}
												else
												{
													if (StringUtil2.EqualsIgnoreCase(tag, "ignoreprefix"))
													{
														ignorePrefix = value;
													}
													else
													{
														if (StringUtil2.EqualsIgnoreCase(tag, "user"))
														{
															User = new AttributeValue(value, Node);
														}
														else
														{
															if (StringUtil2.EqualsIgnoreCase(tag, "authtoken"))
															{
																AuthToken = new AttributeValue(value, Node);
															}
															else
															{
																if (StringUtil2.EqualsIgnoreCase(tag, "httpMethod"))
																{
																	HttpMethod = new AttributeValue(value, Node);
																}
																else
																{
																	if (StringUtil2.EqualsIgnoreCase(tag, "password"))
																	{
																		Password = new AttributeValue(value, Node);
																	}
																	else
																	{
																		// Unlike the other tags, this prefix test is case
																		// sensitive.
																		if (tag.StartsWith("sep"))
																		{
																			separator = new AttributeValue(value, Node);
																		}
																		else
																		{
																			if (StringUtil2.EqualsIgnoreCase(tag, "http_headers"))
																			{
																				HttpHeaders = new AttributeValue(value, Node);
																			}
																			else
																			{
																				if (StringUtil2.EqualsIgnoreCase(tag, "authtype"))
																				{
																					AuthType = new AttributeValue(value, Node);
																					// A literal value is checked here; a value given as
																					// an expression can only be checked when Initialize
																					// evaluates it.
																					if (!(AuthType.IsExpression() || StringUtil2.EqualsIgnoreCase(value, "basic") || StringUtil2.EqualsIgnoreCase(value, "digest")))
																					{
																						throw new ScriptException("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Node);
																					}
																				}
																				else
																				{
																					if (StringUtil2.EqualsIgnoreCase(tag, "pagesize"))
																					{
																						PageSizeParam = new AttributeValue(value, Node);
																					}
																					else
																					{
																						if (StringUtil2.EqualsIgnoreCase(tag, "item"))
																						{
																							// The shortcut item sets in and out to the same
																							// name; only in or out attributes read before this
																							// one are detected.
																							if (InputItem != null || OutParameter != null)
																							{
																								throw new ScriptException(this.GetName(), "Either parameters in & out or parameter item can be specified, not both.", Node);
																							}
																							InputItem = new AttributeValue(value, Node);
																							OutParameter = new AttributeValue(value, Node);
																						}
																						else
																						{
																							if (StringUtil2.EqualsIgnoreCase(tag, "proxyHost"))
																							{
																								proxyHost = new AttributeValue(value, Node);
																							}
																							else
																							{
																								if (StringUtil2.EqualsIgnoreCase(tag, "proxyPort"))
																								{
																									proxyPort = new AttributeValue(value, Node);
																								}
																								else
																								{
																									if (StringUtil2.EqualsIgnoreCase(tag, "proxyuser"))
																									{
																										proxyUser = new AttributeValue(value, Node);
																									}
																									else
																									{
																										if (StringUtil2.EqualsIgnoreCase(tag, "proxyPassword"))
																										{
																											proxyPassword = new AttributeValue(value, Node);
																										}
																										else
																										{
																											if (StringUtil2.EqualsIgnoreCase(tag, "proxyAuthType"))
																											{
																												proxyAuthType = new AttributeValue(value, Node);
																												// As with authtype, only a literal value can be
																												// checked at parse time.
																												if (!(proxyAuthType.IsExpression() || StringUtil2.EqualsIgnoreCase(value, "basic") || StringUtil2.EqualsIgnoreCase(value, "digest")))
																												{
																													throw new ScriptException("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Node);
																												}
																											}
																											else
																											{
																												if (StringUtil2.EqualsIgnoreCase(tag, "proxySSLType"))
																												{
																													proxySslType = new AttributeValue(value, Node);
																													value = TextUtil2.ToLowerCase(value);
																													// The value is lower-cased and checked by prefix, so
																													// "automatic" and "auto" both pass.
																													if (!(proxySslType.IsExpression() || value.StartsWith("auto") || value.StartsWith("always") || value.StartsWith("never") || value.StartsWith("tunnel")))
																													{
																														throw new ScriptException("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", Node);
																													}
																												}
																												else
																												{
																													if (StringUtil2.EqualsIgnoreCase(tag, "sslEnabledProtocols"))
																													{
																														sslProtocols = new AttributeValue(value, Node);
																													}
																													else
																													{
																														// Every tag not matched above is rejected, which
																														// makes misspelled parameters fail at parse time.
																														throw new ScriptException(this.GetName(), "Unknown keyword parameter " + tag + ".", Node);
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
			//test required parameters
			if (Operation == null && OperationName == null)
			{
				// Operation is still null at this point, so in effect the op attribute is
				// required.
				throw new ScriptException(this.GetName(), "The parameter op must be specified.", Node);
			}
			// Choosing an HTTP method also requires the in parameter.
			if (HttpMethod != null && InputItem == null)
			{
				throw new ScriptException("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", Node);
			}
			// User, password and authtype must be given all together or not at all; an authtoken
			// is independent of this rule.
			if (!((User == null && Password == null && AuthType == null) || (User != null && Password != null && AuthType != null)))
			{
				throw new ScriptException("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", Node);
			}
			if (!((proxyUser == null && proxyPassword == null && proxyAuthType == null) || (proxyUser != null && proxyPassword != null && proxyAuthType != null)))
			{
				throw new ScriptException("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", Node);
			}
		}

		/// <summary> Adds the current item, preceded once by the meta item, to the
		/// saved feed.
		/// </summary>
		protected internal void  SaveFeed(RequestContext context)
		{
			AttributeItem saved;
			// Saves only when a feed name is set or paging is active, and the cached output is not
			// being replayed. With no feed name, paging on and SkipPaging false, the item is
			// saved.
			if (!(FeedName == null && (!IsPaged || SkipPaging) || this.Cached))
			{
				// The meta item is copied once, before the first saved item, so it always sits at
				// index 0.
				if (SavedFeed.Size() == 0)
				{
					saved = new AttributeItem(this.GetName() + " saved feed - meta");
					saved.CopyFrom(context.GetMeta(), false);
					SavedFeed.Insert(0, saved);
				}
				// A failure while copying the current item is ignored, and the item is left out of
				// the saved feed.
				try
				{
					saved = new AttributeItem(this.GetName() + " saved_feed");
					saved.CopyFrom(context.GetCurrentItem(), false);
					SavedFeed.Add(saved);
				}
				catch (System.Exception)
				{
				}
			}
		}

		public void  SetTrace(bool value)
		{
			trace = value;
		}

		/// <summary> Writes the header of the formatted output.
		/// </summary>
		protected internal void  WriteFormatted(RequestContext context)
		{
			string s;
			if (this.Template != null && ResponseWriter != null)
			{
				AttributeItem meta = context.GetMeta();
				// The operation name is placed on the meta item only while the header is rendered,
				// and the finally block removes it again.
				meta.PutAttr("operation", MagicAttributes.TryGetAttr("_op", true));
				try
				{
					s = this.Template.WriteHeader(new RssItem(context.GetMeta()), null);
					if (!TextUtil2.IsEmpty(s))
					{
						ResponseWriter.Write(ByteConverter.ToBytes(s));
					}
				}
				catch (System.IO.IOException x4)
				{
					// An I/O failure is turned into a LogException so it goes through the same
					// catch handlers as other keyword errors.
					throw new LogException(this.GetName(), "Could not write the formatted output as MIRORELTemplate response. The write failed becasue of the following error. " + ExceptionFormatter.Describe(x4));
				}
				finally
				{
					meta.PutAttrValues("operation", null);
				}
			}
		}

		/// <summary>  Writes the terminating element of the feed.
		/// </summary>
		protected internal void  FlushFormatter()
		{
			string s;
			if (this.Template != null && ResponseWriter != null)
			{
				try
				{
					// The footer is written once per run, from the finally block in Run, even when
					// the feed failed.
					s = this.Template.WriteFooter();
					if (!TextUtil2.IsEmpty(s))
					{
						ResponseWriter.Write(ByteConverter.ToBytes(s));
					}
				}
				catch (System.IO.IOException)
				{
					throw new LogException(this.GetName(), "Unable to write feed formatter output to template stream.");
				}
			}
		}

		/// <summary> Calls the operation for the requested feed.
		/// </summary>
		/// <exception cref="LogException">If the feed fails in an unexpected manner.
		/// </exception>
		public void  Visit(RequestContext context)
		{
			// The context records this keyword as entered before running and always exits it, even
			// on error. A LogException is reported to the context and then rethrown unchanged.
			context.SetPriority(Priority);
			context.EnterKeyword(this);
			try
			{
				Run(this, context);
			}
			catch (LogException ex)
			{
				context.OnKeywordError(this, ex);
				throw;
			}
			finally
			{
				context.ExitKeyword(this);
			}
		}

		public static void  Run(CallKeyword call, RequestContext context)
		{
			bool failed = false;
			try
			{
				// Initialize must run first, because it loads Operation and opens the scopes that
				// the later steps and the outer finally rely on.
				call.Initialize(context);
				call.WriteFormatted(context);
				try
				{
					// A return or diff parameter replays items from a cache file instead of
					// invoking the operation.
					if (call.ReturnParameter != null)
					{
						call.FillOutput(context);
					}
					else
					{
						if (call.IsPaged)
						{
							call.Prepare(context);
						}
						if (!call.SkipPaging)
						{
							// Invokes the loaded operation to read its feed.
							call.Operation.ReadFeedFile(context, false);
						}
					}
				}
				catch (BreakException)
				{
				}
				catch (LogException ex1)
				{
					// The single-element array acts as an out parameter. If a catch handler itself
					// throws, that exception replaces the original one; if no handler catches, the
					// original is rethrown.
					LogException[] pending = new LogException[1];
					failed = !call.HandleException(ex1, context, pending);
					if (failed)
					{
						if (pending[0] == null)
						{
							throw;
						}
						throw pending[0];
					}
				}
				catch (System.Exception ex)
				{
					// Any other exception is wrapped with the operation name, for example
					// "Operation items failed with the error: ...", or without a name when _op is
					// not set.
					string opName = call.MagicAttributes.TryGetAttr("_op", true);
					if (opName != null)
					{
						opName = opName + " ";
					}
					else
					{
						opName = "";
					}
					throw new ScriptException(call.GetName(), "Operation " + opName + "failed with the error: " + ExceptionFormatter.Describe(ex), call.Node);
				}
				finally
				{
					call.FlushFormatter();
					try
					{
						// The last block runs when at least one item arrived; otherwise the else
						// block runs. Neither runs after an uncaught failure.
						if (!failed)
						{
							if (call.Started)
							{
								call.RunLast(context);
							}
							if (!call.Started)
							{
								call.RunElse(context);
							}
						}
					}
					catch (LogException ex2)
					{
						LogException[] pending = new LogException[1];
						failed = !call.HandleException(ex2, context, pending);
						if (failed)
						{
							if (pending[0] == null)
							{
								throw;
							}
							throw pending[0];
						}
					}
					finally
					{
						// The saved feed is stored under the same condition SaveFeed uses to
						// collect it, and only when the run did not fail.
						if (!(failed || call.FeedName == null && (!call.IsPaged || call.SkipPaging)))
						{
							call.StoreFeed(context);
						}
						// When a cache key is set, the cache address is published as an attribute
						// on the magic attributes item. The output item is then pushed through
						// Handle once more with Cached set, so the body runs on it as a regular
						// item.
						if (call.CacheKey != null)
						{
							call.MagicAttributes.SetAttr(call.CacheKey, call.CacheUri);
							call.Cached = true;
							call.Handle(context, call.Output);
						}
					}
				}
			}
			finally
			{
				// Each pop is guarded by its flag, so a failure part way through Initialize leaves
				// the context balanced.
				if (call.FeedScopeOpen)
				{
					context.PopCall();
				}
				if (call.TemplateScopeOpen)
				{
					context.PopInput();
				}
				if (call.OutputScopeOpen)
				{
					context.PopOutput();
				}
				// The generated output and meta item names exist only for this call and are
				// removed afterwards.
				if (call.OutputKey != null)
				{
					context.GetItems().Remove(call.OutputKey);
				}
				if (call.MetaKey != null)
				{
					context.GetItems().Remove(call.MetaKey);
				}
				if (call.ReferenceScopeOpen)
				{
					context.PopMeta();
				}
				// The session token saved by Initialize is restored even when this call did not
				// change it.
				context.Session.AuthToken = call.savedAuthToken;
				if (call.state.Operation != null)
				{
					// state.Operation is set only after the operation has loaded, so a load
					// failure releases nothing.
					context.ReleaseState(call.state);
				}
				// The out item name was pointed at the output wrapper in Initialize; here it is
				// bound back to the item it named before, which now holds what the call wrote.
				if (call.OutParameter != null && call.OutputReference != null)
				{
					string outputItem = TextUtil2.ItemName(call.OutParameter.Evaluate(context));
					context.GetItems().Put(outputItem, call.OutputReference);
				}
				if (call.MetaParameter != null && call.MetaReference != null)
				{
					// Same rebinding for the meta item name and its original item.
					string metaItem = TextUtil2.ItemName(call.MetaParameter.Evaluate(context));
					context.GetItems().Put(metaItem, call.MetaReference);
				}
			}
		}

		/// <summary> Executes the first block of this instance.
		/// </summary>
		protected internal void  RunFirst(RequestContext context)
		{
			if (FirstBlock != null)
			{
				// Called from RunItem only before the first processed item, so a call with no
				// items in range never runs it.
				FirstBlock.Visit(context);
			}
		}

		/// <summary> Executes the last block of this instance.
		/// </summary>
		protected internal void  RunLast(RequestContext context)
		{
			if (LastBlock != null)
			{
				LastBlock.Visit(context);
			}
		}

		/// <summary> Executes the else block of this instance, that is
		/// only if the feed returned no items.
		/// </summary>
		protected internal void  RunElse(RequestContext context)
		{
			if (ElseStatement != null)
			{
				ElseStatement.Visit(context);
			}
		}

		/// <summary> Executes the children of this instance.
		/// </summary>
		protected internal void  RunChildren(RequestContext context)
		{
			if (Node != null)
			{
				// Special children such as catch, else, first, last and finally were removed by
				// SetElseBranch, so only regular body keywords run here, in document order;
				// children without a keyword are skipped.
				ValueList children = Node.GetChildren();
				for (int index = 0; index < children.Size(); index++)
				{
					ElementNode child = (ElementNode)children.GetAt(index);
					IDocumentVisitor keyword = (IDocumentVisitor)child.Keyword;
					if (keyword != null)
					{
						keyword.Visit(context);
					}
				}
			}
			// With tracing on, the current item is traced after the whole body has run for it.
			if (trace)
			{
				context.Trace(context.GetCurrentItem());
			}
		}

		/// <summary> Receives an item of the feed and processes it when it lies on the
		/// requested page.
		/// </summary>
		public void  Handle(RequestContext context, AttributeItem item)
		{
			RecordIndex++;
			Started = true;
			// An item is processed when paging is off or its index falls on the requested page.
			// With page 2 and 10 items per page, records 11 to 20 pass and all others are only
			// counted.
			if (!IsPaged || RecordIndex > (PageNumber - 1) * ItemsPerPage && !(RecordIndex > PageNumber * ItemsPerPage))
			{
				if (item == null)
				{
					// A null item still advances the index and sets Started, but nothing else
					// happens.
					return;
				}
				// While caching is pending, items are only saved and the body does not run; the
				// body runs later on the replayed output.
				if (this.CacheKey != null && !this.Cached)
				{
					SaveFeed(context);
				}
				else
				{
					this.RunItem(context, item);
				}
			}
		}

		protected internal void  RunItem(RequestContext context, AttributeItem item)
		{
			// When the feature flag tested here is enabled, the current record index is published
			// as _index.
			if (FeatureFlags.IsEnabled(10))
			{
				MagicAttributes.SetAttr("_index", RecordIndex.ToString());
			}
			try
			{
				// The item is pushed as both input and output, so child keywords read from and
				// write to the same item; the finally block pops both.
				context.PushInput(item);
				context.PushOutput(item);
				// PreambleDone is reset by Initialize, so the first block runs once per run,
				// before the first processed item.
				if (!PreambleDone)
				{
					this.RunFirst(context);
				}
				PreambleDone = true;
				RunChildren(context);
				if (this.Template != null && ResponseWriter != null)
				{
					WriteFormattedItem(item);
				}
				// Saving after the body means the saved copy includes the attributes the children
				// set.
				SaveFeed(context);
			}
			catch (BreakStatement)
			{
			}
			catch (LogException x5)
			{
				// A handler that catches the error lets the next item continue; otherwise the
				// error, or the handler's own error, propagates.
				LogException[] pending = new LogException[1];
				if (!HandleException(x5, context, pending))
				{
					if (pending[0] == null)
					{
						throw;
					}
					throw pending[0];
				}
			}
			finally
			{
				try
				{
					if (this.FinallyBlock != null)
					{
						// The finally block runs for every processed item, even when the body or a
						// catch handler threw.
						this.FinallyBlock.Visit(context);
					}
				}
				finally
				{
					// All attributes of the item are cleared after processing unless the session
					// keeps wildcards and the flag tested here is disabled.
					if (!(context.Session != null && context.Session.KeepWildcard && !FeatureFlags.IsEnabled(40)))
					{
						item.ClearAttr("*");
					}
					context.PopInput();
					context.PopOutput();
				}
			}
		}

		protected internal void  WriteFormattedItem(AttributeItem row)
		{
			string s;
			if (this.Template != null && ResponseWriter != null)
			{
				try
				{
					// The template receives a clone of the row, not the item the body is still
					// using.
					s = this.Template.WriteRow(new RssItem(AttributeItem.Clone(row, false)));
					if (!TextUtil2.IsEmpty(s))
					{
						ResponseWriter.Write(ByteConverter.ToBytes(s));
					}
				}
				catch (System.IO.IOException x4)
				{
					throw new LogException(this.GetName(), "Could not write the formatted output as MIRORELTemplate response. The write failed becasue of the following error. " + ExceptionFormatter.Describe(x4));
				}
			}
		}

		private bool HandleException(LogException ex, RequestContext context, LogException[] pending)
		{
			bool wasHandled = false;
			try
			{
				// Handlers are tried in order and the first one that reports the error as caught
				// stops the loop. The result is false when none catches it or when one throws, in
				// which case that exception goes into pending.
				for (int j = 0; j < ExceptionHandlers.Size(); j++)
				{
					CatchKeyWord handler = (CatchKeyWord)ExceptionHandlers.Get(j);
					handler.SetPendingException(ex);
					handler.Visit(context);
					if ((wasHandled = handler.IsCaught()) == true)
					{
						break;
					}
				}
			}
			catch (LogException l)
			{
				pending[0] = l;
				return false;
			}
			return wasHandled;
		}

		/// <summary> Loads the operation and prepares the connection settings, paging,
		/// formatter and the items used while the feed runs.
		/// </summary>
		protected internal void  Initialize(RequestContext context)
		{
			// Per-run fields are reset here, so the same instance can run again, for example
			// inside a loop.
			PreambleDone = false;
			Cached = false;
			Started = false;
			RecordIndex = 0;
			OutputScopeOpen = false;
			TemplateScopeOpen = false;
			ReferenceScopeOpen = false;
			FeedScopeOpen = false;
			// The session auth token is saved so Run can restore it after this call overrides it.
			savedAuthToken = context.Session.AuthToken;
			string myName = OperationName.Evaluate(context);
			try
			{
				// _op is set before loading, so the error message built in Run can name the
				// operation even when loading fails.
				MagicAttributes.PutAttr("_op", myName);
				Operation = TextUtil2.LoadOperation(context, workingDirectory, myName);
			}
			catch (LogException x2)
			{
				throw new ScriptException(this.GetName(), "Unable to load the operation " + myName + "." + x2.GetBaseMessage(), Node);
			}
			string tmp;
			if (this.CacheKey != null && FeedName == null)
			{
				// A cache key without an explicit feed name stores the feed under the name "feed".
				FeedName = "feed";
			}
			state.Operation = OperationName.Evaluate(context);
			if (User != null)
			{
				state.User = User.Evaluate(context);
			}
			if (Password != null)
			{
				state.Password = Password.Evaluate(context);
			}
			if (AuthToken != null)
			{
				state.AuthToken = AuthToken.Evaluate(context);
				// An explicit auth token replaces the session token for the duration of this call.
				context.Session.AuthToken = state.AuthToken;
			}
			if (HttpMethod != null)
			{
				state.HttpMethod = HttpMethod.Evaluate(context);
			}
			if (AuthType != null)
			{
				// Expression values are validated only here; "basic" maps to 0 and "digest" to 1,
				// compared case-insensitively.
				tmp = AuthType.Evaluate(context);
				if (StringUtil2.EqualsIgnoreCase(tmp, "basic"))
				{
					state.AuthType = 0;
				}
				else
				{
					if (StringUtil2.EqualsIgnoreCase(tmp, "digest"))
					{
						state.AuthType = 1;
					}
					else
					{
						throw new ScriptException("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Node);
					}
				}
			}
			if (HttpHeaders != null)
			{
				state.Headers = HttpHeaders.Evaluate(context);
			}
			if (proxyHost != null)
			{
				state.ProxyHost = proxyHost.Evaluate(context);
			}
			if (proxyPort != null)
			{
				state.ProxyPort = TextUtil2.ToInt(proxyPort.Evaluate(context));
			}
			if (proxyUser != null)
			{
				state.ProxyUser = proxyUser.Evaluate(context);
			}
			if (proxyPassword != null)
			{
				state.ProxyPassword = proxyPassword.Evaluate(context);
			}
			if (proxyAuthType != null)
			{
				tmp = proxyAuthType.Evaluate(context);
				if (StringUtil2.EqualsIgnoreCase(tmp, "basic"))
				{
					state.ProxyAuthType = 0;
				}
				else
				{
					if (StringUtil2.EqualsIgnoreCase(tmp, "digest"))
					{
						state.ProxyAuthType = 1;
					}
					else
					{
						throw new ScriptException("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Node);
					}
				}
			}
			if (proxySslType != null)
			{
				tmp = proxySslType.Evaluate(context);
				tmp = TextUtil2.ToLowerCase(tmp);
				// Lower-cased prefixes map auto, always, never and tunnel to 0 to 3 in that order;
				// any other value is rejected.
				if (tmp.StartsWith("auto"))
				{
					state.ProxySslType = 0;
				}
				else
				{
					if (tmp.StartsWith("always"))
					{
						state.ProxySslType = 1;
					}
					else
					{
						if (tmp.StartsWith("never"))
						{
							state.ProxySslType = 2;
						}
						else
						{
							if (tmp.StartsWith("tunnel"))
							{
								state.ProxySslType = 3;
							}
							else
							{
								throw new ScriptException("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", Node);
							}
						}
					}
				}
			}
			if (context.Session != null)
			{
				// The session's protocol setting is the default, and an sslEnabledProtocols
				// attribute overrides it.
				state.SslProtocols = context.Session.SslProtocols;
			}
			if (sslProtocols != null)
			{
				state.SslProtocols = TextUtil2.ParseSslProtocols(sslProtocols.Evaluate(context));
			}
			// The state must be fully filled before it is applied, since later attribute
			// evaluations use the context.
			context.ApplyState(state);
			if (Page != null)
			{
				tmp = Page.Evaluate(context);
				// A numeric page enables paging. A page above zero starts at 10 items per page
				// unless pagesize gives a positive number. A page of zero or less sets IsPaged
				// without setting the page size here.
				if (TextUtil2.IsNumeric(tmp))
				{
					PageNumber = TextUtil2.ToInt(tmp);
					if (PageNumber > 0)
					{
						ItemsPerPage = 10;
						if (PageSizeParam != null)
						{
							string tempStr = PageSizeParam.Evaluate(context);
							int l_ps = TextUtil2.ToInt(tempStr);
							if (l_ps > 0)
							{
								ItemsPerPage = l_ps;
							}
						}
					}
					IsPaged = true;
				}
			}
			if (PageSizeParam != null)
			{
				// A pagesize parameter also enables paging. The page defaults to 1 when absent or
				// non-numeric, and a size of zero or less becomes 10. For page "3" and pagesize
				// "25", records 51 to 75 are processed.
				tmp = Page != null ? Page.Evaluate(context) : "1";
				if (TextUtil2.IsNumeric(tmp))
				{
					PageNumber = TextUtil2.ToInt(tmp);
				}
				else
				{
					PageNumber = 1;
				}
				string tempStr = PageSizeParam.Evaluate(context);
				int l_ps = TextUtil2.ToInt(tempStr);
				if (l_ps > 0)
				{
					ItemsPerPage = l_ps;
				}
				else
				{
					ItemsPerPage = 10;
				}
				IsPaged = true;
			}
			if (this.Formatter != null)
			{
				// The formatter name is evaluated per run, so an expression can choose a different
				// template each time.
				this.Template = context.GetFormatter(this.Formatter.Evaluate(context));
			}
			context.PushCall(this);
			FeedScopeOpen = true;
			ResponseWriter = context.GetResponseWriter();
			// The output and meta items get fresh names from the context and are removed again in
			// the outer finally of Run.
			OutputKey = context.CreateItemName(OutputName);
			Output = context.GetItem(OutputKey);
			if (ignorePrefix != null)
			{
				// The comma-separated ignore prefixes replace the values of the output item when
				// at least one is given.
				ValueList prefixes = TextUtil2.Split(ignorePrefix, ",");
				if (prefixes.Size() > 0)
				{
					Output.ReplaceValues(prefixes);
				}
			}
			// Children are rebuilt on every run: the magic attributes first, then the out item if
			// one is given, and the request parameters last.
			Output.ClearChildren();
			Output.AddChild(MagicAttributes);
			MetaKey = context.CreateItemName(MetaName);
			MetaData = context.GetItem(MetaKey);
			if (InputItem != null)
			{
				// Several input item names may be given. They are walked from last to first, so
				// each key is put from the later names before the earlier ones, and every named
				// item must exist.
				ValueList l_items = TextUtil2.Split(InputItem.Evaluate(context), null);
				InputReference = new AttributeItem(this.GetName() + " input_reference");
				for (int j = l_items.Size() - 1; j >= 0; j--)
				{
					AttributeItem tempRec = context.FindItem((string)l_items.Get(j));
					if (tempRec == null)
					{
						throw new ScriptException(this.GetName(), "Item " + InputItem.Evaluate(context) + " used as an input item does not exist.", Node);
					}
					ValueList l_keys = tempRec.MatchValues("*", true);
					for (int k = 0; k < l_keys.Size(); k++)
					{
						string key = (string)l_keys.Get(k);
						ValueList val = tempRec.FindValues(key, true);
						InputReference.PutAttrValues(key, val);
					}
				}
			}
			if (OutParameter != null)
			{
				// While the call runs, the out item's name resolves to the output wrapper, whose
				// children include the original item.
				string wrapperName = TextUtil2.ItemName(OutParameter.Evaluate(context));
				OutputReference = context.GetItem(wrapperName);
				Output.AddChild(OutputReference);
				context.GetItems().Put(wrapperName, Output);
			}
			if (MetaParameter != null)
			{
				string wrapperName = TextUtil2.ItemName(MetaParameter.Evaluate(context));
				MetaReference = context.GetItem(wrapperName);
				MetaData.AddChild(MetaReference);
				context.GetItems().Put(wrapperName, MetaData);
			}
			if (FeedName != null || IsPaged)
			{
				SavedFeed = new ValueList();
				// The cache address combines the feed name, the operation name and the request
				// query. For feed name "feed", operation "items" and parameter a=1, it is built
				// from "feed/items?a=1"; "&" is used instead when the operation name already
				// contains "?".
				CacheUri = FeedName + "/" + OperationName.Evaluate(context);
				string query = TextUtil2.ToQueryString(context.GetParameters());
				if (!query.Equals(""))
				{
					int mark = CacheUri.IndexOf('?');
					CacheUri = CacheUri + (mark == -1 ? "?" : "&") + query;
				}
				CacheUri = "rsbcache://local/mem/" + TextUtil2.EncodeCacheKey(CacheUri);
			}
			if (InputReference != null)
			{
				// The input, output and meta scopes are opened last, after every step that can
				// throw on bad input has passed.
				context.PushInput(InputReference);
				TemplateScopeOpen = true;
			}
			if (Output != null)
			{
				context.PushOutput(Output);
				OutputScopeOpen = true;
			}
			if (MetaData != null)
			{
				context.PushMeta(MetaData);
				ReferenceScopeOpen = true;
			}
			Output.AddChild(context.GetParameters());
		}

		protected internal void  Prepare(RequestContext context)
		{
		}

		/// <summary> Reads the items of the returned feed from the cache file and
		/// emits them one by one.
		/// </summary>
		protected internal void  FillOutput(RequestContext context)
		{
			// The cache file is resolved from the return parameter and read as an on-disk inline
			// feed.
			FeedCache cache = new FeedCache(TextUtil2.DirectoryOf(fileName), OperationName.Evaluate(context));
			cache.Mode = FeedCache.ModeDiscard;
			cache.CacheMode = FeedCache.CacheOnDisk;
			cache.CacheFileName = TextUtil2.ResolvePath(context, ReturnParameter.Evaluate(context));
			cache.IsInline = true;
			cache.ExecuteFeed(context);
			// The loop starts at index 1, so the entry at index 0 is never emitted. Each item is
			// copied into the output item, emitted, and then cleared for the next item.
			for (int index = 1; index < cache.GetItemCount(); index++)
			{
				Output.CopyFrom(cache.GetItem(index), false);
				context.EmitItem(Output);
				Output.ClearAttr("*");
			}
		}

		/// <summary> Takes the special child keywords (catch, else, first, last and
		/// finally) out of the list of children.
		/// </summary>
		public void  SetElseBranch(ElementNode child)
		{
			// Catch keywords accumulate in order, while a repeated else, first or last block
			// replaces the earlier one.
			if (child.Keyword is CatchKeyWord)
			{
				Node.RemoveChild(child);
				ExceptionHandlers.AddElement(child.Keyword);
			}
			else
			{
				if (child.Keyword is ScriptBlock)
				{
					Node.RemoveChild(child);
					ElseStatement = (ScriptBlock)child.Keyword;
				}
				else
				{
					if (child.Keyword is FirstElement)
					{
						Node.RemoveChild(child);
						FirstBlock = (FirstElement)child.Keyword;
					}
					else
					{
						if (child.Keyword is LastStatement)
						{
							Node.RemoveChild(child);
							LastBlock = (LastStatement)child.Keyword;
						}
						else
						{
							if (child.Keyword is FinallyElement)
							{
								// Only one finally block is allowed, and a second one fails at
								// parse time.
								if (this.FinallyBlock == null)
								{
									this.FinallyBlock = (FinallyElement)child.Keyword;
								}
								else
								{
									throw new ScriptException(KeywordDefinition.Qualify(this.GetName(), "script"), KeywordDefinition.Qualify(this.GetName(), "finally") + " can not be repeated within a " + KeywordDefinition.Qualify(this.GetName(), "script") + " section.", Node);
								}
								Node.RemoveChild(child);
							}
						}
					}
				}
			}
		}

		/// <summary> Stores the saved feed under its cache address.
		/// </summary>
		protected internal void  StoreFeed(RequestContext context)
		{
			if (this.FeedName != null)
			{
				// The cache address is recorded under the feed name's key in the _feeds item, and
				// the saved items are placed in the context's feed store under that address.
				AttributeInfo svob = TextUtil2.ParseAttribute(this.FeedName);
				AttributeItem feeds = context.GetItem("_feeds");
				feeds.TrySetAttr(svob.Key, CacheUri);
				context.FeedStore.Put(CacheUri, SavedFeed);
			}
		}

		public string GetName()
		{
			string result = name;
			return result;
		}

		/// <summary> Generates the code for this keyword.
		/// </summary>
		public void  Compile(CodeBuilder builder)
		{
			// Dispatches on the builder type, and any other builder reports the keyword as
			// unsupported.
			if (builder is DefaultCodeBuilder)
			{
				CompileDefault((DefaultCodeBuilder)builder);
			}
			else
			{
				if (builder is AspxCodeBuilder)
				{
					CompileAspx((AspxCodeBuilder)builder);
				}
				else
				{
					if (builder is JspCodeBuilder)
					{
						CompileJsp((JspCodeBuilder)builder);
					}
					else
					{
						builder.NotSupported(this.GetName());
					}
				}
			}
		}

		private void  CompileDefault(DefaultCodeBuilder builder)
		{
			if (Node != null)
			{
				// The element is emitted raw before the generated call.
				builder.AppendRaw(Node).NewLine();
			}
			builder.Append("MIRORELCallKeyWord.Exec(");
			// All parsed parameters are passed in a fixed order, with the working directory and
			// file name given as code text rather than values.
			builder.AppendInvocation("MIRORELCallKeyWord", new object[] { this.GetName(), OperationName, InputItem, OutParameter, MetaParameter, ReturnParameter, this.Formatter, FeedName, Page, ignorePrefix, User, AuthToken, HttpMethod, Password, separator, HttpHeaders, AuthType, PageSizeParam, "getWorkingDirectory()", "getFileBeingParsed()", proxyHost, proxyPort, proxyUser, proxyPassword, proxyAuthType, proxySslType, trace, sslProtocols });
			ValueList children = Node.GetChildren();
			// A body is emitted only when there is something to run. Each of the five slots
			// (first, children, last, else, exception handler) is written either as a method or as
			// a null placeholder, so the positions stay aligned.
			if (FirstBlock != null || children.Size() > 0 || LastBlock != null || ElseStatement != null || ExceptionHandlers.Size() > 0)
			{
				// The builder steps back one position before the body is opened.
				builder.Backtrack(1).Append("/*@*/) {/*@*/").NewLine().Indent();
				if (FirstBlock != null)
				{
					// Each context declared for a generated method is released after its closing
					// brace, so the next slot can declare its own.
					builder.Append("/*@*/protected void execFirst/*@*//*#, delegate#*/(MIRORELIntContext ").Append(builder.DeclareContext()).Append(") throws MIRORELException {").NewLine().Indent();
					FirstBlock.Compile(builder);
					builder.Outdent().Append("}").NewLine();
					builder.ReleaseContext();
				}
				else
				{
					builder.Append("/*#, null#*/");
				}
				if (children.Size() > 0)
				{
					builder.Append("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").Append(builder.DeclareContext()).Append(") throws MIRORELException {").NewLine().Indent();
					IValueSource en9 = children.Iterate();
					while (en9.HasNext())
					{
						ElementNode child = (ElementNode)en9.Next();
						IDocumentVisitor keyword = (IDocumentVisitor)child.Keyword;
						if (keyword != null)
						{
							keyword.Compile(builder);
						}
					}
					builder.Outdent().Append("}").NewLine();
					builder.ReleaseContext();
				}
				else
				{
					builder.Append("/*#, null#*/");
				}
				if (LastBlock != null)
				{
					builder.Append("/*@*/protected void execLast/*@*//*#, delegate#*/(MIRORELIntContext ").Append(builder.DeclareContext()).Append(") throws MIRORELException {").NewLine().Indent();
					LastBlock.Compile(builder);
					builder.Outdent().Append("}").NewLine();
					builder.ReleaseContext();
				}
				else
				{
					builder.Append("/*#, null#*/");
				}
				if (ElseStatement != null)
				{
					builder.Append("/*@*/protected void execElse/*@*//*#, delegate#*/(MIRORELIntContext ").Append(builder.DeclareContext()).Append(") throws MIRORELException {").NewLine().Indent();
					ElseStatement.Compile(builder);
					builder.Outdent().Append("}").NewLine();
					builder.ReleaseContext();
				}
				else
				{
					builder.Append("/*#, null#*/");
				}
				if (ExceptionHandlers.Size() > 0)
				{
					// The generated handler runs every compiled catch keyword and returns whether
					// one of them caught the exception.
					builder.Append("/*@*/protected boolean processException/*@*//*#, delegate#*/(MIRORELException " + builder.DeclareName("exr") + ", MIRORELIntContext ").Append(builder.DeclareContext()).Append(") throws MIRORELException {").NewLine().Indent();
					builder.Append("boolean ").Append(builder.DeclareName("caughtEx")).Append(" = false").EndStatement();
					builder.Append("/*##if !OFFICE365#*/").NewLine();
					for (int j = 0; j < ExceptionHandlers.Size(); j++)
					{
						CatchKeyWord handler = (CatchKeyWord)ExceptionHandlers.Get(j);
						handler.Compile(builder);
					}
					builder.Append("/*##endif#*/").NewLine();
					builder.Append("return caughtEx").EndStatement();
					builder.Outdent().Append("}").NewLine().NewLine();
					builder.ReleaseName("caughtEx");
					builder.ReleaseName("exr");
					builder.ReleaseContext();
				}
				else
				{
					builder.Append("/*#, null#*/");
				}
				builder.Outdent().Append("/*@*/}/*@*//*#)#*/");
			}
			else
			{
				// With no body, five null placeholders stand in for the five slots listed above.
				builder.Backtrack(1).Append("/*#, null, null, null, null, null#*/)");
			}
			builder.Append(", ").Append(builder.ResolveContext()).Append(")").EndStatement();
		}

		private void  CompileAspx(AspxCodeBuilder builder)
		{
			if (!OperationName.IsExpression())
			{
				// A literal operation name is written as a quoted string, while an expression is
				// evaluated at run time. The trace flag is lower-cased to "true" or "false".
				builder.Append(builder.ResolveContext()).Append(".Call(\"").Append(OperationName.Evaluate(null)).Append(("\", " + trace).ToLower()).Append(")").EndStatement();
			}
			else
			{
				builder.Append(builder.ResolveContext()).Append(".Call(").Append(builder.ResolveContext()).Append("Eval(").Append(OperationName.ToString()).Append(("), " + trace).ToLower()).Append(")").EndStatement();
			}
		}

		private void  CompileJsp(JspCodeBuilder builder)
		{
			if (!OperationName.IsExpression())
			{
				// Same output as the ASPX form, using lower-case call and eval names.
				builder.Append(builder.ResolveContext()).Append(".call(\"").Append(OperationName.Evaluate(null)).Append(("\", " + trace).ToLower()).Append(")").EndStatement();
			}
			else
			{
				builder.Append(builder.ResolveContext()).Append(".call(").Append(builder.ResolveContext()).Append("eval(").Append(OperationName.ToString()).Append(("), " + trace).ToLower()).Append(")").EndStatement();
			}
		}

		/// <summary>
		/// Registers the keyword under one plain name and three prefixed names; the constructor
		/// resolves this instance's own name through it.
		/// </summary>
		internal static KeywordDefinition Definition = new KeywordDefinition("call", "mirorel:call", "api:call", "arc:call", new string[0]);
	}
}
