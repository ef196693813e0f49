/*
 * Builds the syntax-tree node for the notexist keyword (also matched as notexists or null) from an
 * element's attributes, filling fields inherited from IfKeyWord. All parsing happens in the
 * constructor. It rejects any unknown attribute and any element that has neither attr nor item.
 */
using System;

namespace SqlFunctions
{
	/// <summary>  Instances are nodes in the abstract syntax tree that represents an mirorel script.
	/// Either 'attr' or 'item' must be specified; 'action' is optional.
	/// </summary>
	internal sealed class ActionDirective : IfKeyWord
	{
		internal static KeywordDefinition ActionSpec = new KeywordDefinition("notexist", "mirorel:notexist", "api:notexist", "arc:notexist", new string[]{"notexists", "null"});
		private string tagName = null;

		public ActionDirective(ElementNode element)
		{
			this.Element = element;
			this.tagName = ActionDirective.ActionSpec.ResolveName(element);
			this.ElseBranch = null;
			
			// Attributes are read one at a time in document order, and a repeated attr, item or
			// action overwrites the earlier value.
			IValueSource actions = this.Element.cgh.x();
			while (actions.YO())
			{
				AttributeNode action = (AttributeNode) actions.Yi();
				string aname = action.J();
				string avalue = action.q();
				
				if (StringUtil2.J(aname, "attr"))
				{
					this.TestAttribute = new AttributeValue(avalue, this.Element);
				}
				else if (StringUtil2.J(aname, "action"))
				{
					this.Action = avalue;
				}
				else if (StringUtil2.J(aname, "item"))
				{
					this.ItemAttribute = new AttributeValue(avalue, this.Element);
				}
				else
				{
					throw new ScriptException(this.tagName, "Unknown attribute " + aname + ".", this.Element);
				}
			}
			// Operator is always set to "null" whatever the attributes say. The presence check
			// below runs only after every attribute is read, so attr alone or item alone satisfies
			// it.
			this.Operator = "null";
			if ((this.TestAttribute == null) && (this.ItemAttribute == null))
			{
				throw new ScriptException(this.tagName, "Attribute 'attr' must be specified for " + this.tagName + ".", this.Element);
			}
		}
		
		public override string GetName()
		{
			string name = this.tagName;
			return name;
		}
	}
}
