/*
 * An if variant with two modes. It either checks that an attribute has a non-empty value, using
 * the fixed operator "hasvalue", or it tests a value template for truthiness. Execute2 and WriteIf
 * are inherited from IfKeyword. This class overrides Evaluate, EmitIfHeader and GetKeywordName, so
 * the base control flow runs with its own test, header and caption.
 */
using System;

namespace SqlFunctions
{
	internal sealed class CheckKeyword : IfKeyword
	{
		internal static KeywordScope CheckDescriptor = new KeywordScope("check", "mirorel:check", "api:check", "arc:check", new string[0]);

		private string caption = null;

		private FormatTemplate checkValue = null;

		public CheckKeyword(ScriptNode element)
		{
			// The base parameterless constructor has already run. This class then sets the shared
			// base fields itself and keeps its own caption, which the GetKeywordName override
			// returns.
			this.node = element;
			this.caption = CheckKeyword.CheckDescriptor.QualifiedName(element);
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
				else if (StringSlicer.t(name, "item"))
				{
					this.item = new FormatTemplate(text, this.node);
				}
				else if (StringSlicer.t(name, "action"))
				{
					this.action = text;
				}
				else if (StringSlicer.t(name, "value"))
				{
					this.checkValue = new FormatTemplate(text, this.node);
				}
				else
				{
					throw new ParseFailure(this.caption, "Unknown attribute " + name + ".", this.node);
				}
			}
			// The operator is fixed, and no operator attribute is accepted. Attribute checks
			// therefore always use the base "hasvalue" rule.
			this.operatorName = "hasvalue";
			// Exactly one of attr and value must be present; supplying both or neither is a parse
			// error.
			if (this.attribute == null && this.checkValue == null)
			{
				throw new ParseFailure(this.caption, "Attribute 'attr' or 'value' must be specified for " + this.caption + ".", this.node);
			}
			if (this.checkValue != null && this.attribute != null)
			{
				throw new ParseFailure(this.caption, "If 'value' is specified 'attr' may not be specfied in " + this.caption + ".", this.node);
			}
		}

		protected internal override bool Evaluate(RequestContext context)
		{
			return CheckKeyword.EvaluateCheck(this, context);
		}

		public static bool EvaluateCheck(CheckKeyword check, RequestContext context)
		{
			bool result;
			if (check.checkValue == null)
			{
				// With no value template, the base attribute logic decides the result under
				// "hasvalue".
				result = IfKeyword.EvaluateCondition(check, context);
			}
			else
			{
				string text = check.checkValue.Evaluate(context);
				// A null or empty result counts as false, and so does a result that StringSlicer.t
				// matches with "false". Anything else counts as true.
				result = text != null && !text.Equals("") && !StringSlicer.t(text, "false");
			}
			return result;
		}

		public override string GetKeywordName()
		{
			string result = this.caption;
			return result;
		}

		/// <summary>
		/// The generated constructor call takes the same arguments as the base header plus
		/// checkValue.
		/// </summary>
		protected internal override void EmitIfHeader(DefaultCodeBuilder builder)
		{
			builder.Write("if (MIRORELCheckKeyWord.Exec(");
			string word = "MIRORELCheckKeyWord";
			object[] objects = new object[]
			{
				this.GetKeywordName(),
				this.item,
				this.attribute,
				this.operatorName,
				this.value,
				this.expression,
				this.action,
				this.checkValue
			};
			builder.WriteConstructorCall(word, objects).Write(", ");
			builder.WriteContext().Write(")) {").NewLine().Indent();
		}
	}
}
