/*
 * Builds an in-memory JSON tree from paths of '/' steps paired with values, then renders it with
 * ToString. Each add walks or creates JsonNode children from the roots down, turns steps with [n]
 * into arrays padded to the index, and stores the value at the last step. currentNode is cleared
 * after each call, so the next call starts at the roots. With wrapValues set, a value that is
 * itself JSON is parsed with TextSession and fed back one leaf at a time through AddJsonTree.
 */
namespace SqlFunctions {
	using System;
	using System.Collections;
	using System.Collections.Generic;
    internal class JsonXPathWriter
	{
		private ValueList rootNodes;
		private JsonNode currentNode;
		private string lastPath="";
		private SqlTextBuilder text=new SqlTextBuilder();
		/// <summary>
		/// rowMode passes Row steps through StringUtil.os; wrapValues lets JSON text be parsed into
		/// nodes; with stringProcessing, a new value replaces an existing subtree.
		/// </summary>
		protected internal bool rowMode=false;
		protected internal bool prettyPrint=true;
		protected internal bool wrapValues=false;
		protected internal bool stringProcessing=false;
		protected internal SqlTextBuilder output=new SqlTextBuilder(1024);
		protected internal GrowList<int> pathIndexes=new GrowList<int>();
		public JsonXPathWriter()
		{
			this.rootNodes=new ValueList();
		}
		public void SetPrettyPrint(bool enabled)
		{
			this.prettyPrint=enabled;
		}
		public bool GetWrapValues()
		{
			bool enabled=this.wrapValues;
			return enabled;
		}
		public void SetWrapValues(bool enabled)
		{
			this.wrapValues=enabled;
		}
		public void SetStringProcessing(bool enabled)
		{
			this.stringProcessing=enabled;
		}
		public void SetRowMode(bool enabled)
		{
			this.rowMode=enabled;
		}
		public void AddPath(string path,string data)
		{
			this.AddPathWithOptions(path,data,JsonNodeBase<JsonNode>.DefaultValueKind);
		}
		public void AddPathWithOptions(string path,string data,int valueKind)
		{
			try
			{
				// Only values of the default kind are checked, so scalars that AddJsonTree passes
				// back with a mapped kind are never parsed again.
				if (this.wrapValues==true && valueKind==JsonNodeBase<JsonNode>.DefaultValueKind)
				{
					if (!string.IsNullOrEmpty(data) && data.Trim().Length>0 && (data.Trim()[0]=='[' || data.Trim()[0]=='{'))
					{
						if (this.stringProcessing==true)
						{
							// Clears the existing subtree first, so the parsed value replaces it
							// instead of merging into it.
							this.ClearPath(path);
						}
						// An empty array is not parsed; it falls through and is stored as the text
						// "[]".
						if (!data.Trim().Equals("[]"))
						{
							TextSession json=new TextSession();
							json.Translate("StringProcessingOptions=1");
							json.SetValue(data);
							json.Rewind();
							this.AddJsonTree(json,"$",path);
							return;
						}
					}
				}
				path=JsonTreeParser.NormalizePath(path);
				if (this.rowMode)
				{
					// In row mode both Row forms go through StringUtil.os before the path is
					// split, "/Row[" ahead of "/Row".
					path=StringUtil.os(path,"/Row[","[");
					path=StringUtil.os(path,"/Row","[0]");
				}
				string[] nodes=StringUtil.X(path,false,'/',true);
				for (int i=0;i<nodes.Length;i++)
				{
					string node=nodes[i];
					if (node.Equals(""))
					{
						continue;
					}
					if (node.IndexOf('/')>=0)
					{
						// A '/' left inside a step is escaped as "\/" so it stays part of the
						// name.
						node=node.Replace("/","\\/");
					}
					// Only the final step carries data; earlier steps become objects or arrays.
					bool reachedMaxDepth=i==(nodes.Length-1);
					string name=this.GetNodeName(node);
					int[] indicies=new int[]
					{
						-1
					};
					// A '[' at position 0 is not read as an index.
					if ((node.IndexOf('[')>0))
					{
						indicies=this.ParseIndexes(node);
					}
					int type=JsonNodeBase<JsonNode>.ObjectNodeKind;
					if (indicies[0]>=0)
					{
						type=JsonNodeBase<JsonNode>.ArrayNodeKind;
					}
					else
					{
						if (reachedMaxDepth)
						{
							type=JsonNodeBase<JsonNode>.DefaultNodeKind;
						}
					}
					string value="";
					if (reachedMaxDepth)
					{
						if (StringUtil.Xh(data)==false && (data.Trim().Length>0 && (data.Trim()[0]=='[' || data.Trim()[0]=='{')))
						{
							value=data.Trim();
						}
						else
						{
							value=data;
						}
					}
					// Top-level steps are matched against rootNodes by name, and a root is created
					// on first use.
					if ((this.currentNode==null))
					{
						IEnumerator enumerator=this.rootNodes.GetEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								object rootItem=enumerator.Current;
								if (((JsonNode)rootItem).GetElementName().Equals(name))
								{
									this.currentNode=(JsonNode)rootItem;
									break;
								}
							}
						}
						finally
						{
							if ((enumerator is IDisposable))
							{
								((IDisposable)enumerator).Dispose();
							}
						}
						if ((this.currentNode==null))
						{
							this.currentNode=new JsonNode(type,name,"");
							this.rootNodes.Add(this.currentNode);
						}
						if (indicies[0]>=0)
						{
							this.currentNode.SetNodeKind(JsonNodeBase<JsonNode>.ArrayNodeKind);
							this.AddIndexedNode(indicies,reachedMaxDepth,type,value,valueKind);
						}
						else
						{
							if (reachedMaxDepth)
							{
								// A scalar is set only on a node without children, so an object or
								// array already at this path is kept.
								if ((this.currentNode.GetChildren().I()==0))
								{
									this.currentNode.SetNodeKind(type);
									this.currentNode.SetTextValue(value);
								}
							}
							else
							{
								this.currentNode.SetNodeKind(JsonNodeBase<JsonNode>.ObjectNodeKind);
							}
						}
					}
					else
					{
						bool foundMatch=false;
						int foundMatchIndex=-1;
						int j=0;
						// The first child with a matching name is used; siblings with equal names
						// are not told apart.
						while (!foundMatch && j<this.currentNode.GetChildren().I())
						{
							if (this.currentNode.GetChild(j).GetElementName().Equals(name))
							{
								foundMatch=true;
								foundMatchIndex=j;
							}
							j++;
						}
						if (!foundMatch)
						{
							if (type==JsonNodeBase<JsonNode>.ArrayNodeKind)
							{
								JsonNode newNode=new JsonNode(JsonNodeBase<JsonNode>.ArrayNodeKind,name,"");
								this.currentNode.AddChild(newNode);
								this.currentNode=newNode;
								this.AddIndexedNode(indicies,reachedMaxDepth,type,value,valueKind);
							}
							else
							{
								JsonNode newNode=new JsonNode(type,name,reachedMaxDepth? value:"",reachedMaxDepth? valueKind:JsonNodeBase<JsonNode>.DefaultValueKind);
								this.currentNode.AddChild(newNode);
								this.currentNode=newNode;
							}
						}
						else
						{
							if (indicies[0]>=0)
							{
								this.currentNode=this.currentNode.GetChild(foundMatchIndex);
								this.AddIndexedNode(indicies,reachedMaxDepth,type,value,valueKind);
							}
							else
							{
								this.currentNode=this.currentNode.GetChild(foundMatchIndex);
								if (reachedMaxDepth)
								{
									if ((this.currentNode.GetChildren().I()==0))
									{
										this.currentNode.SetNodeKind(type);
										this.currentNode.SetTextValue(value);
									}
									else
									{
										// With stringProcessing, a leaf value replaces whatever
										// subtree was there.
										if (this.stringProcessing)
										{
											this.currentNode.ClearChildren();
											this.currentNode.SetNodeKind(type);
											this.currentNode.SetTextValue(value);
										}
									}
								}
							}
						}
					}
				}
				this.currentNode=null;
			}
			catch (LogException ex)
			{
				// Path errors surface as a MessageException that carries the full LogException
				// text.
				throw new MessageException("Error adding XPath: "+ex.GetFullMessage());
			}
		}
		public void Reset()
		{
			for (int i=0;i<this.rootNodes.T();i++)
			{
				((JsonNode)this.rootNodes.S(i)).ClearChildren();
			}
			this.rootNodes.Clear();
			this.currentNode=null;
			this.lastPath=null;
			this.text.C(0);
		}
		/// <summary>
		/// Follows the path like AddPathWithOptions but creates nothing; a missing step or an index
		/// at or past the child count ends quietly, and at the last step the node's children are
		/// removed.
		/// </summary>
		private void ClearPath(string path)
		{
			path=JsonTreeParser.NormalizePath(path);
			if (this.rowMode)
			{
				path=StringUtil.os(path,"/Row[","[");
				path=StringUtil.os(path,"/Row","[0]");
			}
			string[] nodes=StringUtil.X(path,false,'/',true);
			JsonNode tempNode=null;
			for (int i=0;i<nodes.Length;i++)
			{
				string node=nodes[i];
				if (node.Equals(""))
				{
					continue;
				}
				if (node.IndexOf('/')>=0)
				{
					node=node.Replace("/","\\/");
				}
				bool reachedMaxDepth=i==(nodes.Length-1);
				string name=this.GetNodeName(node);
				int[] indicies=new int[]
				{
					-1
				};
				if ((node.IndexOf('[')>0))
				{
					indicies=this.ParseIndexes(node);
				}
				if ((tempNode==null))
				{
					IEnumerator enumerator=this.rootNodes.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							object tempItem=enumerator.Current;
							if (((JsonNode)tempItem).GetElementName().Equals(name))
							{
								tempNode=(JsonNode)tempItem;
								break;
							}
						}
					}
					finally
					{
						if ((enumerator is IDisposable))
						{
							((IDisposable)enumerator).Dispose();
						}
					}
					if ((tempNode==null))
					{
						return;
					}
				}
				else
				{
					bool foundMatch=false;
					int foundMatchIndex=-1;
					int j=0;
					while (!foundMatch && j<tempNode.GetChildren().I())
					{
						if (tempNode.GetChild(j).GetElementName().Equals(name))
						{
							foundMatch=true;
							foundMatchIndex=j;
						}
						j++;
					}
					if ((foundMatch==false))
					{
						return;
					}
					tempNode=tempNode.GetChild(foundMatchIndex);
				}
				if (indicies[0]>=0)
				{
					for (int k=0;k<indicies.Length;k++)
					{
						if (indicies[k]<tempNode.GetChildren().I())
						{
							tempNode=tempNode.GetChild(indicies[k]);
						}
						else
						{
							return;
						}
					}
				}
				if (reachedMaxDepth)
				{
					tempNode.ClearChildren();
				}
			}
		}
		/// <summary>
		/// Walks parsed JSON at key currentPath: type code 1 is walked by position, 0 by member
		/// name. Children with code 0 or 1 are walked again, and other codes become leaves added
		/// through AddPathWithOptions. Under element "/r/a", position 0 gives "/r/a[0]" and member
		/// "x" gives "/r/a/x". The key is set back to currentPath after each child.
		/// </summary>
		private void AddJsonTree(TextSession dynoJson,string currentPath,string element)
		{
			string path=currentPath;
			dynoJson.SetKey(path);
			int size=dynoJson.GetCount();
			for (int i=0;i<size;i++)
			{
				if ((dynoJson.GetLength()==1))
				{
					path=path+".["+i+"]";
					dynoJson.SetKey(path);
					if ((dynoJson.GetLength()==1) || (dynoJson.GetLength()==0))
					{
						this.AddJsonTree(dynoJson,path,element+"["+i+"]");
					}
					else
					{
						this.AddPathWithOptions(element+"["+i+"]",dynoJson.GetRaw(),this.ToValueKind(dynoJson.GetLength()));
					}
				}
				else
				{
					if ((dynoJson.GetLength()==0))
					{
						dynoJson.SetKey(path+".["+i+"]");
						path=path+"."+dynoJson.GetText();
						if ((dynoJson.GetLength()==1) || (dynoJson.GetLength()==0))
						{
							this.AddJsonTree(dynoJson,path,element+"/"+dynoJson.GetText());
						}
						else
						{
							this.AddPathWithOptions(element+"/"+dynoJson.GetText(),dynoJson.GetRaw(),this.ToValueKind(dynoJson.GetLength()));
						}
					}
				}
				path=currentPath;
				dynoJson.SetKey(path);
			}
		}
		/// <summary>
		/// Codes without a mapping fall back to the default kind, which AddPathWithOptions treats
		/// as plain text.
		/// </summary>
		private int ToValueKind(int jsonType)
		{
			int value;
			int kind=jsonType;
			if ((kind==3))
			{
				value=JsonNodeBase<JsonNode>.NumberValueKind;
			}
			else
			{
				if ((kind==4))
				{
					value=JsonNodeBase<JsonNode>.BooleanValueKind;
				}
				else
				{
					if ((kind==5))
					{
						value=JsonNodeBase<JsonNode>.NullValueKind;
					}
					else
					{
						if ((kind==2))
						{
							value=JsonNodeBase<JsonNode>.StringValueKind;
						}
						else
						{
							value=JsonNodeBase<JsonNode>.DefaultValueKind;
						}
					}
				}
			}
			return value;
		}
		/// <summary>
		/// Adds placeholder children with null text and NullValueKind until parent has count of
		/// them; nothing is added when count is at or below the current size.
		/// </summary>
		private void PadChildren(JsonNode parent,int count,int nodeKind)
		{
			for (int i=parent.GetChildren().I();i<count;i++)
			{
				JsonNode newNode=new JsonNode(nodeKind,"",null,JsonNodeBase<JsonNode>.NullValueKind);
				parent.AddChild(newNode);
			}
		}
		/// <summary>
		/// Descends one array level per index, padding with placeholders so the index exists; the
		/// last level holds the value for a leaf, or an object otherwise.
		/// </summary>
		private void AddIndexedNode(int[] indexes,bool isLeaf,int nodeKind,string value,int valueKind)
		{
			JsonNode tempNode=null;
			// A node that held a scalar or an object before gaining an index becomes an array
			// whose first element keeps the old content.
			if (this.currentNode.GetNodeKind() != JsonNodeBase<JsonNode>.ArrayNodeKind)
			{
				if ((this.currentNode.GetNodeKind()==JsonNodeBase<JsonNode>.DefaultNodeKind))
				{
					tempNode=new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind,"",this.currentNode.GetTextValue(),this.currentNode.GetValueKind());
				}
				else
				{
					tempNode=new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind,"","",JsonNodeBase<JsonNode>.DefaultValueKind,this.currentNode.GetChildren());
				}
				this.currentNode.SetNodeKind(JsonNodeBase<JsonNode>.ArrayNodeKind);
				this.currentNode.ClearChildren();
				this.currentNode.AddChild(tempNode);
				tempNode=null;
			}
			for (int level=0;level<indexes.Length;level++)
			{
				if (isLeaf)
				{
					this.PadChildren(this.currentNode,indexes[level],(level==(indexes.Length-1))? JsonNodeBase<JsonNode>.DefaultNodeKind:nodeKind);
				}
				else
				{
					this.PadChildren(this.currentNode,indexes[level],(level==(indexes.Length-1))? JsonNodeBase<JsonNode>.ObjectNodeKind:nodeKind);
				}
				// An index equal to the child count after padding means a new slot. Example: index
				// 2 on an empty array adds two placeholders, then appends the value as child 2.
				if (indexes[level]==this.currentNode.GetChildren().I())
				{
					if ((level==(indexes.Length-1)))
					{
						if (isLeaf)
						{
							tempNode=null;
							// A null value whose kind is not NullValueKind adds no element and
							// leaves currentNode where it is.
							if (!(value==null && valueKind!=JsonNodeBase<JsonNode>.NullValueKind))
							{
								tempNode=new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind,"",value,valueKind);
							}
						}
						else
						{
							tempNode=new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind,"","");
						}
					}
					else
					{
						tempNode=new JsonNode(nodeKind,"","");
					}
					if (tempNode!=null)
					{
						this.currentNode.AddChild(tempNode);
						this.currentNode=tempNode;
					}
				}
				else
				{
					this.currentNode=this.currentNode.GetChild(indexes[level]);
					if ((level==(indexes.Length-1)))
					{
						if (isLeaf)
						{
							// An existing slot takes the value only when it has no children.
							if ((this.currentNode.GetChildren().I()==0))
							{
								this.currentNode.SetNodeKind(JsonNodeBase<JsonNode>.DefaultNodeKind);
								this.currentNode.SetTextValue(value);
								this.currentNode.SetValueKind(valueKind);
							}
						}
						else
						{
							this.currentNode.SetNodeKind(JsonNodeBase<JsonNode>.ObjectNodeKind);
						}
					}
					else
					{
						this.currentNode.SetNodeKind(JsonNodeBase<JsonNode>.ArrayNodeKind);
					}
				}
			}
		}
		/// <summary>
		/// Each piece from StringUtil.oU has the text after its '[' converted by StringUtil.XM, and
		/// any failure is reported as an illegal XPath. A step without ']' yields {-1}, meaning no
		/// index.
		/// </summary>
		private int[] ParseIndexes(string path)
		{
			int[] value;
			if ((path.IndexOf(']')>0))
			{
				string[] indicies=StringUtil.oU(path,true,']');
				int[] v=new int[indicies.Length];
				for (int i=0;i<indicies.Length;i++)
				{
					try
					{
						int startIndex=indicies[i].IndexOf('[');
						v[i]=StringUtil.XM(indicies[i].Substring(startIndex+1));
					}
					catch (Exception)
					{
						throw new LogException("JsonWriter Error","Illegal XPath, predicate only supports indicies. XPath="+path);
					}
				}
				value=v;
			}
			else
			{
				value=new int[]
				{
					-1
				};
			}
			return value;
		}
		/// <summary>
		/// A step without '[' is its own name.
		/// </summary>
		private string GetNodeName(string node)
		{
			int index=node.IndexOf('[');
            string value;
            if ((index>=0))
			{
				value=StringUtil2.U(node,0,index);
			}
			else
			{
				value=node;
			}
			return value;
		}
		/// <summary>
		/// Root nodes are written one after another into the shared builder; output that is exactly
		/// "[]" or "{}" is returned as the empty string.
		/// </summary>
		public override string ToString()
		{
			this.text.C(0);
			for (int i=0;i<this.rootNodes.T();i++)
			{
				((JsonNode)this.rootNodes.S(i)).WriteTo("",this.text,this.prettyPrint);
			}
            string value;
            if ((this.text.ToString().Equals("[]") | this.text.ToString().Equals("{}")))
			{
				value="";
			}
			else
			{
				value=this.text.ToString();
			}
			return value;
		}
	}
}
