/*
 * Runs another script inside a fresh child context and decides where its output goes. The script
 * comes from a template path or from inline templatedata. The constructor reads the attributes,
 * and Visit collects catch and finally children at parse time. At run time, Render loads the
 * script, builds the child context with shared and input items, and attaches it. It then places
 * any buffered output, hands errors to the catches and always runs the finally part. Serialize
 * emits an equivalent generated call with execCatches and execFinally bodies.
 */
namespace SqlFunctions {
	using System;
	using System.IO;

	internal sealed class RenderKeyword : IDataBinding, IQueryVisitor, IEventListener {
		
		private ScriptNode parent;
		private FormatTemplate isData = null;
		private FormatTemplate isInputTemplateDataARGs,
		    isOutputItemContentLocalNames, isToItemNames,
		    isSaveAsItemName;
		private FormatTemplate isUri = null;
		private string strName = null;
		private string isOnError = null;
		
		/// <summary>
		/// Set by Visit; a second finally child fails the parse.
		/// </summary>
		internal FinallyElement finallyBlock = null;
		/// <summary>
		/// Catch keywords in document order, as Visit meets them; HandleError tries them in that
		/// order.
		/// </summary>
		private ObjectList catches = new ObjectList();
		/// <summary>
		/// Message recorded by Visit when a child other than catch or finally is found.
		/// </summary>
		private string assertMsg=null;
		/// <summary>
		/// Holds the error to rethrow after the finally part runs; it is cleared before the rethrow
		/// so it never carries into the next render.
		/// </summary>
		private DetailedException savedException = null;
		/// <summary>
		/// Passed to MelmeTroUtils.ParseQueryInto with the template path and added as a child of
		/// the child context's _input item.
		/// </summary>
		private MirorelItem inputItem = new MirorelItem("mirorel:render input item");
		private string baseDir = "";
		private bool bRunLocal = true;
		/// <summary>
		/// When non-null, setupCB and execCAPI replace the finally block and the catch list in
		/// RunFinally and HandleError.
		/// </summary>
		private RowHandler setupCB = null;
		private RowPredicate execCAPI = null;
		
		public RenderKeyword(ScriptNode parentElement) {
			parent = parentElement;
			strName = Keyword.QualifiedName(parentElement);
			
			baseDir = parent.bzo.cap;
			
			catches = new ObjectList();
			IObjectHolder iter=parentElement.bzh.CreateIterator();
			while(iter.IsDirty()){
				TagAttribute item=(TagAttribute)iter.GetObject();
				string attrName=item.J();
				string strValue=item.y();
				
				// templatedata is tested before the lower-cased "template" prefix, which would
				// also match it. runlocal is a case-sensitive prefix test and is true only for
				// "true" or "1" in any case.
				if(StringSlicer.t(attrName,"templatedata")){ 
					isData = new FormatTemplate(strValue,parent);
				}else if(StringSlicer.t(attrName,"in") || StringSlicer.t(attrName,"input")){
					isInputTemplateDataARGs = new FormatTemplate(strValue, parent);
				}else if(StringSlicer.t(attrName,"out") || StringSlicer.t(attrName,"output")){
					isOutputItemContentLocalNames = new FormatTemplate(strValue,parent);
				}else if(StringSlicer.t(attrName,"to")){ 
					isToItemNames = new FormatTemplate(strValue,parent);
				}else if(StringSlicer.t(attrName,"saveas")){ 
					isSaveAsItemName = new FormatTemplate(strValue,parent);
				}else if(attrName.StartsWith("runlocal")){ 
					bRunLocal = strValue.ToLower().Equals("true") || strValue.ToLower().Equals("1");
				}else if(StringSlicer.t(attrName,"onerror")){ 
					isOnError=strValue;
				}else if(attrName.ToLower().StartsWith("template")){
					isUri = new FormatTemplate(strValue, parent);
				} else {
					throw new ParseFailure(GetKeywordName(), "Unknown keyword parameter " + attrName + ".", parent);
				}
			}
			
			// One of template or templatedata is required; when both are given, templatedata wins
			// in getTemplateIsATemplate.
			if(this.isUri == null && isData==null) {
				throw new ParseFailure(GetKeywordName(), "The parameter template must be specified.", parent);
			}
			
			if(assertMsg!=null){
				throw new ParseFailure(GetKeywordName(),"" + assertMsg,parent);
			}
		}
		
		public void Execute2(RequestContext rsc) {
			rsc.SetDepth(this.parent.I);
			rsc.NotifyBegin(this);
			
			try {
				Render(this, rsc);
			} catch (DetailedException rse) {
				rsc.ReportError(this, rse);
				throw;
			} finally {
				rsc.NotifyEnd((IDataBinding)this);
			}
		}
		
		public static void Render(RenderKeyword mirorelRender, RequestContext parentrsc) {
			RequestContext rsc = parentrsc, rsc2 = null;
			
			StreamWrapper outstream = null;
			
			try {
				IMetaProvider tplfile=mirorelRender.getTemplateIsATemplate(parentrsc);
				// A value of parentrsc.bol.g.V() above 200 is reported as circular script
				// references and stops the render.
				if (parentrsc.bol.g.V() > 200) {
					throw new ParseFailure(mirorelRender.GetKeywordName(), "Unable to render template because scripts circular references.", mirorelRender.parent);
				}
				// saveas writes to a file resolved against baseDir. Otherwise the output is
				// buffered whenever there is a to target or onerror is "clear", else it goes
				// straight to the parent's input source. With onerror="clear", output buffered
				// before an error is never written, because the write follows Attach.
				if(mirorelRender.isSaveAsItemName != null) {
					string basedirCA = mirorelRender.baseDir;
					string basedir = MelmeTroUtils.ResolvePathWithBase(parentrsc, basedirCA, mirorelRender.isSaveAsItemName.Evaluate(parentrsc));
					try {
						// A missing path becomes a ParseFailure carrying the file error's message.
						outstream = new OutputStream(basedir);
					} catch (System.IO.FileNotFoundException fe) {
						throw new ParseFailure(mirorelRender.GetKeywordName(), "Unable to render template because: "
						           + fe.Message + ".", mirorelRender.parent);
					}
					rsc2 = parentrsc.CloneFresh(mirorelRender, null, outstream);
				}else{
					if (mirorelRender.isToItemNames == null && (
							mirorelRender.isOnError == null
							|| !Utilities.EqualsInvariant(mirorelRender.isOnError, "clear")
					)) {
						rsc2 = parentrsc.CloneFresh(mirorelRender, null, parentrsc.GetInputSource());
					} else {
						outstream = new ByteBuffer();
						rsc2 = parentrsc.CloneFresh(mirorelRender, null, outstream);
					}
				}
				
				// Assigned before the loop because the loop counts names from rsc2.bol.J.
				rsc2.bol = parentrsc.bol;
				rsc2.boj = parentrsc.boj;
				
				// Each listed name whose value from rsc.items.p is non-null is passed to
				// rsc2.items.y under the same name; other names are skipped.
				for (int i = 0; i < rsc2.bol.J.GetCount(); i++) {
					string name = (string)rsc.bol.J.GetItem(i);
					if (rsc.items.p(name) != null) {
						rsc2.items.y(name, rsc.items.p(name));
					}
				}
				// _input gets inputItem plus every item named by the in attribute. Names are
				// lower-cased before lookup, so B is looked up as b, and any name not found fails.
				MirorelItem templateData = rsc2.GetOrAddItem("_input");
				templateData.AddChild(mirorelRender.inputItem);
				if (mirorelRender.isInputTemplateDataARGs != null) {
					ObjectList matchItems = MelmeTroUtils.SplitTrimmed(
						Utilities.ToLowerInvariantCulture(mirorelRender.isInputTemplateDataARGs.Evaluate(parentrsc))
						, null
					);
					for (int i = 0; i < matchItems.GetCount(); i++) {
						MirorelItem tplDataItem = parentrsc.TryGetItem((string)matchItems.GetAt(i));
						if (tplDataItem == null) {
							throw new ParseFailure(mirorelRender.GetKeywordName(), "Item " + (string)matchItems.GetAt(i) +
							           " used as an input item does not exist.",
							           mirorelRender.parent);
						}
						templateData.AddChild(tplDataItem);
					}
				}
				// Each out name is fetched or created in the parent and placed in the child's
				// items under the item's Name.
				if (mirorelRender.isOutputItemContentLocalNames != null) {
					ObjectList outitemlocalnames=
						MelmeTroUtils.SplitTrimmed(
							Utilities.ToLowerInvariantCulture(mirorelRender.isOutputItemContentLocalNames.Evaluate(parentrsc))
							, null
					);
					for (int i = 0; i < outitemlocalnames.GetCount(); i++) {
						MirorelItem item = parentrsc.GetOrCreateItem((string)outitemlocalnames.GetAt(i));
						rsc2.items.y(item.Name,item);
					}
				}

				// A is called with the template's meta before attaching, and x is called in the
				// finally below, so each A is followed by x even on error.
				parentrsc.bol.g.A(tplfile.GetMeta());
				
				// A break outside a loop just ends the template without an error.
				try {
					tplfile.Attach(rsc2);
					// Only buffered output is placed here, and null or empty data is ignored.
					if (outstream is ByteBuffer) {
						byte[] data = ((ByteBuffer)outstream).h();
						try {
							if (data != null && data.Length > 0) {
								if (mirorelRender.isToItemNames == null) {
									parentrsc.GetInputSource().Write(data);
								} else {
									string targetName = mirorelRender.isToItemNames.Evaluate(parentrsc);
								
									// A dot after the first character splits the to value into
									// item and attribute. "res.body" sets attribute body on item
									// res, which is created if missing. "body" or ".body" sets
									// that name on the header item.
									int sepa = targetName.IndexOf('.');
									MirorelItem target = null;
									if (sepa > 0) {
										target = parentrsc.GetOrCreateItem(StringSlicer.g(targetName, 0, sepa));
										targetName = StringSlicer.c(targetName, sepa + 1);
									} else {
										target = parentrsc.GetHeaderItem();
									}
									
									target.SetAttr(targetName, Utf8Encoder.xU(data));
								}
							}
						} catch (System.Exception se) {
							throw new ParseFailure(mirorelRender.GetKeywordName(), "" + ExceptionFormatter.L(se), mirorelRender.parent);
						}
					}
				} catch(BreakOutsideLoopException) {
				} catch (DetailedException rse) {
					// If no catch takes the error, it is saved. If a catch itself throws, that
					// exception is saved instead. A caught error leaves savedException unset.
					bool flag=false;
					try {
						flag = mirorelRender.HandleError(rse, parentrsc);
					} catch (DetailedException rseEx) {
						mirorelRender.savedException = rseEx;
						flag = true;
					}
					
					if (!flag) {
						mirorelRender.savedException = rse;
					}
				} finally {
					parentrsc.bol.g.x();
					
					// RunFinally runs on every path. When an error is saved, it is thrown from the
					// inner finally and replaces any exception from RunFinally.
					try {
						mirorelRender.RunFinally(parentrsc);
					} finally {
						if (mirorelRender.savedException != null) {
							DetailedException savedEx=mirorelRender.savedException;
							mirorelRender.savedException=null;
							throw savedEx;
						}
					}
				}
			} finally {
				// outstream is null when output went straight to the input source. An IOException
				// while closing is ignored.
				if (outstream != null) {
					try { outstream.Close(); }
					catch (System.IO.IOException) { }
				}
			}
		}
		
		protected internal void RunFinally(RequestContext src) {
			if (setupCB != null) {
				setupCB(src);
			} else if (finallyBlock != null) {
				finallyBlock.Execute2(src);
			}
		}
		
		protected internal bool HandleError(DetailedException e, RequestContext src) {
			if (execCAPI != null) {
				return execCAPI(e, src);
			}
			int i;
			// Each catch gets the error and runs in turn; the first that reports IsCaught ends the
			// search with true, and false means none took it.
			for (i = 0; i < catches.GetCount(); i++) {
				CatchKeyword catchsubtag = (CatchKeyword)catches.GetAt(i);
				catchsubtag.SetError(e);
				catchsubtag.Execute2(src);
				if (catchsubtag.IsCaught()) {
					/* Executed one of catch section, break the loop */
					return true;
				}
			}
			return false;
		}
		
		private IMetaProvider getTemplateIsATemplate(RequestContext rsc) {
			IMetaProvider ret = null;
			// Inline templatedata is parsed from its evaluated text relative to baseDir.
			if (this.isData != null) {
				string templatedata = this.isData.Evaluate(rsc);
				ret = new ScriptParser((string)null);
				((ScriptParser)ret).ParseScript(baseDir, null, templatedata, null, null);
			} else {
				string bdir = baseDir;
				string strtplfile = this.isUri.Evaluate(rsc);
				
				bool bForceCompiled = false;
				if (strtplfile.StartsWith("template://")) {
					bForceCompiled = true;
					strtplfile = StringSlicer.c(strtplfile, "template://".Length);
				}
				if (strtplfile.StartsWith("compiled://")) {
					strtplfile = StringSlicer.c(strtplfile, "compiled://".Length);
				}
				
				strtplfile = MelmeTroUtils.ParseQueryInto(strtplfile, inputItem);
				if (!bForceCompiled && strtplfile != null && strtplfile.EndsWith(".xlsx")) {
					bForceCompiled = true;
				}
				
				// A path containing ~ goes through ResolvePath; any other path is resolved against
				// baseDir.
				if (strtplfile.IndexOf('~') != -1) {
					strtplfile = MelmeTroUtils.ResolvePath(rsc, strtplfile);
				} else if (bdir != null) {
					strtplfile = MelmeTroUtils.ResolvePathWithBase(rsc, bdir, strtplfile);
				}
				string cfn = bdir;
				// With runlocal false, the working directory becomes the template's own directory
				// instead of baseDir.
				if (!this.bRunLocal) {
					cfn = MelmeTroUtils.GetDirectoryPath(strtplfile);
				}
				if (bForceCompiled) {
					ret = new RichTemplate(strtplfile, cfn);
					((RichTemplate)ret).Release();
				} else {
					// Loading order is OpenResource (unless FeatureFlags.V(1) is true), then
					// TryGetItem, then OpenResource again, and finally a fresh ScriptParser parse
					// of the file.
					if (!FeatureFlags.V(1)) {
						ret = MelmeTroUtils.OpenResource(rsc, strtplfile, cfn);
					}
					if (ret == null) {
						ret = MelmeTroUtils.TryGetItem(rsc, strtplfile, cfn, strtplfile);
					}
					if (ret == null) {
						ret = MelmeTroUtils.OpenResource(rsc, strtplfile, cfn);
					}
					if (ret == null) {
						ScriptParser actRet = new ScriptParser(strtplfile, cfn);
						actRet.Parse();
						ret = actRet;
					}
				}
			}

			return ret;
		}
		
		public void Visit(ScriptNode subitem) {
			
			// catch and finally children are passed to parent.g and stored; any other child only
			// records assertMsg.
			if (subitem.bzn is CatchKeyword) {
				parent.g(subitem);
				catches.AddItem(subitem.bzn);
			} else if(subitem.bzn is FinallyElement) {
				if (finallyBlock == null) {
					finallyBlock = (FinallyElement)subitem.bzn;
				} else {
					throw new ParseFailure(KeywordScope.Qualify(GetKeywordName(), "script"), KeywordScope.Qualify(GetKeywordName(), "finally") + " can not be repeated within a "
							+ KeywordScope.Qualify(GetKeywordName(), "script") + " section.", parent);
				}
				parent.g(subitem);
			} else {
				assertMsg = "Only " + KeywordScope.Qualify(GetKeywordName(), "catch") +
				" or " + KeywordScope.Qualify(GetKeywordName(), "finally") + " may be used within "
				+ GetKeywordName() + ".";
			}
		}
		
		public void HandleChange(RequestContext rsc, MirorelItem di) {
		}

		public string GetKeywordName() {
			return strName;
		}

		public void Serialize(CodeBuilder src) {
			if (src is DefaultCodeBuilder) {
				_doMIRORELClassify((DefaultCodeBuilder)src);
			} else {
				src.Unsupported(GetKeywordName());
			}
		}
		
		private void _doMIRORELClassify(DefaultCodeBuilder src) {
			if (parent != null) {
				src.WriteSource(parent).NewLine();
			}
			src.Write("MIRORELRenderKeyWord.Exec(");
			// The last constructor argument is the literal text getWorkingDirectory().
			src.WriteConstructorCall("MIRORELRenderKeyWord", new object[] { GetKeywordName(), isUri, isData, isInputTemplateDataARGs, isOutputItemContentLocalNames,
			   isToItemNames, isSaveAsItemName,
			   isOnError, bRunLocal,
			   "getWorkingDirectory()" });
			
			// With a catch or finally, the call is reopened after Backtrack(1) and given
			// execCatches and/or execFinally bodies, and a missing body becomes a null marker.
			// execCatches declares caughtEx, emits each catch and returns caughtEx; its reserved
			// names are released afterwards. With neither, two null markers close the call.
			if (this.finallyBlock != null || (catches.GetCount() > 0)) {
				src.Backtrack(1).Write("/*@*/) {/*@*/").NewLine().Indent();
				if (catches.GetCount() > 0) {
					src.Write("/*@*/protected boolean execCatches/*@*//*#, delegate#*/(MIRORELException " + src.NextName("exr") +
						", MIRORELIntContext ").Write(src.NewContextName()).Write(") throws MIRORELException {").NewLine().Indent();
					src.Write("boolean ").Write(src.NextName("caughtEx")).Write(" = false").EndStatement();
					for (int i = 0; i < catches.GetCount(); i++) {
						CatchKeyword catchStatement = (CatchKeyword)catches.GetAt(i);
						catchStatement.Serialize(src);
					}
					src.Write("return ").Write(src.CurrentName("caughtEx")).EndStatement();
					src.Outdent().Write("}").NewLine();
					src.ReleaseName("caughtEx");
					src.ReleaseName("exr");
					src.ReleaseContextName();
				} else {
					src.Write("/*#, null#*/");
				}
				
				if (finallyBlock != null) {
					src.Write("/*@*/protected void execFinally/*@*//*#, delegate#*/(MIRORELIntContext ").Write(src.NewContextName()).Write(") throws MIRORELException {").NewLine().Indent();
					finallyBlock.Serialize(src);
					src.Outdent().Write("}").NewLine();
					src.ReleaseContextName();
				} else {
					src.Write("/*#, null#*/");
				}
				src.Outdent().Write("/*@*/}/*@*//*#)#*/");
			} else {
				src.Backtrack(1).Write("/*#, null, null#*/)");
			}
			src.Write(", ");
			src.WriteContext().Write(")").EndStatement();
		}
		
		// MIROREL Script tag descriptor:
		internal static KeywordScope Keyword = new KeywordScope("render", "mirorel:render", "api:render", "arc:render", new string[0]);
	}
}
