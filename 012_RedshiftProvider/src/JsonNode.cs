using System;
using System.Data;

namespace RedshiftProvider
{
	/// <summary>
	/// Node object of JSON
	/// </summary>
	internal sealed class JsonNode : NodeBase2
	{
		/// <summary>
		/// Node name
		/// </summary>
		private string name = "";
		/// <summary>
		/// Parent Node
		/// </summary>
		private JsonNode parent;
		/// <summary>
		/// Previous Node
		/// </summary>
		private JsonNode previous;
		/// <summary>
		/// Next Node
		/// </summary>
		private JsonNode next;
		/// <summary>
		/// Top child Node
		/// </summary>
		private JsonNode firstChild;
		/// <summary>
		/// Bottom child Node
		/// </summary>
		private JsonNode lastChild;
		/// <summary>
		/// Count of child nodes
		/// </summary>
		private int childCount = 0;
		/// <summary>
		/// Start of this node's text in the reader's buffer; set from the index given to the
		/// constructor.
		/// </summary>
		internal int Offset;
		/// <summary>
		/// Set by the reader when the element closes, to the buffer position just after its last
		/// character.
		/// </summary>
		internal int EndOffset;
		/// <summary>
		/// Starts equal to Offset; the reader moves it to the start of the value once the value's
		/// first character is found after a colon.
		/// </summary>
		internal int Position;
		internal SqlTextBuilder Content = new SqlTextBuilder();
		/// <summary>
		/// Current node position
		/// </summary>
		private int index = 0;
		/// <summary>
		/// Set only through SetKind. The reader passes 0 for an object, 1 for an array, 2 for a
		/// string, 3 for a number, 4 for true or false and 5 for null.
		/// </summary>
		private int kind = 0;

		/// <summary>
		/// Default constructor
		/// </summary>
		public JsonNode() {
		}

		/// <summary>
		/// Constructor of node
		/// </summary>
		/// <param name="pParent"></param>
		/// <param name="pIndex"></param>
		public JsonNode(JsonNode pParent, int pIndex)
			: this(pParent, "", pIndex) {
		}

		/// <summary>
		/// Constructor of node
		/// </summary>
		/// <param name="pParent"></param>
		/// <param name="pName"></param>
		public JsonNode(JsonNode pParent, string pName, int pIndex) {
			this.name = pName;
			this.parent = pParent;
			Offset = pIndex;
			Position = pIndex;
		}

		/// <summary>
		/// Set node kind
		/// </summary>
		/// <param name="pKind"></param>
		public void SetKind(int pKind) {
			this.kind = pKind;
		}

		/// <summary>
		/// Get node name
		/// </summary>
		/// <returns></returns>
		public string GetName() {
			string result = this.name;
			return result;
		}

		/// <summary>
		/// Set node name
		/// </summary>
		/// <param name="pName"></param>
		public void SetName(string pName) {
			this.name = pName;
		}

		/// <summary>
		/// Get parent node
		/// </summary>
		/// <returns></returns>
		public JsonNode GetParent() {
			JsonNode result = this.parent;
			return result;
		}

		/// <summary>
		/// Get count of child nodes
		/// </summary>
		/// <returns></returns>
		public int GetChildCount() {
			int result = this.childCount;
			return result;
		}

		/// <summary>
		/// Get child nodes
		/// </summary>
		/// <returns></returns>
		public ObjectList CopyChildren() {
			// The copies have no parent and no links and carry only name, offset and text, so
			// changes to them never reach the tree.
			ObjectList result = new ObjectList(this.childCount);
			JsonNode tmpChild = this.firstChild;
			while (tmpChild != null) {
				JsonNode tmpRow = new JsonNode(null, tmpChild.name, tmpChild.Offset);
				tmpRow.SetContent(tmpChild.GetContent());
				result.Add(tmpRow);
				tmpChild = tmpChild.next;
			}
			return result;
		}

		/// <summary>
		/// Get specific child node
		/// </summary>
		/// <param name="pPath"></param>
		/// <param name="pContinue"></param>
		/// <param name="pStartFromZero"></param>
		/// <returns></returns>
		public JsonNode Resolve(StringTokenizer pPath, bool pContinue, bool pStartFromZero) {
			// Takes one token from the tokenizer per call and recurses for the rest. The boolean
			// says whether this node may itself match the first token, as it does for a path
			// starting with "/".
			JsonNode result = null;
			string tmpPath = pPath.NextToken();
			if (tmpPath.Equals(".")) {
				result = this;
			} else {
				if (tmpPath.Equals("..")) {
					result = this.parent;
				} else {
					int tmpStart = 0;
					int tmpEnd = 0;
					string tmpCondition = "";
					if (((tmpStart = tmpPath.IndexOf('[')) > -1)) {
						tmpEnd = tmpPath.IndexOf(']', tmpStart);

						// Only the first bracket pair is used. With a "[" and no "]" the end index
						// is -1, so the result depends on how StringUtil3.x treats that.
						tmpCondition = StringUtil3.x(tmpPath, tmpStart + 1, tmpEnd).Trim();
						tmpPath = StringUtil3.x(tmpPath, 0, tmpStart).Trim();
					}

					if ((tmpCondition.Length > 0) && (this.firstChild != null)) {
						// An empty condition never gets here, so is_digit accepts only one or more
						// digits. Signs and spaces make the step fail.
						if (is_digit(tmpCondition)) {
							int tmpLocation = ParseNumber(tmpCondition);
							if (pStartFromZero) {
								// Indexes are 1-based by default. With pStartFromZero, "a[0]" is
								// turned into the first match, so tmpLocation 1.
								tmpLocation++;
							}
							// The check is against all children, not just those with a matching
							// name. A count that passes can still run off the list and give null.
							if ((tmpLocation < 1) || (tmpLocation > this.childCount)) {
								return null;
							}

							if (!pContinue) {
								result = this.firstChild;
								while (result != null) {
									if (result.MatchesName(tmpPath)) {
										tmpLocation--;
									}
									if (tmpLocation == 0) {
										break;
									}
									result = result.next;
								}
								if (result != null) {
									// The node keeps the index exactly as written in the path, not
									// the adjusted one.
									result.index = ParseNumber(tmpCondition);
								}
							} else {
								// When this node matches itself only position 1 is allowed,
								// because a root-level step can match one node only.
								if (tmpLocation != 1) {
									return null;
								}
							}
						} else {
							if (tmpCondition.StartsWith("last()")) {
								tmpEnd = 0;
								if (((tmpStart = tmpCondition.IndexOf('-')) > -1)) {
									// "last()-2" means two same-named matches back from the end.
									// Any text after "-" that is not all digits makes the step
									// fail.
									string tmpLocationStr = StringUtil3.N(tmpCondition, tmpStart + 1).Trim();
									if (is_digit(tmpLocationStr)) {
										tmpEnd = ParseNumber(tmpLocationStr);
									} else {
										return null;
									}
								}

								result = this.lastChild;
								// Stored as the index is the child count minus the offset, e.g. 5
								// children and "last()-1" give 4. This counts all children, not
								// just those with a matching name.
								int tmpLocation = result.parent.childCount - tmpEnd;
								while (result != null) {
									if (result.MatchesName(tmpPath)) {
										if (tmpEnd == 0) {
											break;
										}
										tmpEnd--;
									}
									result = result.previous;
								}
								if (result != null) {
									result.index = tmpLocation;
								}
							} else {
								return null;
							}
						}
					} else {
						if (!pContinue) {
							result = this.firstChild;
							while (result != null) {
								if (result.MatchesName(tmpPath)) {
									break;
								}
								result = result.next;
							}
						}
					}
				}
			}

			// This runs after the search and overrides it, so a matching self always wins when
			// pContinue is set.
			if (pContinue && MatchesName(tmpPath)) {
				result = this;
			}
			if (pPath.HasMoreTokens() && (result != null)) {
				// Later steps always search children; only the first step may match this node
				// itself.
				result = result.Resolve(pPath, false, pStartFromZero);
			} else {
				return result;
			}

			return result;
		}

		/// <summary>
		/// Get specific child node
		/// </summary>
		/// <param name="pPath"></param>
		/// <returns></returns>
		public JsonNode Select(PathStep pPath) {
			JsonNode result = null;
			// Mirrors Resolve with JSONPath rules: "$" and "@" mean this node, "[n]" is always
			// 0-based, and the recursive ".." is not supported, so it gives null.
			string tmpPath = pPath.Q();
			if (tmpPath.Equals("@") || tmpPath.Equals("$")) {
				result = this;
			} else {
				if (tmpPath.Equals("..")) {
					return null;
				}

				int tmpStart = 0;
				int tmpEnd = 0;
				string tmpCondition = "";

				if (((tmpStart = tmpPath.IndexOf("[")) > -1)) {
					tmpEnd = tmpPath.IndexOf("]", tmpStart);

					tmpCondition = StringUtil3.x(tmpPath, tmpStart + 1, tmpEnd).Trim();
					tmpPath = StringUtil3.x(tmpPath, 0, tmpStart).Trim();
				}

				if ((tmpCondition.Length > 0) && (this.firstChild != null)) {
					if (is_digit(tmpCondition)) {
						tmpStart = ParseNumber(tmpCondition);
						// Like Resolve, the check uses all children, not just those with a
						// matching name.
						if ((tmpStart < 0) || (tmpStart > childCount - 1)) {
							return null;
						}

						result = this.firstChild;
						while (result != null) {
							if (result.MatchesName(tmpPath)) {
								tmpStart--;
							}
							// Counting starts from n, so the loop stops on the (n+1)th match. For
							// example, "[0]" stops on the first match.
							if (tmpStart < 0) {
								break;
							}
							result = result.next;
						}
						if (result != null) {
							result.index = ParseNumber(tmpCondition);
						}
					} else {
						if (tmpCondition.StartsWith("last()")) {
							tmpEnd = 0;
							if (((tmpStart = tmpCondition.IndexOf("-")) > -1)) {
								string tmpLocationStr = StringUtil3.N(tmpCondition, tmpStart + 1).Trim();
								if (is_digit(tmpLocationStr)) {
									tmpEnd = ParseNumber(tmpLocationStr);
								} else {
									return null;
								}
							}

							result = this.lastChild;
							int tmpLocation = result.parent.childCount - tmpEnd;
							while (result != null) {
								if (result.MatchesName(tmpPath)) {
									if (tmpEnd == 0) {
										break;
									}
									tmpEnd--;
								}
								result = result.previous;
							}
							if (result != null) {
								result.index = tmpLocation;
							}
						} else {
							return null;
						}
					}
				} else {
					result = this.firstChild;
					while (result != null) {
						if (result.MatchesName(tmpPath)) {
							break;
						}
						result = result.next;
					}
				}
			}

			if (pPath.S() && (result != null)) {
				result = result.Select(pPath);
			} else {
				return result;
			}

			return result;
		}

		/// <summary>
		/// Check node name
		/// </summary>
		/// <param name="pName"></param>
		/// <returns></returns>
		public bool MatchesName(string pName) {
			bool result;
			// An empty name or "*" matches any node; unnamed array items rely on this.
			if ((pName.Length == 0) || (pName.Equals("*"))) {
				result = true;
			} else {
				result = StringUtil3.x(this.name, pName);
			}

			return result;
		}

		/// <summary>
		/// Check validity of numeric
		/// </summary>
		/// <param name="pValue"></param>
		/// <returns></returns>
		private static bool is_digit(string pValue) {
			// Returns true for an empty string. Callers check the length first or decide what
			// empty means.
			int idx = 0;
			bool result = true;
			while (idx < pValue.Length) {
				if (!Char.IsDigit(pValue[idx])) {
					result = false;
					break;
				}
				idx++;
			}

			return result;
		}

		/// <summary>
		/// Convert string to integer
		/// </summary>
		/// <param name="pString"></param>
		/// <returns></returns>
		private static int ParseNumber(string pString) {
			int result = 0;
			int idx = 0;
			while (idx < pString.Length) {
				// There is no overflow check. A long run of digits wraps around silently, and the
				// result can be negative.
				result = (result * 10) + (pString[idx] - '0');
				idx++;
			}

			return result;
		}

		/// <summary>
		/// Add node
		/// </summary>
		/// <param name="pNode"></param>
		public void AppendChild(JsonNode pNode) {
			pNode.parent = this;
			InsertAfter(this.lastChild, pNode);
		}

		/// <summary>
		/// Add node
		/// </summary>
		/// <param name="pTargetNode"></param>
		/// <param name="pNode"></param>
		private void InsertAfter(JsonNode pTargetNode, JsonNode pNode) {
			// The count goes up even when the node is placed first, so childCount always matches
			// the number of links.
			this.childCount++;
			// A null target, or an empty list, puts the node at the front. AppendChild on an empty
			// parent therefore becomes the only child.
			if ((this.firstChild == null) || (this.lastChild == null) || (pTargetNode == null)) {
				InsertFirst(pNode);
			} else {
				JsonNode tmpNext = pTargetNode.next;
				pTargetNode.next = pNode;
				pNode.previous = pTargetNode;
				pNode.next = tmpNext;
				if (tmpNext == null) {
					this.lastChild = pNode;
				}
			}
		}

		/// <summary>
		/// Add node
		/// </summary>
		/// <param name="pNode"></param>
		private void InsertFirst(JsonNode pNode) {
			JsonNode tmpNext = this.firstChild;
			if (tmpNext == null) {
				this.firstChild = this.lastChild = pNode;
				pNode.previous = pNode.next = null;
			} else {
				pNode.next = this.firstChild;
				this.firstChild.previous = pNode;
				this.firstChild = pNode;
			}
		}

		/// <summary>
		/// Get node value
		/// </summary>
		/// <returns>The New Value</returns>
		public string GetContent() {
			string result = Content.ToString();
			return result;
		}
		/// <summary>
		/// Setting the value of the node
		/// </summary>
		/// <param name="pValue">New value</param>
		public void SetContent(string pValue) {
			// The builder is cleared before writing, so the old text is replaced, not added to.
			Content.y(0);
			Content.IT(pValue);
		}
		/// <summary>
		/// Clone object
		/// </summary>
		/// <returns>Clone</returns>
		public override object Clone() {
			// The copy is shallow. It shares the parent and sibling links and the same Content
			// builder as the original.
			object result = this.MemberwiseClone();
			return result;
		}
	}
}
