/*
 * Runs the push keyword. It picks an item, which is the one named by the item attribute or else
 * the header item. It optionally marks that item for CDATA description and passes it to
 * rsc.CallTopCallback. When the meta attribute names an existing item, SetMeta is applied around
 * the callback and PopOutputItem follows it. Serialize emits a generated call that carries the
 * attribute templates, plus an execChildren body built from each child node's own Serialize.
 */
namespace SqlFunctions {
	using System;
	

	internal sealed class PushKeyword : IDataBinding {
		private FormatTemplate isSent, isDesc, isMeta, isEncodeFeed, isTitle;
		
		/// <summary>
		/// Written on every run, so it holds the item pushed most recently.
		/// </summary>
		private MirorelItem buff;
		private ScriptNode parent;
		private string strName = null;
		
		public PushKeyword(ScriptNode parentElement){
			parent = parentElement;
			strName= Keyword.QualifiedName(parentElement);
			
			IObjectHolder iter=parent.bzh.CreateIterator();
			while(iter.IsDirty()){
				TagAttribute item=(TagAttribute)iter.GetObject();
				string attrName=item.J();
				string strValue=item.y();
				
				// item and title are tested with StringSlicer.t. desc, meta and encod are prefixes
				// of the lower-cased name, so description= or metadata= also match. Anything else
				// fails the parse.
				if(StringSlicer.t(attrName,"item")){ 
					isSent = new FormatTemplate(strValue,parent);
					continue;
				}
				if(StringSlicer.t(attrName,"title")){ 
					isTitle = new FormatTemplate(strValue,parent);
					continue;
				}
				if(attrName.ToLower().StartsWith("desc")){
					isDesc = new FormatTemplate(strValue,parent);
					continue;
				}
				if(attrName.ToLower().StartsWith("meta")){
					isMeta = new FormatTemplate(strValue,parent);
					continue;
				}
				if(attrName.ToLower().StartsWith("encod")){
					isEncodeFeed = new FormatTemplate(strValue,parent);
					continue;
				}
				throw new ParseFailure(GetKeywordName(), "Unknown attribute " + attrName + ".", parent);
			}
		}
		
		public void Execute2(RequestContext rsc){
			rsc.SetDepth(parent.I);
			rsc.NotifyBegin(this);
			
			try{
				Run(this, rsc);
			}catch(DetailedException x){
				rsc.ReportError(this, x);
				throw;
			}finally{
				rsc.NotifyEnd((IDataBinding)this);
			}
		}
		
		public static void Run(PushKeyword mirorelPush, RequestContext rsc) {
			bool encodeFeed = false;

			// Only "cdata", in any case, turns marking on; the template is evaluated on every run.
			if (mirorelPush.isEncodeFeed != null &&
			    mirorelPush.isEncodeFeed.Evaluate(rsc).ToLower().Equals("cdata")) {
				encodeFeed = true;
			}
			
			if(mirorelPush.isSent!=null) {
				mirorelPush.buff=rsc.TryGetItem(mirorelPush.isSent.Evaluate(rsc));
				// The item template is evaluated a second time only to build the error message.
				if(mirorelPush.buff==null) throw new ParseFailure(mirorelPush.GetKeywordName(),"No such item "+mirorelPush.isSent.Evaluate(rsc),mirorelPush.parent);
				// With rsc.bol.bin set and neither FeatureFlags.V(40) nor V(41), a clone is pushed
				// and the named item's attributes are cleared.
				if (rsc.bol.bin == true && !FeatureFlags.V(40) && !FeatureFlags.V(41)) {
					MirorelItem dupbuff = MirorelItem.CloneShallow(mirorelPush.buff, true);
					mirorelPush.buff.ClearAttr("*");
					mirorelPush.buff = dupbuff;
				}
				
			}else{
				mirorelPush.buff=rsc.GetHeaderItem();
			}
			
			if (encodeFeed) {
				// Set on whichever item is pushed, including the header item.
				mirorelPush.buff.SetAttribute("_cdata_description", "true");
			}
			
			// A meta name that matches no item is ignored rather than failing.
			MirorelItem prevsetup = null;
			if(mirorelPush.isMeta!=null){
				prevsetup = rsc.TryGetItem(mirorelPush.isMeta.Evaluate(rsc));
			}
			
			if (prevsetup != null){
				rsc.SetMeta(prevsetup);
			}

			// PopOutputItem runs only when SetMeta was called, even if the callback throws.
			try {
				rsc.CallTopCallback(mirorelPush.buff);
			} finally {
				if (prevsetup != null) {
					rsc.PopOutputItem();
				}
			}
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
			src.Write("MIRORELPushKeyWord.Exec(");
			src.WriteConstructorCall("MIRORELPushKeyWord", new object[] { GetKeywordName(), isSent, this.isTitle, isDesc, isMeta, isEncodeFeed });
			
			// With child nodes, the call is reopened after Backtrack(1) and given an execChildren
			// body between NewContextName and ReleaseContextName. Children whose bzn is null are
			// skipped. With no children, a null marker closes the call.
			ObjectList ifseq=parent.L();
			if (ifseq.GetCount() > 0) {
				src.Backtrack(1).Write("/*@*/) {/*@*/").NewLine().Indent();
				src.Write("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").Write(src.NewContextName()).Write(") throws MIRORELException {").NewLine().Indent();
				IObjectHolder ie=ifseq.CreateIterator();
				
				while (ie.IsDirty()) {
					ScriptNode c_item=(ScriptNode)ie.GetObject();
					IDataBinding src_cnode=(IDataBinding)c_item.bzn;
					if(src_cnode!=null)
						src_cnode.Serialize(src);
				}
				src.Outdent().Write("}").NewLine();
				src.ReleaseContextName();
				src.Outdent().Write("/*@*/}/*@*//*#)#*/");
			} else {
				src.Backtrack(1).Write("/*#, null#*/)");
			}
			src.Write(", ");
			src.WriteContext().Write(")").EndStatement();
		}
		
		// MIROREL Script tag descriptor:
		internal static KeywordScope Keyword = new KeywordScope("push", "mirorel:push", "api:push", "arc:push", new string[0]);
	}
}
