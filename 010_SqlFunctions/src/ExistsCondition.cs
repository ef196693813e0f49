/*
 * Parses an existence test element into IfKeyWord fields, accepting only attr, action and item and
 * fixing the operator to "notnull"; any other attribute aborts construction with a
 * ScriptException.
 */
using System;

namespace SqlFunctions
{
	internal sealed class ExistsCondition : IfKeyWord {

		internal static KeywordDefinition Descriptor;
		private string name = null;

		public ExistsCondition(ElementNode node) {
			Element = node;
			name = Descriptor.ResolveName(node);
			ElseBranch = null;
			IValueSource attributes = Element.cgh.x();
			while (attributes.YO()) {
				AttributeNode attribute = (AttributeNode)attributes.Yi();
				string attrName = attribute.J();
				string attrValue = attribute.q();
				if (StringUtil2.J(attrName, "attr"))
					this.TestAttribute = new AttributeValue(attrValue, Element);
				else if (StringUtil2.J(attrName, "action"))
					Action = attrValue;
				else if (StringUtil2.J(attrName, "item"))
					ItemAttribute = new AttributeValue(attrValue, Element);
				else
					throw new ScriptException(name, "Unknown attribute " + attrName + ".", Element);
			}
			Operator = "notnull";
			// The check passes when either attr or item is present, so item alone also satisfies
			// it.
			if (!(this.TestAttribute != null || ItemAttribute != null))
				throw new ScriptException(name, "Attribute 'attr' must be specified for " + name + ".", Element);
		}

		public override string GetName() {
			return name;
		}

		static ExistsCondition() {
			Descriptor = new KeywordDefinition("exist", "mirorel:exist", "api:exist", "arc:exist", new string[] { "exists", "notnull" });
		}
	}
}
