/*
 * Parses an equals test element into the fields inherited from IfKeyWord. Each attribute is
 * dispatched by name, and an unknown name aborts construction. The comparison operator is chosen
 * from the optional case attribute. The static Descriptor, set in the static constructor, supplies
 * the element's resolved name.
 */
using System;

namespace SqlFunctions
{
	internal sealed class EqualsCondition : IfKeyWord {

		internal static KeywordDefinition Descriptor;
		private string name = null;

		public EqualsCondition(ElementNode node) {
			Element = node;
			name = Descriptor.ResolveName(node);
			ElseBranch = null;
			string caseOption = null;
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
				else if (StringUtil2.J(attrName, "value"))
					ValueAttribute = new AttributeValue(attrValue, Element);
				else if (StringUtil2.J(attrName, "case"))
					caseOption = attrValue;
				else
					throw new ScriptException(name, "Unknown attribute " + attrName + ".", Element);
			}
			// "equals" is the default; a case value matching "ignore" or "insensitive" switches to
			// the case-ignoring operator, and any other case value keeps the default.
			Operator = "equals";
			if (caseOption != null && (StringUtil2.J(caseOption, "ignore") || StringUtil2.J(caseOption, "insensitive")))
				Operator = "equalsignorecase";
			// Both attr and value are required, while item and action stay optional; the check
			// runs only after every attribute has been read.
			if (!(this.TestAttribute != null && ValueAttribute != null))
				throw new ScriptException(name, "Attribute 'attr' and 'value' must be specified for " + name + ".", Element);
		}

		public override string GetName() {
			return name;
		}

		static EqualsCondition() {
			Descriptor = new KeywordDefinition("equals", "mirorel:equals", "api:equals", "arc:equals", new string[] { "equal" });
		}
	}
}
