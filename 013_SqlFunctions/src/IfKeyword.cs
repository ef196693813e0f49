/*
 * Implements a conditional keyword. The constructor reads its attributes, and Execute2 asks the
 * virtual Evaluate for a result, which by default comes from EvaluateCondition. When the result is
 * true, the children run and an action of break or continue then throws; otherwise the else branch
 * runs, if Visit has attached one. Expression conditions are evaluated without a context and
 * cached in a static LRU cache keyed by the expanded expression text. Serialize writes an
 * equivalent if statement whose header comes from the overridable EmitIfHeader.
 */
using System;

namespace SqlFunctions
{
	internal class IfKeyword : IDataBinding, IQueryVisitor
	{
		internal static KeywordScope IfDescriptor = new KeywordScope("if", "mirorel:if", "api:if", "arc:if", new string[0]);

		/// <summary>
		/// Shared by every instance. Equal expression text after template expansion reuses the
		/// first result, whichever keyword or context produced it.
		/// </summary>
		private static LruCache<string, bool> expressionCache = new LruCache<string, bool>();

		protected internal FormatTemplate attribute = null;

		protected internal string action;

		protected internal IDataBinding elseBranch;

		protected internal FormatTemplate item = null;

		protected internal FormatTemplate value = null;

		protected internal FormatTemplate expression = null;

		protected internal ScriptNode node = null;

		private string caption = null;

		/// <summary>
		/// Defaults to "notnull" and is stored in lower case, so "Equals" becomes "equals".
		/// </summary>
		protected internal string operatorName = "notnull";

		/// <summary>
		/// Used by subclasses such as CheckKeyword. It leaves node null, so the subclass must set
		/// it.
		/// </summary>
		public IfKeyword()
		{
			this.caption = IfKeyword.IfDescriptor.ResolveTarget("");
		}

		public IfKeyword(ScriptNode element)
		{
			this.node = element;
			this.caption = IfKeyword.IfDescriptor.QualifiedName(element);
			this.elseBranch = null;
			IObjectHolder attributes = this.node.bzh.CreateIterator();
			while (attributes.IsDirty())
			{
				TagAttribute tagAttribute = (TagAttribute) attributes.GetObject();
				string name = tagAttribute.J();
				string text = tagAttribute.y();
				if (StringSlicer.t(name, "attr"))
				{
					this.attribute = new FormatTemplate(text, this.node);
				}
				else if (StringSlicer.t(name, "value"))
				{
					this.value = new FormatTemplate(text, this.node);
				}
				else if (StringSlicer.t(name, "action"))
				{
					this.action = text;
				}
				else if (StringSlicer.t(name, "item"))
				{
					this.item = new FormatTemplate(text, this.node);
				}
				else if (StringSlicer.t(name, "operator"))
				{
					this.operatorName = Utilities.ToLowerInvariantCulture(text);
				}
				else if (StringSlicer.t(name, "exp"))
				{
					this.expression = new FormatTemplate(text, this.node);
				}
				else
				{
					throw new ParseFailure(this.caption, "Unknown attribute " + name + ".", this.node);
				}
			}
			// An item attribute alone is not enough; either attr or exp is required.
			if (this.attribute == null && this.expression == null)
			{
				throw new ParseFailure(this.caption, "Attribute 'attr' or 'exp' must be specified for " + this.caption + ".", this.node);
			}
		}

		/// <summary>
		/// The four equality operators are handled first. For lessthan and greaterthan, both sides
		/// are parsed as doubles when possible, so "9" compared with "10" is less. If either parse
		/// throws, CompareTo on the strings decides. Any other operator yields false.
		/// </summary>
		private bool CompareValues(string left, string right)
		{
			bool result = false;
			if (this.operatorName.Equals("equals"))
			{
				return left.Equals(right);
			}
			if (this.operatorName.Equals("equalsignorecase"))
			{
				return StringSlicer.t(left, right);
			}
			if (this.operatorName.Equals("notequals"))
			{
				return !left.Equals(right);
			}
			if (this.operatorName.Equals("notequalsignorecase"))
			{
				return !StringSlicer.t(left, right);
			}
			try
			{
				double leftNumber = double.Parse(left);
				double rightNumber = double.Parse(right);
				if (this.operatorName.Equals("lessthan"))
				{
					if (leftNumber < rightNumber)
					{
						return true;
					}
				}
				else if (this.operatorName.Equals("greaterthan"))
				{
					if (leftNumber > rightNumber)
					{
						return true;
					}
				}
			}
			catch (Exception)
			{
				if (this.operatorName.Equals("lessthan"))
				{
					if (left.CompareTo(right) < 0)
					{
						result = true;
					}
				}
				else if (this.operatorName.Equals("greaterthan"))
				{
					if (left.CompareTo(right) > 0)
					{
						result = true;
					}
				}
			}
			return result;
		}

		public virtual void Execute2(RequestContext context)
		{
			context.SetDepth(this.node.I);
			context.NotifyBegin(this);
			try
			{
				try
				{
					if (this.Evaluate(context))
					{
						ObjectList children = this.node.L();
						IObjectHolder iterator = children.CreateIterator();
						while (iterator.IsDirty())
						{
							ScriptNode child = (ScriptNode) iterator.GetObject();
							IDataBinding binding = (IDataBinding) child.bzn;
							if (binding != null)
							{
								binding.Execute2(context);
							}
						}
						// The action is checked only after all children have run, and only on the
						// true branch.
						if (this.action != null)
						{
							if (StringSlicer.t(this.action, "break"))
							{
								throw new BreakOutsideLoopException(this.node);
							}
							if (StringSlicer.t(this.action, "continue"))
							{
								throw new BreakException(this.node);
							}
						}
					}
					else if (this.elseBranch != null)
					{
						this.elseBranch.Execute2(context);
					}
				}
				catch (DetailedException ex)
				{
					context.ReportError(this, ex);
					throw;
				}
			}
			finally
			{
				context.NotifyEnd(this);
			}
		}

		protected internal virtual bool Evaluate(RequestContext context)
		{
			return IfKeyword.EvaluateCondition(this, context);
		}

		/// <summary>
		/// When exp is set it decides the result alone, and item, attr and value are ignored. Empty
		/// expression text gives false and is not cached.
		/// </summary>
		public static bool EvaluateCondition(IfKeyword condition, RequestContext context)
		{
			bool result = false;
			if (condition.expression != null)
			{
				string text = condition.expression.Evaluate(context);
				if (!Utilities.IsNullOrEmpty(text))
				{
					if (IfKeyword.expressionCache.ContainsKey(text))
					{
						result = IfKeyword.expressionCache.Get(text);
					}
					else
					{
						Expression parsed = null;
						try
						{
							parsed = Expression.ParseTokens(text, 1);
						}
						catch (ParseException ex)
						{
							throw new ParseFailure(condition.GetKeywordName(), "Cannot parse expression: " + text + ". Error: " + Utilities.GetExceptionMessage(ex), condition.node);
						}
						if (parsed != null)
						{
							string evaluated = null;
							try
							{
								evaluated = parsed.EvaluateToString(null);
							}
							catch (ParseException ex)
							{
								throw new ParseFailure(condition.GetKeywordName(), "Failed to eval expression: " + text + ". Error: " + Utilities.GetExceptionMessage(ex), condition.node);
							}
							try
							{
								// When the strict boolean parse throws LocalizedError, any
								// non-empty evaluated string counts as true.
								result = Utilities.ParseBoolStrict(evaluated, false);
							}
							catch (LocalizedError)
							{
								result = !Utilities.IsNullOrEmpty(evaluated);
							}
							IfKeyword.expressionCache.Put(text, result);
						}
					}
				}
				return result;
			}
			MirorelItem target = null;
			string attributeName = null;
			// An attr containing a dot overrides item. For example, "order.total" looks up the
			// item "order" and the attribute "total". Without a dot, the target is item if one is
			// given, or the request item otherwise.
			if (condition.item != null)
			{
				target = context.TryGetItem(condition.item.Evaluate(context));
			}
			if (condition.attribute != null)
			{
				int dot = condition.attribute.Evaluate(context).IndexOf('.');
				if (dot != -1)
				{
					target = context.TryGetItem(condition.attribute.Evaluate(context).Substring(0, dot));
					attributeName = condition.attribute.Evaluate(context).Substring(dot + 1);
				}
				else
				{
					attributeName = condition.attribute.Evaluate(context);
					if (condition.item == null)
					{
						target = context.GetRequestItem();
					}
				}
			}
			// With no target, "null" gives true, while "hasvalue" and "notnull" give false. Every
			// other operator throws.
			if (target == null)
			{
				if (condition.operatorName.Equals("null"))
				{
					result = true;
				}
				else if (condition.operatorName.Equals("hasvalue"))
				{
					result = false;
				}
				else if (!condition.operatorName.Equals("notnull"))
				{
					string subject = "";
					if (condition.item != null)
					{
						subject = "Item " + condition.item.Evaluate(context);
					}
					else if (condition.attribute != null)
					{
						subject = "Attribute " + condition.attribute.Evaluate(context);
					}
					throw new ParseFailure(condition.GetKeywordName(), subject + " does not exist, only null and notnull operators can be evaluated.", condition.node);
				}
				return result;
			}
			if (attributeName != null)
			{
				string actual = null;
				int count = target.CountAttr(attributeName);
				string expected = (condition.value != null) ? condition.value.Evaluate(context) : null;
				// Whenever the attribute exists and a value is given, CompareValues decides for
				// any operator. For example, "notnull" together with a value returns false.
				if (count > 0 && expected != null)
				{
					actual = target.GetAttribute(attributeName);
					result = condition.CompareValues(actual, expected);
				}
				else if (condition.operatorName.Equals("null"))
				{
					if (count == 0)
					{
						result = true;
					}
				}
				else if (condition.operatorName.Equals("notnull"))
				{
					if (count > 0)
					{
						result = true;
					}
				}
				else if (condition.operatorName.Equals("hasvalue"))
				{
					actual = target.GetAttribute(attributeName);
					if (actual != null && !actual.Equals(""))
					{
						result = true;
					}
				}
				else
				{
					// This is reached with an operator other than null, notnull and hasvalue when
					// the attribute is missing or the value evaluates to null. Each of the three
					// cases gets its own error message.
					if (count > 1)
					{
						throw new ParseFailure(condition.GetKeywordName(), "The attribute '" + attributeName + "' has more than one value. It cannot be compared with a single value.", condition.node);
					}
					if (count <= 0)
					{
						throw new ParseFailure(condition.GetKeywordName(), "The attribute '" + attributeName + "' does not exist.", condition.node);
					}
					throw new ParseFailure(condition.GetKeywordName(), "The value '" + condition.value + "' against which the attribute '" + attributeName + "' was being compared evaluates to null.", condition.node);
				}
				return result;
			}
			// With an existing target and no attribute, "notnull" gives true, "null" gives false,
			// and any other operator throws.
			if (condition.operatorName.Equals("notnull"))
			{
				result = true;
			}
			else if (!condition.operatorName.Equals("null"))
			{
				throw new ParseFailure(condition.GetKeywordName(), "Only null and notnull operators can be evaluated on items, attribute must be specifed for other operators.", condition.node);
			}
			return result;
		}

		public void Visit(ScriptNode child)
		{
			// Only ElseBlock children are handled: node.g is called with the child, and the
			// child's binding is stored as the else branch.
			if (child.bzn is ElseBlock)
			{
				this.node.g(child);
				this.elseBranch = (ElseBlock) child.bzn;
			}
		}

		public virtual string GetKeywordName()
		{
			string result = this.caption;
			return result;
		}

		public void Serialize(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				this.WriteIf((DefaultCodeBuilder) builder);
			}
			else
			{
				builder.Unsupported(this.GetKeywordName());
			}
		}

		private void WriteIf(DefaultCodeBuilder builder)
		{
			if (this.node != null)
			{
				builder.WriteSource(this.node).NewLine();
			}
			this.EmitIfHeader(builder);
			ObjectList children = this.node.L();
			IObjectHolder iterator = children.CreateIterator();
			while (iterator.IsDirty())
			{
				ScriptNode child = (ScriptNode) iterator.GetObject();
				IDataBinding binding = (IDataBinding) child.bzn;
				if (binding != null)
				{
					binding.Serialize(builder);
				}
			}
			// break and continue are written as throws at the end of the true block, after the
			// serialized children.
			if (this.action != null)
			{
				if (StringSlicer.t(this.action, "break"))
				{
					builder.Write("throw new MIRORELBreakException(null)").EndStatement();
				}
				if (StringSlicer.t(this.action, "continue"))
				{
					builder.Write("throw new MIRORELContinueException(null)").EndStatement();
				}
			}
			if (this.elseBranch != null)
			{
				// The true block is closed and an else block opened; the final closing brace below
				// then closes whichever block is open.
				builder.Outdent().Write("} else {").NewLine().Indent();
				this.elseBranch.Serialize(builder);
			}
			builder.Outdent().Write("}").NewLine();
		}

		/// <summary>
		/// Virtual so that subclasses can pass extra arguments, as CheckKeyword does with
		/// checkValue.
		/// </summary>
		protected internal virtual void EmitIfHeader(DefaultCodeBuilder builder)
		{
			builder.Write("if (MIRORELIfKeyWord.Exec(");
			string word = "MIRORELIfKeyWord";
			object[] objects = new object[]
			{
				this.GetKeywordName(),
				this.item,
				this.attribute,
				this.operatorName,
				this.value,
				this.expression,
				this.action
			};
			builder.WriteConstructorCall(word, objects).Write(", ");
			builder.WriteContext().Write(")) {").NewLine().Indent();
		}
	}
}
