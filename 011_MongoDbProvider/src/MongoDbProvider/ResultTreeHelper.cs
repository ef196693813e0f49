using System;

namespace MongoDbProvider
{
	internal sealed class ResultTreeHelper
	{
		/// <summary>
		/// This processes a column array into an node structure.
		/// </summary>
		/// <param name="h">The column array.</param>
		/// <param name="n">The containing node.</param>
		/// <param name="t">The type of node.</param>
		/// <param name="v">The value for the leaf node.</param>
		public static void BuildNodeTree(PathNode h, ElementNode n, int t, Object v)
		{
			// A null name keeps the node's existing name.
			if (h.Name != null) {
				n.Name = h.Name;
			}
			if (h.IsLeaf) {
				n.Value = v;
				n.Type = (byte)t;
			} else {
				for (int i = 0; i < h.Children.Size(); ++i) {
					PathNode b = h.Children.Get(i);
					// Existing children are reused, so repeated calls merge paths into one tree.
					ElementNode c = n.FindChild(b.Name);
					if (null == c) {
						c = new ElementNode();
						c.Name = b.Name;
						if (b.Children != null && b.Children.Size() > 0) {
							// An integer first child marks the new node as an array (type 4); any
							// other name makes it a document (type 3).
							if (PathNode.IsInteger(b.Children.Get(0).Name)) {
								c.Type = 4;
							} else {
								c.Type = 3;
							}
						}
						n.AddChild(c);
					}
					BuildNodeTree(b, c, t, v);
				}
			}
		}
		/// <summary>
		/// Clone node structure.
		/// </summary>
		public static ElementNode CloneTree(ElementNode node)
		{
			// Deep copy with a null parent, so the copy is a standalone root.
			ElementNode clone = new ElementNode();
			clone.Parent = null;
			clone.Type = node.Type;
			clone.Name = node.Name;
			clone.Value = node.Value;
			for (int i = 0; i < node.GetChildCount(); ++i) {
				ElementNode nd = CloneTree(node.GetChild(i));
				nd.Parent = clone;
				clone.AddChild(nd);
			}
			return clone;
		}
	}
}
