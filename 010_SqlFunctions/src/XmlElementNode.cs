/*
 * Provides an in-memory XML element tree and a writer that builds such trees from XPath-like
 * strings. XmlElementNode holds a name, text, parallel attribute name and value lists, and
 * children. WriteElement writes a node recursively with optional indentation, and the name
 * "~empty~" is written as a tag with no name. XPathXmlWriter walks each path one step at a time
 * from its root list. It reuses the nth element with a step's name or adds empty fillers up to
 * that index, and stores the value as text or as an attribute on the last step. ToString writes
 * the optional declaration and every root, and row mode adds special handling for elements named
 * "Row".
 */
using System;

namespace SqlFunctions
{
	internal class XmlElementNode
	{
		private string elementName;
		private string innerText;
		private ValueList attributeNames;
		private ValueList attributeValues;
		private ValueList children;
		private bool encodeText;

		public XmlElementNode(string name) : this ( name, (string)(null), (string)(null), (ValueList)(null), true)
		{
		}

		public XmlElementNode(string name, string text) : this ( name, text, (string)(null), (ValueList)(null), true)
		{
		}

		private XmlElementNode parent = null;

		/// <summary>
		/// The StringUtil.Xh test on attributeName decides whether text becomes inner text or the
		/// value of a single attribute with empty inner text. A null childList gets a new list; any
		/// other list is used directly as the children.
		/// </summary>
		public XmlElementNode(string name, string text, string attributeName, ValueList childList, bool encode)
		{
			SetElementName(name);
			// The attribute lists have no initializer, so they are created here.
			if (attributeNames == null)
			{
				attributeNames = new ValueList();
				attributeValues = new ValueList();
			}
			if (StringUtil.Xh(attributeName))
			{
				SetInnerText(text);
			}
			else
			{
				attributeNames.Add((object)attributeName);
				attributeValues.Add((object)text);
				SetInnerText("");
			}
			encodeText = encode;
			if (childList == null)
			{
				children = new ValueList();
			}
			else
			{
				children = childList;
			}
		}

		public string GetElementName()
		{
			return elementName;
		}

		public void SetElementName(string name)
		{
			// A name failing the StringUtil.Xh check is refused with a LogException.
			if (!StringUtil.Xh(name))
			{
				elementName = name;
			}
			else
			{
				throw new LogException("XmlNode Error", "You must specify an element name.");
			}
		}

		public string GetInnerText()
		{
			return innerText;
		}

		public string GetEncodedText()
		{
			if (StringUtil.Xh(innerText))
			{
				return innerText;
			}
			else
			{
				return StringUtil.Xz(innerText);
			}
		}

		public void SetInnerText(string text)
		{
			if (StringUtil.Xh(text))
			{
				innerText = "";
			}
			else
			{
				innerText = text;
			}
		}

		public void SetEncodeText(bool encode)
		{
			encodeText = encode;
		}

		public ValueList GetAttributeNames()
		{
			return attributeNames;
		}

		public void SetParent(XmlElementNode node)
		{
			parent = node;
		}

		public XmlElementNode GetParent()
		{
			return parent;
		}

		public ValueList GetChildren()
		{
			return children;
		}

		public XmlElementNode GetChild(int index)
		{
			XmlElementNode child = (XmlElementNode)(children.S(index));
			return child;
		}

		public void AddChild(XmlElementNode child)
		{
			GetChildren().Add((object)child);
		}

		public void ClearChildren()
		{
			GetChildren().Clear();
		}

		public void AddAttribute(string name, string value)
		{
			if (!StringUtil.Xh(name))
			{
				int existing = -1;
				// The scan stops at the first equal name, so names stay unique and keep their
				// insertion order.
				for (int index = 0; index < attributeNames.T() && existing == -1; index++)
				{
					if (name.Equals((string)(attributeNames.S(index))))
					{
						existing = index;
					}
				}
				if (existing == -1)
				{
					attributeNames.Add((object)name);
					attributeValues.Add((object)value);
				}
				else
				{
					// A name already present has its value replaced, so no attribute is written twice.
					attributeValues.SetAt(existing, (object)value);
				}
			}
		}

		/// <summary>
		/// The lists are cleared in place and not replaced, so a child list passed to the
		/// constructor is emptied for every other holder of it too.
		/// </summary>
		public void Reset()
		{
			elementName = "";
			innerText = "";
			attributeNames.Clear();
			attributeValues.Clear();
			parent = null;
			children.Clear();
			encodeText = false;
		}

		public void WriteTo(string indent, SqlTextBuilder builder)
		{
			this.WriteElement(indent, builder, true);
		}

		/// <summary>
		/// In pretty mode, a line break comes first when builder.U() is above 0, and children are
		/// indented two more spaces; otherwise children get no indent. An element with children
		/// closes after them, on a new line in pretty mode. An element without children writes its
		/// text, through GetEncodedText when encodeText is set, and closes on the same line. Tags
		/// are always written as open and close pairs.
		/// </summary>
		public void WriteElement(string indent, SqlTextBuilder builder, bool pretty)
		{
			if (pretty && builder.U() > 0)
			{
				builder.Ym("\r\n");
			}
			builder.Ym(indent).Ym("<");
			if (!GetElementName().Equals("~empty~"))
			{
				builder.Ym(GetElementName());
			}
			int index;
			for (index = 0; index < this.GetAttributeNames().T(); index++)
			{
				string name = (string)(attributeNames.S(index));
				string value = (string)(attributeValues.S(index));
				if (!StringUtil.Xh(value))
				{
					value = StringUtil.Xz(value);
				}
				builder.Ym(" ").Ym(name).Ym("=");
				builder.Ym("\"").Ym(value).Ym("\"");
			}
			builder.Ym(">");
			if (GetChildren().T() > 0)
			{
				for (index = 0; index < GetChildren().T(); index++)
				{
					if (!pretty)
					{
						this.GetChild(index).WriteElement("", builder, pretty);
					}
					else
					{
						this.GetChild(index).WriteElement(indent + "  ", builder, pretty);
					}
				}
				if (pretty)
				{
					builder.Ym("\r\n");
				}
				builder.Ym(indent).Ym("</");
				if (!GetElementName().Equals("~empty~"))
				{
					builder.Ym(GetElementName());
				}
				builder.Ym(">");
			}
			else
			{
				if (encodeText)
				{
					builder.Ym(this.GetEncodedText());
				}
				else
				{
					builder.Ym(GetInnerText());
				}
				builder.Ym("</");
				if (!GetElementName().Equals("~empty~"))
				{
					builder.Ym(GetElementName());
				}
				builder.Ym(">");
			}
		}
	}

	internal class XPathXmlWriter
	{
		private ValueList rootNodes;
		/// <summary>
		/// Cursor into the tree while one path is processed; AddXPath sets it back to null after
		/// each path, so the next path starts again at the roots.
		/// </summary>
		private XmlElementNode currentNode;
		/// <summary>
		/// Controls only whether ToString writes the XML declaration; SetIndent is what sets it.
		/// </summary>
		private bool writeDeclaration = true;
		private bool rowMode = false;
		internal SqlTextBuilder output = new SqlTextBuilder();

		public XPathXmlWriter()
		{
			rootNodes = new ValueList();
		}

		public void WriteXPath(string xpath, string value)
		{
			AddXPath(xpath, value, true);
		}

		public void AddXPath(string xpath, string value, bool encode)
		{
			try
			{
				string[] steps = StringUtil.oU(xpath, false, '/');
				for (int stepIndex = 0; stepIndex < steps.Length; stepIndex++)
				{
					string step = steps[stepIndex];
					if (step.Equals(""))
					{
						continue;
					}
					string name = GetStepName(step);
					int index = 0;
					if (step.IndexOf('[') > -1)
					{
						index = GetIndex(step);
					}
					string attributeName = this.GetAttributeName(step);
					if (currentNode == null)
					{
						// At root level, the root with this name at position index among
						// same-named roots is reused, counting from 0; in row mode, the first root
						// whose first child is named "Row" is taken whatever its name.
						int matchCount = 0;
						for (int nodeIndex = 0; nodeIndex < rootNodes.T(); nodeIndex++)
						{
							XmlElementNode root = (XmlElementNode)(rootNodes.S(nodeIndex));
							if (rowMode && root.GetChildren().T() > 0 && root.GetChild(0).GetElementName().Equals("Row"))
							{
								currentNode = root;
								break;
							}
							if (root.GetElementName().Equals(name))
							{
								if (index == matchCount)
								{
									currentNode = root;
									break;
								}
								matchCount += 1;
							}
						}
						// Outside row mode, missing roots before the index are added as empty
						// fillers. For example, index 2 with no match adds two, and the new root
						// below becomes the third.
						for (; matchCount < index && !rowMode; matchCount++)
						{
							rootNodes.Add((object)new XmlElementNode(name, "", "", (ValueList)null, encode));
						}
						if (currentNode == null)
						{
							currentNode = new XmlElementNode(name, value, attributeName, (ValueList)null, encode);
							rootNodes.Add((object)currentNode);
						}
						else if (!StringUtil.Xh(attributeName))
						{
							currentNode.AddAttribute(attributeName, value);
						}
						else if (rowMode && index > 0 && currentNode.GetChild(0).GetElementName().Equals("Row"))
						{
							XmlElementNode row = new XmlElementNode("Row", value, attributeName, (ValueList)null, encode);
							currentNode.AddChild(row);
							currentNode = row;
						}
					}
					else
					{
						bool found = false;
						int foundCount = -1;
						int lastMatch = -1;
						// Counting starts at -1, so the first child with the name gives 0; the
						// scan stops at the index-th match and leaves lastMatch on it.
						for (int nodeIndex = 0; foundCount < index && nodeIndex < currentNode.GetChildren().T(); nodeIndex++)
						{
							if (currentNode.GetChild(nodeIndex).GetElementName().Equals(name))
							{
								found = true;
								foundCount++;
								lastMatch = nodeIndex;
							}
						}
						if (found == false)
						{
							if (rowMode)
							{
								// In row mode, a missing Row step whose index equals the root
								// count copies the text of each root sharing the open node's name
								// into a new Row under the first root, then calls rootNodes.y(1).
								if (rootNodes.T() == index && name.Equals("Row"))
								{
									for (int rootIndex = 0; rootIndex < rootNodes.T(); rootIndex++)
									{
										XmlElementNode candidate = (XmlElementNode)(rootNodes.S(rootIndex));
										if (candidate.GetElementName().Equals(currentNode.GetElementName()))
										{
											XmlElementNode filler = new XmlElementNode("Row", candidate.GetInnerText());
											((XmlElementNode)(rootNodes.S(0))).AddChild(filler);
											foundCount += 1;
										}
									}
									rootNodes.y(1);
								}
							}
							// Empty fillers are added before the new element. For example, /a/b[2]
							// under an a with no b adds two fillers, and the new b is the third,
							// at index 2.
							for (; foundCount < index - 1; foundCount++)
							{
								XmlElementNode filler = new XmlElementNode(name, "", "", (ValueList)null, encode);
								currentNode.AddChild(filler);
							}
							// The StringUtil.Xh test on attributeName decides whether the value
							// goes to inner text or to the named attribute.
							XmlElementNode child = new XmlElementNode(name, StringUtil.Xh(attributeName) ? value : "", (string)(null), (ValueList)(null), encode);
							child.AddAttribute(attributeName, !StringUtil.Xh(attributeName) ? value : "");
							currentNode.AddChild(child);
							currentNode = child;
						}
						else
						{
							// An existing element at the index is followed; only on the last step
							// does it receive the value and the encode flag, so elements along the
							// way keep their text.
							if (foundCount == index)
							{
								if (stepIndex != steps.Length - 1)
								{
									currentNode = currentNode.GetChild(lastMatch);
								}
								else
								{
									currentNode = currentNode.GetChild(lastMatch);
									if (StringUtil.Xh(attributeName))
									{
										currentNode.SetInnerText(value);
									}
									else
									{
										currentNode.AddAttribute(attributeName, value);
									}
									currentNode.SetEncodeText(encode);
								}
							}
							else if (foundCount < index)
							{
								if (rowMode && name.Equals("Row"))
								{
									XmlElementNode child = new XmlElementNode(name, value, attributeName, (ValueList)null, encode);
									currentNode.AddChild(child);
									if (stepIndex != steps.Length - 1)
									{
										currentNode = child;
									}
								}
								else if (rowMode && index > 0 && currentNode.GetChild(0).GetChildren().T() > 0 && currentNode.GetChild(0).GetChild(0).GetElementName().Equals("Row"))
								{
									currentNode = currentNode.GetChild(lastMatch);
									XmlElementNode row = new XmlElementNode("Row", value, attributeName, (ValueList)null, encode);
									currentNode.AddChild(row);
									currentNode = row;
								}
								else
								{
									XmlElementNode child;
									// With fewer matches than the index, fillers are added until
									// one short of it, and then the element with the value. For
									// example, one existing b and index 2 gives one filler and
									// then the new b at index 2.
									for (; foundCount < index - 1; foundCount++)
									{
										child = new XmlElementNode(name, "", "", (ValueList)null, encode);
										currentNode.AddChild(child);
									}
									child = new XmlElementNode(name, value, attributeName, (ValueList)null, encode);
									currentNode.AddChild(child);
									currentNode = child;
								}
							}
							else
							{
								throw new LogException("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
							}
						}
					}
				}
				currentNode = null;
			}
			catch (LogException ex)
			{
				throw new MessageException("Error adding XPath: " + ex.GetFullMessage());
			}
		}

		public void Clear()
		{
			// Each root's children are emptied before the root list itself.
			for (int index = 0; index < rootNodes.T(); index++)
			{
				XmlElementNode root = (XmlElementNode)(rootNodes.S(index));
				root.ClearChildren();
			}
			rootNodes.Clear();
			currentNode = null;
			output.C(0);
		}

		private string GetAttributeName(string step)
		{
			// A step without '@' yields "", meaning no attribute; otherwise the text from just
			// past the '@' is used.
			int position = step.IndexOf('@');
			if (position == -1)
			{
				return "";
			}
			else
			{
				return StringUtil2.d(step, position + 1);
			}
		}

		private int GetIndex(string step)
		{
			int open = step.IndexOf('[');
			int close = step.IndexOf(']');
			string text = "0";
			// A step missing either bracket falls back to "0".
			if (open >= 0 && close >= 0)
			{
				text = StringUtil2.U(step, open + 1, close);
			}
			try
			{
				int index = StringUtil.XM(text);
				return index;
			}
			catch (Exception)
			{
				throw new LogException("MIRORELXmlWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + step);
			}
		}

		private string GetStepName(string step)
		{
			// The name ends at the first '[' if there is one, so a following @part is left out
			// with the predicate; otherwise it ends at the '@'.
			int open = step.IndexOf('[');
			if (open >= 0)
			{
				return StringUtil2.U(step, 0, open);
			}
			else
			{
				if (step.IndexOf('@') >= 0)
				{
					int position = step.IndexOf('@');
					return StringUtil2.U(step, 0, position);
				}
				else
				{
					return step;
				}
			}
		}

		public void SetIndent(bool enabled)
		{
			writeDeclaration = enabled;
		}

		public void SetRowMode(bool enabled)
		{
			rowMode = enabled;
		}

		public override string ToString()
		{
			// The text is rebuilt from the current roots on every call, starting with output
			// passed to C(0).
			this.output.C(0);
			if (writeDeclaration)
			{
				this.output.Ym("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			}
			int index;
			for (index = 0; index < rootNodes.T(); index++)
			{
				((XmlElementNode)(rootNodes.S(index))).WriteTo("", this.output);
			}
			string text = this.output.ToString();
			return text;
		}

	}
}
