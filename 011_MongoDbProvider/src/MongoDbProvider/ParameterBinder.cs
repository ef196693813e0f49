using System;

namespace MongoDbProvider
{
	internal sealed class ParameterBinder
	{
		/// <summary>
		/// Stores the value found at the column's path in the parameter list at the column's index.
		/// </summary>
		internal static void BindParameter(Object[] param, ElementNode cnode, PathNode column, bool cast, bool preserveFilterAttributes)
		{
			// With no document the slot is left untouched rather than set to null.
			if (null == cnode)
				return;
			ElementNode found = FindNodeByPath(cnode, column);
			Object value = null;
			if(found != null) {
				// Arrays and subdocuments become extended JSON text instead of a raw value.
				if (found.Type == 3 || found.Type == 4) { // BSON_ARRAY or BSON_DOCUMENT.
					ExtendedJsonWriter writer = new ExtendedJsonWriter(cast, preserveFilterAttributes);
					writer.Serialize(found);
					value = writer.GetResult();
				} else
					value = found.Value;
			}
			// A missing path stores null at the column's index.
			param[column.Index] = value;
		}
		/// <summary>
		/// Get the node at the column's path.
		/// </summary>
		internal static ElementNode FindNodeByPath(ElementNode node, PathNode column)
		{
			if (null == node)
				return null;
			// A leaf matches on its name, or "$ROOT" matches whatever node it reaches.
			if (null == column.Children) {
				if (column.Name.Equals(node.Name)) {
					return node;
				} else if (column.Name.Equals("$ROOT")) {
					return node;
				} else {
					return null;
				}
			} else {
				// Only the first child is followed, so each path is a single chain.
				PathNode next = column.Children.Get(0);
				return FindNodeByPath(node.FindChild(next.Name), next);
			}
		}
	}
}
