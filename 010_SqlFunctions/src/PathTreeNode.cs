/*
 * Turns a sequence of path events into a tree of PathNode objects and tracks which paths repeat.
 * AddPath opens a node under the current node, or as a new top-level node. AppendValue closes the
 * current node and moves back to its parent, and AddValueToPath attaches attributes. Values and
 * attributes are copied into every ancestor, so each ancestor's entry holds the nested elements
 * below it. pathStates is shared with child tree nodes and records per path whether it was seen
 * once, marked repeated or promoted to its own entry; currentStates belongs to this node and is
 * cleared by Reset, while Clear also empties pathStates.
 */
using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal class PathTreeNode
	{
		private string name = "";
		private PathTreeNode parent = null;
		private GrowList<PathTreeNode> children = null;
		private TypedHashtable<string, int> pathStates = new TypedHashtable<string, int>();
		private TypedHashtable<string, int> currentStates = new TypedHashtable<string, int>();
		private GrowList<PathNode> pathNodes = null;
		private PathNode pathNode = null;
		private PathNode currentNode = null;
		private bool encodeText = true;
		/// <summary>
		/// AddChild passes its own pathStates here, so parent and child share one map; a null map
		/// keeps the new one from the field initializer.
		/// </summary>
		private PathTreeNode(bool encode, TypedHashtable<string, int> states)
		{
			encodeText = encode;
			if (states != null)
			{
				pathStates = states;
			}
		}

		/// <summary>
		/// AddPath compares these values with &lt;=, so the order None &lt; Repeated &lt; New
		/// matters.
		/// </summary>
		public static readonly int StateNone = 0;
		public static readonly int StateRepeated = 1;
		public static readonly int StateNew = 2;
		public PathTreeNode GetParent()
		{
			return parent;
		}

		public void SetParent(PathTreeNode node)
		{
			parent = node;
		}

		public bool HasChildren()
		{
			return !(children == null);
		}

		public PathTreeNode AddChild(string childName, string value)
		{
			PathTreeNode child = new PathTreeNode(encodeText, pathStates);
			child.pathNode = new PathNode(childName, value);
			child.SetName(childName);
			child.SetParent(this);
			if (children == null)
			{
				children = new GrowList<PathTreeNode>();
			}
			children.Add((object)child);
			return child;
		}

		public GrowList<PathTreeNode> GetChildren()
		{
			return children;
		}

		public string GetName()
		{
			return name;
		}

		public void SetName(string nodeName)
		{
			name = nodeName;
		}

		public TypedHashtable<string, int> GetIndexMap()
		{
			return pathStates;
		}

		public int GetPathCount()
		{
			int count = pathNodes == null ? 0 : pathNodes.I();
			return count;
		}

		public PathNode GetPathNode()
		{
			return this.pathNode;
		}

		public GrowList<PathNode> GetPathNodes()
		{
			return pathNodes;
		}

		public PathNode GetPathNodeAt(int index)
		{
			PathNode node = pathNodes.W(index);
			return node;
		}

		public void AddPath(string path, string value)
		{
			int state = -1;
			// A path met for the first time anywhere in the tree is recorded as StateNone.
			if (pathStates.ContainsKey((object)path))
			{
				state = pathStates.GetItem(path);
			}
			else
			{
				state = StateNone;
				pathStates.Put(path, StateNone);
			}
			// The path was already seen under this node and its shared state is not ahead of the
			// local one, so this occurrence counts as a repeat.
			if (currentStates.ContainsKey((object)path) && state <= currentStates.GetItem(path))
			{
				if (currentStates.GetItem(path) == StateNone)
				{
					// On the first repeat, the earlier node with this name is found among this
					// node's nodes and then the parent's, turned into an indexed entry, and the
					// path is promoted to StateNew in both maps.
					if (this.MarkRepeated(pathNodes, path))
					{
						PathTreeNode parentNode = GetParent();
						if (parentNode != null)
						{
							this.MarkRepeated(parentNode.GetPathNodes(), path);
						}
						state = StateNew;
						pathStates.Put(path, StateNew);
						currentStates.Put(path, StateNew);
					}
				}
				else if (currentNode == null || currentNode.HasChildNamed(path))
				{
					state = StateNew;
					pathStates.Put(path, StateNew);
					currentStates.Put(path, StateNew);
				}
			}
			else
			{
				// The first sighting under this node copies the shared state into currentStates.
				currentStates.Put(path, state);
			}
			// An open node whose name is still at StateNone is marked StateRepeated now that it
			// receives a nested path.
			if (currentNode != null && currentStates.ContainsKey((object)currentNode.GetName()))
			{
				int currentState = currentStates.GetItem(currentNode.GetName());
				if (currentState == StateNone)
				{
					pathStates.Put(currentNode.GetName(), StateRepeated);
					currentStates.Put(currentNode.GetName(), StateRepeated);
				}
			}
			PathNode node = new PathNode(path, value);
			// Only promoted paths get an entry of their own, seeded with the path's value.
			if (state == StateNew)
			{
				node.PushEntry(path, encodeText);
				node.AddEntryValue(value);
			}
			if (currentNode == null)
			{
				if (pathNodes == null)
				{
					pathNodes = new GrowList<PathNode>();
				}
				pathNodes.Add((object)node);
				currentNode = node;
			}
			else
			{
				currentNode.AddChild(node);
				node.SetParent(currentNode);
				// The first child turns a plain parent into an indexed one: an entry is pushed
				// with the parent's own value. The attributes are then taken out as arrays,
				// cleared and re-added, so they reach that entry while repeatCount is 1.
				if (!currentNode.IsIndexed())
				{
					currentNode.PushEntry(currentNode.GetName(), encodeText);
					currentNode.AddEntryValue(currentNode.GetValue());
					if (currentNode.HasAttributes())
					{
						string[] names = (string[])(currentNode.GetAttributeNames().ToArray().Clone());
						string[] values = (string[])(currentNode.GetAttributeValues().ToArray().Clone());
						currentNode.ClearAttributes();
						for (int index = 0; index < names.Length; index++)
						{
							currentNode.AddAttribute(names[index], values[index]);
						}
					}
				}
				// The new value becomes a child element in the open node's entry and in every
				// ancestor's entry before the cursor moves to the new node.
				currentNode.AddEntryValue(value);
				for (PathNode ancestor = currentNode.GetParent(); ancestor != null; ancestor = ancestor.GetParent())
				{
					ancestor.AddEntryValue(value);
				}
				currentNode = node;
			}
		}

		public void AddValueToPath(string attributeName, string value)
		{
			// With no open node, attributes go to the PathNode that AddChild created for this tree
			// node; a tree node without one drops them.
			if (currentNode == null)
			{
				if (this.pathNode != null)
				{
					this.pathNode.AddAttribute(attributeName, value);
				}
			}
			else
			{
				currentNode.AddAttribute(attributeName, value);
				for (PathNode ancestor = currentNode.GetParent(); ancestor != null; ancestor = ancestor.GetParent())
				{
					ancestor.AddAttribute(attributeName, value);
				}
			}
		}

		public void AppendValue(string path, string value)
		{
			// Closing when no node is open does nothing.
			if (currentNode == null)
			{
				return;
			}
			currentNode.AddValue(value);
			for (PathNode ancestor = currentNode.GetParent(); ancestor != null; ancestor = ancestor.GetParent())
			{
				ancestor.AddValue(value);
				// Ancestors step their entry back to the parent element, so the next child is
				// added beside the closed one and not inside it.
				ancestor.PopEntry();
			}
			currentNode = currentNode.GetParent();
		}

		public void Reset()
		{
			parent = null;
			currentStates.Clear();
			currentNode = null;
			if (children != null)
			{
				System.Collections.IEnumerator childEnumerator;
				for (childEnumerator = children.GetEnumerator(); childEnumerator.MoveNext(); )
				{
					PathTreeNode child = (PathTreeNode)(childEnumerator.Current);
					child.Reset();
				}
				children.Clear();
				children = null;
			}
			if (pathNodes != null)
			{
				System.Collections.IEnumerator nodeEnumerator;
				for (nodeEnumerator = pathNodes.GetEnumerator(); nodeEnumerator.MoveNext(); )
				{
					PathNode node = (PathNode)(nodeEnumerator.Current);
					node.Reset();
				}
				pathNodes.Clear();
				pathNodes = null;
			}
		}

		public void Clear()
		{
			this.Reset();
			pathStates.Clear();
		}

		/// <summary>
		/// Searches nodes from last to first for a node named path. A node whose name is a prefix
		/// of path sends the search into its children, and that result is returned without looking
		/// at earlier nodes. On a match, the node is indexed: an entry is pushed, its value and
		/// earlier current value are written, attributes are moved in as in AddPath, the entry is
		/// popped and true is returned.
		/// </summary>
		private bool MarkRepeated(GrowList<PathNode> nodes, string path)
		{
			if (nodes == null)
			{
				return false;
			}
			int index;
			for (index = nodes.I() - 1; index >= 0; index--)
			{
				PathNode node = nodes.W(index);
				if (node.GetName().Equals(path))
				{
					// This is read before PushEntry, because once the node is indexed
					// GetCurrentValue reads the entry and not the values list.
					string current = node.GetCurrentValue();
					node.PushEntry(path, encodeText);
					node.AddEntryValue(node.GetValue());
					node.AddValue(current);
					if (node.HasAttributes())
					{
						string[] names = (string[])(node.GetAttributeNames().ToArray().Clone());
						string[] values = (string[])(node.GetAttributeValues().ToArray().Clone());
						node.ClearAttributes();
						for (int attributeIndex = 0; attributeIndex < names.Length; attributeIndex++)
						{
							node.AddAttribute(names[attributeIndex], values[attributeIndex]);
						}
					}
					node.PopEntry();
					return true;
				}
				else if (path.StartsWith(node.GetName()))
				{
					return this.MarkRepeated(node.GetChildren(), path);
				}
			}
			return false;
		}
	}
}
