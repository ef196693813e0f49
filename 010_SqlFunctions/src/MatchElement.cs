/*
 * Runs child elements only when an evaluated value matches a pattern by exact equality, wildcard
 * glob or regular expression. The constructor fixes the comparison kind, and Visit runs the
 * children when IsMatch succeeds and otherwise runs the else block set by SetElseBranch. That
 * block is stored among the children, so both Visit and the code generator skip it when they walk
 * them.
 */
using System;
using System.Text.RegularExpressions;

namespace SqlFunctions
{
	sealed class MatchElement : IDocumentVisitor, IExpressionVisitor
	{
		private const int EXACT = 0;
		private const int GLOB = 1;
		private const int REGEX = 2;

		private AttributeValue pattern;
		private AttributeValue value;
		private ElementNode grammar;
		private IDocumentVisitor block = null;
		private Regex rpattern;

		private string text = null;

		private int type = 0;

		public MatchElement(ElementNode ns) 
		{
			grammar = ns;
			text = MatchDescriptor.ResolveName(ns);
			block = null;

			// Process the XML attributes
			string passedType = "exact";
			IValueSource attributes = grammar.Attributes.Iterator();
			while (attributes.HasNext()) 
			{
				AttributeNode attribute = (AttributeNode) attributes.Next();
				string name = attribute.GetName(); 
				string val = attribute.GetValue();
				if (StringUtil2.AreEqual(name, "pattern")) 
				{
					pattern = new AttributeValue(val, grammar);
					continue;
				}
				if (StringUtil2.AreEqual(name, "type")) 
				{
					passedType = val;
					continue;
				}
				if (StringUtil2.AreEqual(name, "value")) 
				{
					value = new AttributeValue(val, grammar);
					continue;
				}
				throw new ScriptException(GetName(), "Unknown attribute " + name + ".", grammar);            
			}
			if (value == null || pattern == null) 
			{
				throw new ScriptException(GetName(), "The attribute 'value' & 'pattern' must be specified for a " + GetName() + ".", grammar);
			}

			// The type defaults to exact when the attribute is absent; only these three words are
			// accepted, compared case-sensitively.
			if (passedType.Equals("exact")) 
			{
				type = EXACT;
			} 
			else if (passedType.Equals("glob")) 
			{
				type = GLOB;
			} 
			else if (passedType.Equals("regex")) 
			{
				type = REGEX;
			} 
			else 
			{
				throw new ScriptException(GetName(), "The attribute 'type' can only be 'exact', 'glob' or 'regex'.", grammar);
			}
		}

		/// <summary>
		/// On a match, each child visitor except the else block runs in order; on a mismatch only
		/// the else block runs, if one was set. A LogException is reported and rethrown, and the
		/// pushed entry is popped in every case.
		/// </summary>
		public void Visit(RequestContext context)
		{
			context.PushScope(grammar.Scope);
			context.Push(this);
			try 
			{
				if (IsMatch(this, context)) 
				{
					IValueSource s = grammar.GetChildren().Iterator();
					while (s.HasNext()) 
					{
						ElementNode e = (ElementNode) s.Next();
						IDocumentVisitor ae = (IDocumentVisitor) e.Data;
						if (ae != null && ae != block) 
						{
							ae.Visit(context);
						}
					}
				} 
				else if (block != null) 
				{
					block.Visit(context);
				}
			}          
			catch (LogException e) 
			{ 
				context.OnException(this, e);
				throw; // just rethrow if it propagates up
			} 
			finally 
			{
				context.Pop(this);
			}
		}
        
		public static bool IsMatch(MatchElement mirorel, RequestContext context)
		{
			// Match the item from the match expression
			bool result = false;
			// Both expressions are evaluated on every call, so their current values in the context
			// decide the result.
			string itemValue = mirorel.value.Evaluate(context);
			string patternValue = mirorel.pattern.Evaluate(context);
			switch (mirorel.type) 
			{
				case EXACT:
					if (patternValue.Equals(itemValue)) 
					{
						result = true;
					}
					break;
				case GLOB:
					if (WildcardMatcher.MatchPattern(itemValue, patternValue)) 
					{
						result = true;
					}
					break;
				case REGEX:
					// The compiled Regex is cached and rebuilt only when the pattern expression is
					// dynamic. Match succeeds on a match anywhere in the value, so 'ab' matches
					// 'xaby' unless the pattern is anchored with ^ and $.
					if (mirorel.rpattern == null || mirorel.pattern.IsDynamic()) 
					{
						mirorel.rpattern = new Regex(patternValue);
					}
					Match m = mirorel.rpattern.Match(itemValue);
					if (m.Success) 
					{
						result = true;
					}
					break;
			}
			return result;
		}

		public void SetElseBranch(ElementNode child)
		{
			// Only a ScriptBlock is accepted; it is added as a child, which is why the child walks
			// compare each entry against block to skip it.
			if (child.Data is ScriptBlock) 
			{
				grammar.AddChild(child);
				block = (ScriptBlock) child.Data;
			}
		}

		public string GetName()
		{
			string result = text; 
			return result;
		}

		public void Compile(CodeBuilder c) 
		{
			if (c is DefaultCodeBuilder)
			{
				genExec((DefaultCodeBuilder) c); 
			} 
			else 
			{
				c.NotSupported(GetName());
			}
		}

		/// <summary>
		/// Emits an if statement around a MIRORELMatchKeyWord.Exec call and compiles the children
		/// other than the else block into its body, adding an else part when a block is set.
		/// </summary>
		private void genExec(DefaultCodeBuilder c)
		{
			if (grammar != null) 
			{
				c.AppendRaw(grammar).NewLine();
			}
			c.Append("if (MIRORELMatchKeyWord.Exec(");
			c.AppendInvocation("MIRORELMatchKeyWord", new object[] { GetName(), pattern, type, value }).Append(", ");
			c.AppendContext().Append(")) {").NewLine().Indent();
			IValueSource s = grammar.GetChildren().Iterator();
			while (s.HasNext()) 
			{
				ElementNode e = (ElementNode) s.Next();
				IDocumentVisitor ae = (IDocumentVisitor) e.Data;
				if (ae != null && ae != block) 
				{
					ae.Compile(c);
				}
			}
			if (block != null) 
			{
				c.Outdent().Append("} else {").NewLine().Indent();
				block.Compile(c);
			}
			c.Outdent().Append("}").NewLine();
		}

		internal static KeywordDefinition MatchDescriptor = new KeywordDefinition("match", "mirorel:match", "api:match", "arc:match", new string[0]);
	}
}
