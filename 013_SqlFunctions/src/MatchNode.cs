/*
 * Runs its child commands only when an evaluated value matches a pattern, and otherwise runs an
 * attached else block. IsMatch compares the two evaluated templates exactly, by wildcard or by
 * regular expression. Visit attaches an ElseBlock child, so it must run before Execute2 or
 * Serialize for the else branch to exist. Serialize writes the same logic as an if/else code
 * block.
 */
using System;
using System.Text.RegularExpressions;

namespace SqlFunctions
{
	internal sealed class MatchNode : IDataBinding, IQueryVisitor
	{
		private FormatTemplate pt;
		private FormatTemplate val;
		private ScriptNode node;
		private String tag = null;
		private IDataBinding elt = null;

		private int matchType = 0;
		private Regex re;

		public MatchNode(ScriptNode e)
		{
			node = e;
			tag = Descriptor.QualifiedName(e);

			elt = null;

			String match = "exact";

			for (IObjectHolder cur = node.bzh.CreateIterator(); cur.IsDirty() ;)
			{
				TagAttribute attr = (TagAttribute) cur.GetObject();

				String name = attr.J();
				String value = attr.y ();

				if (MWW.t(name, "pattern"))
					this.pt = new FormatTemplate(value, node);
				else if (MWW.t(name, "type"))
					match = value;
				else if (MWW.t(name, "value"))
					val = new FormatTemplate(value, node);
				else throw new ParseFailure(this.GetKeywordName(), "Unknown attribute " + name + ".", node);
			}

			if (val == null || this.pt == null)
				throw new ParseFailure(this.GetKeywordName(),
				              "The attribute 'value' & 'pattern' must be specified for a " +
				              this.GetKeywordName() + ".", node);
			// The type defaults to exact. Its case-sensitive check comes after the check for
			// required attributes, so missing attributes are reported first.
			if (match.Equals("exact"))
				matchType = Match_EXACT;
			else if (match.Equals("glob"))
				matchType = Match_GLOB;
			else if (match.Equals("regex"))
				matchType = Match_REGEXP;
			else throw new ParseFailure(this.GetKeywordName(),
			                   "The attribute 'type' can only be 'exact', 'glob' or 'regex'.", node);
		}

		public void Execute2(RequestContext ctx)
		{
			ctx.SetDepth(node.I);
			ctx.NotifyBegin(this);

			try
			{
				if (MatchNode.IsMatch(this, ctx))
				{
					ObjectList elts = node.L();
					for (IObjectHolder cur = elts.CreateIterator();
					     cur.IsDirty();
					     )
					{
						ScriptNode cmd = (ScriptNode) cur.GetObject();
						IDataBinding cmdElt = (IDataBinding) cmd.bzn;
						// Children without a binding are skipped, and the rest run in list order.
						if (cmdElt != null)
							cmdElt.Execute2(ctx);
					}
				}
				else if (elt != null)
					elt.Execute2(ctx);
			}
			catch (DetailedException _ex)
			{
				ctx.ReportError(this, _ex);
				throw;
			}
			finally
			{
				ctx.NotifyEnd (this);
			}
		}

		public static bool IsMatch (MatchNode element, RequestContext ctx)
		{
			bool ret = false;

			String value = element.val.Evaluate(ctx);
			String pattern = element.pt.Evaluate(ctx);

			switch (element.matchType)
			{
				case Match_EXACT:
					// String.Equals compares ordinally, so the match is case-sensitive.
					if (pattern.Equals(value))
						ret = true;
					break;
				case Match_GLOB:
					if (WildcardMatcher.IsMatch(value, pattern))
						ret = true;
					break;
				case Match_REGEXP:
					// The compiled Regex is kept on the instance and rebuilt only when the pattern
					// template is formatted. An invalid pattern throws from the Regex constructor.
					if (element.re == null || element.pt.IsFormatted())
						element.re = new Regex(pattern);
					// Match succeeds on a hit anywhere in the value, so the pattern "ab" matches
					// "xaby" unless the pattern is anchored.
					Match m = element.re.Match(value);
					if (m.Success)
						ret = true;
					break;
			}

			return ret;
		}

		public void Visit(ScriptNode e)
		{
			if (e.bzn is ElseBlock)
			{
				node.g(e);
				// If several else blocks are visited, the last one is kept.
				elt = (ElseBlock) e.bzn;
			}
		}

		public String GetKeywordName()
		{
			String val = this.tag;
			return val;
		}

		public void Serialize(CodeBuilder tw)
		{
			if (tw is DefaultCodeBuilder)
				this.WriteCode((DefaultCodeBuilder) tw);
			else tw.Unsupported(this.GetKeywordName());
		}

		private void WriteCode(DefaultCodeBuilder tw)
		{
			if (node != null)
				tw.WriteSource(this.node).NewLine();

			tw.Write("if (MIRORELMatchKeyWord.Exec(");
			tw.WriteConstructorCall("MIRORELMatchKeyWord", new object[] { this.GetKeywordName(), this.pt, this.matchType, this.val }).Write(", ");
			tw.WriteContext().Write(")) {").NewLine().Indent();

			ObjectList elts = node.L();
			for (IObjectHolder cur = elts.CreateIterator();
			     cur.IsDirty();
			     )
			{
				ScriptNode cmd = (ScriptNode) cur.GetObject();
				IDataBinding cmdElt = (IDataBinding) cmd.bzn;
				if (cmdElt != null)
					cmdElt.Serialize(tw);
			}

			// The else branch is written only when Visit attached a block.
			if (this.elt != null)
			{
				tw.Outdent().Write("} else {").NewLine().Indent();
				this.elt.Serialize(tw);
			}

			tw.Outdent().Write("}").NewLine();
		}

		internal static KeywordScope Descriptor = new KeywordScope(
			"match", "mirorel:match", "api:match", "arc:match", new String[0]);

		// Constants

		private const Int32 Match_EXACT = 0;
		/// <summary>
		/// matchType holds one of these constants, chosen from the type attribute and also passed
		/// to the generated constructor call.
		/// </summary>
		private const Int32 Match_GLOB = 1;
		private const Int32 Match_REGEXP = 2;
	}
}
