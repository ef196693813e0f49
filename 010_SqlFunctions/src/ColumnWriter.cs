/*
 * Turns a stream of path and value pairs into table rows. Callers open and close groups with
 * EnterGroup and CloseGroup (or ExitGroup), which build a PathNode2 tree whose current node
 * receives each value at a column index. AddColumnCore derives a column name from the path, caches
 * the path's index in columnIndexes and the name's index in columnMap, and writes through
 * WriteValue. When the outermost group closes, CollectRows flattens the tree into the rows list,
 * which HasRows and TakeRow then serve. Reset clears per-document state but keeps a shared column
 * map.
 */
namespace SqlFunctions {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	internal class ColumnWriter
	{
		private ColumnCollection columnMap;
		private PathNode2 currentNode;
		private GrowList<ValueList> rows;
		/// <summary>
		/// Caches the column index chosen for each raw xpath, so later values for the same path
		/// skip name derivation; Reset clears it only when the map is not shared.
		/// </summary>
		private TypedHashtable<string,int> columnIndexes;
		/// <summary>
		/// Column indexes first written under each group path; CopyGroupValues and MergeRow use
		/// these lists to stamp a group's values onto the rows built from its children.
		/// </summary>
		private TypedHashtable<string,GrowList<int>> groupColumns;
		/// <summary>
		/// Column list of the open group; the same object is stored in groupColumns, so adding to
		/// it also updates that entry.
		/// </summary>
		private GrowList<int> currentGroupColumns;
		private char pathSeparator='.';
		private string valueSeparator=",";
		private bool lowerCaseNames=true;
		/// <summary>
		/// NullOmit or NullWrite; picks how a second value for a column is combined with the first
		/// in WriteRowValue.
		/// </summary>
		private int nullHandling=ColumnWriter.NullOmit;
		private bool trackHeaders=false;
		/// <summary>
		/// Set by SetColumnMap; when true, columnMap and columnIndexes are changed only under a
		/// lock, and Reset keeps them.
		/// </summary>
		private bool sharedColumnMap=false;
		/// <summary>
		/// When true, a derived name already in columnMap reuses that column instead of being
		/// qualified with parent path steps.
		/// </summary>
		private bool reuseColumns=false;
		private TypedHashtable<string,string> headerNames;
		private int nesting=ColumnWriter.NestingNone;
		/// <summary>
		/// groupPending stays true while emptyIndexes holds columns that got a null in the current
		/// node; a later value for one of those columns is paired with that null.
		/// </summary>
		internal bool groupPending=false;
		internal GrowList<int> emptyIndexes=new GrowList<int>();
		/// <summary>
		/// Mode values for the nesting, nullHandling and layout fields.
		/// </summary>
		protected internal static int NestingNone=0;
		protected internal static int NestingArray=1;
		protected internal static int NestingObject=2;
		protected internal static int NullOmit=0;
		protected internal static int NullWrite=1;
		protected internal static int LayoutFlat=0;
		protected internal static int LayoutNested=1;
		private int layout=ColumnWriter.LayoutFlat;
		public ColumnWriter()
		{
			this.columnMap=new ColumnCollection();
			this.currentNode=new PathNode2();
			this.rows=new GrowList<ValueList>();
			this.columnIndexes=new TypedHashtable<string,int>();
			this.groupColumns=new TypedHashtable<string,GrowList<int>>();
			this.headerNames=new TypedHashtable<string,string>();
		}

		public void SetNullHandling(int mode)
		{
			this.nullHandling=mode;
		}

		public void SetReuseColumns(bool enabled)
		{
			this.reuseColumns=enabled;
		}

		public void SetSeparator(string separator)
		{
			this.valueSeparator=separator;
		}
		public void SetTrackHeaders(bool enabled)
		{
			this.trackHeaders=enabled;
		}

		/// <summary>
		/// Sharing one map lets several writers agree on column positions; from then on Reset
		/// leaves the map and the index cache intact.
		/// </summary>
		public void SetColumnMap(ColumnCollection map)
		{
			this.columnMap=map;
			this.sharedColumnMap=true;
		}

		public char GetPathSeparator()
		{
			char separator=this.pathSeparator;
			return separator;
		}

		public string GetCurrentPath()
		{
			string path=this.currentNode.GetName();
			return path;
		}

		public ColumnCollection GetColumnMap()
		{
			ColumnCollection map=this.columnMap;
			return map;
		}

		public TypedHashtable<string,string> GetHeaderNames()
		{
			TypedHashtable<string,string> names=this.headerNames;
			return names;
		}

		public bool HasRows()
		{
			bool hasRows=this.rows.I()>0;
			return hasRows;
		}

		public ValueList TakeRow()
		{
			ValueList row=this.rows.W(0);
			this.rows.n(0);
			ValueList result=row;
			return result;
		}

		public bool HasCurrentNode()
		{
			bool hasNode=!(this.currentNode.GetParent()==null);
			return hasNode;
		}

		/// <summary>
		/// A known group path reuses its column list, and if the current node already has that name
		/// no node is added, so a repeated enter at the same level does not nest.
		/// </summary>
		public void EnterGroup(string groupPath)
		{
			if (this.groupColumns.ContainsKey(groupPath))
			{
				this.currentGroupColumns=this.groupColumns.GetItem(groupPath);
				if (this.currentNode.GetName().Equals(groupPath))
				{
					return;
				}
			}
			else
			{
				// Leaving the root for a new group: columns written at root level are kept under
				// the empty key, which is the root node's name when CollectRows looks it up.
				if (this.HasCurrentNode() == false && (this.currentGroupColumns!=null && this.currentGroupColumns.I()>0))
				{
					this.groupColumns.Put("",this.currentGroupColumns);
				}
				this.currentGroupColumns=new GrowList<int>();
				this.groupColumns.Put(groupPath,this.currentGroupColumns);
			}
			// Each enter adds a fresh child, so repeated same-named groups become sibling nodes
			// that CollectRows turns into separate rows.
			PathNode2 node=new PathNode2();
			node.SetName(groupPath);
			node.SetParent(this.currentNode);
			this.currentNode.AddChild(node);
			this.currentNode=node;
		}

		public void ExitGroup()
		{
			this.CloseGroup(this.currentNode.GetName());
		}

		public void CloseGroup(string groupPath)
		{
			// At the root there is no group to close, so the call does nothing.
			if (!this.HasCurrentNode())
			{
				return;
			}
			this.currentNode=this.currentNode.GetParent();
			if (this.groupPending==true)
			{
				IEnumerator enumerator=this.currentGroupColumns.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						int index=(int)enumerator.Current;
						this.emptyIndexes.U(index);
					}
				}
				finally
				{
					if ((enumerator is IDisposable))
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				if ((this.emptyIndexes.I()==0))
				{
					this.groupPending=false;
				}
			}
			// Back at the root means the outermost group has closed, so the whole tree is
			// flattened into rows now; otherwise the parent's column list becomes current again.
			if (!this.HasCurrentNode())
			{
				this.FlushRows(this.currentNode);
				this.currentGroupColumns=null;
			}
			else
			{
				this.currentGroupColumns=this.groupColumns.GetItem(this.currentNode.GetName());
			}
		}

		public void AddColumn(string xpath,string value)
		{
			this.AddPrefixedColumn(xpath,null,value);
		}

		public void AddPrefixedColumn(string xpath,string name,string value)
		{
			this.AddColumnCore(xpath,null,name,value);
		}

		/// <summary>
		/// The first time an xpath is seen, a column is derived and registered; later calls reuse
		/// the cached index. Either way the value goes to the current node at that index.
		/// </summary>
		public void AddColumnCore(string xpath,string prefix,string name,string value)
		{
			int index=-1;
			if (!this.columnIndexes.ContainsKey(xpath))
			{
				bool trimLeadingDot=false;
				int parentLevels=0;
				// When StringUtil.Xh holds for name, the name comes from the path, and the nesting
				// mode decides whether a leading dot is trimmed or one parent step is forced in.
				if (StringUtil.Xh(name))
				{
					trimLeadingDot=(this.nesting==ColumnWriter.NestingObject);
					parentLevels=((this.nesting==ColumnWriter.NestingArray)? 1:0);
					name=StringUtil.nn(this.NormalizePath(xpath));
				}
				if ((StringUtil.Xh(prefix) == false))
				{
					name=prefix+name;
				}
				if (this.lowerCaseNames)
				{
					name=name.ToLower();
				}
				// Monitor.Enter with a ref flag lets the finally release the lock only if it was
				// taken; PutColumn's own lock on the same map re-enters it, which Monitor allows.
				bool mapLocked=false;
				if ((this.sharedColumnMap==true))
				{
					System.Threading.Monitor.Enter(this.columnMap,ref mapLocked);
				}
				try
				{
				if ((this.reuseColumns == true & this.columnMap.ContainsKey(name)))
				{
					index=(int)this.columnMap.W(name);
					this.PutColumnIndex(xpath,index);
				}
				else
				{
					string path=this.GetCurrentPath();
					string newCol=name;
					// Qualifies the name with steps of the current group path, nearest first,
					// while it is taken, parentLevels is positive or trimLeadingDot is set, and
					// the working path still holds a '/'. Example with '.': current path "/a/b/c"
					// and "x" already mapped gives "c.x" on the first pass.
					while ((path.IndexOf('/')>-1 && (parentLevels > 0 || trimLeadingDot || this.columnMap.ContainsKey(newCol))))
					{
						parentLevels--;
						int lastIndex=path.LastIndexOf('/');
						path=StringUtil2.U(path,0,lastIndex);
						newCol=NormalizeName(this.GetCurrentPath().Substring(lastIndex+1),pathSeparator)+pathSeparator+name;
						if (this.lowerCaseNames)
						{
							newCol=newCol.ToLower();
						}
					}
					if ((trimLeadingDot & newCol.StartsWith(".")))
					{
						newCol=StringUtil2.d(newCol,1);
					}
					name=newCol;
					index=this.columnMap.e();
					// A new index normally comes from columnMap.e(); when that exceeds the cached
					// path count and the final name is already mapped, the existing index is used
					// instead.
					if ((index>this.columnIndexes.GetCount() && this.columnMap.ContainsKey(newCol)))
					{
						index=(int)this.columnMap.W(newCol);
					}
					this.PutColumnIndex(xpath,index);
					this.PutColumn(name,index);
				}
				}
				finally
				{
					if (mapLocked)
					{
						System.Threading.Monitor.Exit(this.columnMap);
					}
				}
				// More than 250,000 columns raises a LogException asking the caller to check the
				// path setting; the check runs after the lock is released.
				if (this.columnMap.e()>250000)
				{
					throw new LogException("OutputNode","Too many columns have been identified.  Please ensure your path is set correctly based on the file structure.");
				}
				if ((this.currentGroupColumns==null))
				{
					this.currentGroupColumns=new GrowList<int>();
				}
				// Only new paths are added to the open group's list, so a column belongs to the
				// group where its path first appeared.
				this.currentGroupColumns.Add(index);
				if ((this.trackHeaders==true))
				{
					// Records which xpath produced each header name when header tracking is on.
					this.headerNames.Put((this.lowerCaseNames)? name.ToLower():name,xpath);
				}
			}
			else
			{
				index=(int)this.columnIndexes.GetItem(xpath);
			}
			this.WriteValue(this.currentNode,index,this.columnMap.e(),value);
		}

		private void PutColumn(string name,int index)
		{
			if ((this.sharedColumnMap==true))
			{
				lock (columnMap)
				{
					ColumnCollection map=this.columnMap;
					string key=(this.lowerCaseNames)? name.ToLower():name;
					map.o(key,index);
				}
			}
			else
			{
				ColumnCollection map=this.columnMap;
				string key=(this.lowerCaseNames)? name.ToLower():name;
				map.o(key,index);
			}
		}

		private void PutColumnIndex(string xpath,int index)
		{
			if ((this.sharedColumnMap==true))
			{
				lock (columnIndexes)
				{
					this.columnIndexes.Put(xpath,index);
				}
			}
			else
			{
				this.columnIndexes.Put(xpath,index);
			}
		}

		/// <summary>
		/// Blanks a column in the current node and, at root level, in every collected row; a path
		/// never seen is ignored. The current node's slot is cleared only when index is below its
		/// T().
		/// </summary>
		public void ClearColumnValue(string xpath)
		{
			if (!this.columnIndexes.ContainsKey(xpath))
			{
				return;
			}
			int index=(int)this.columnIndexes.GetItem(xpath);
			if ((this.currentNode.GetValues().T()>index))
			{
				this.currentNode.GetValues().OB(null,index);
			}
			if ((!this.HasCurrentNode()))
			{
				for (int i=0;i<this.rows.I();i++)
				{
					(this.rows.W(i)).OB(null,index);
				}
			}
		}

		/// <summary>
		/// At root level the value also goes into every row already collected, so data that follows
		/// the last group is added to all of them.
		/// </summary>
		private void WriteValue(PathNode2 node,int index,int columnCount,string value)
		{
			this.WriteRowValue(node.GetValues(),index,columnCount,value,true);
			if (!this.HasCurrentNode())
			{
				for (int j=0;j<this.rows.I();j++)
				{
					this.WriteRowValue(this.rows.W(j),index,columnCount,value,false);
				}
			}
		}

		/// <summary>
		/// An empty slot stores the value or pairs it with a pending null; a filled slot is
		/// combined. Example with NullWrite and ",": existing "a" plus "b" gives "a,b", plus null
		/// gives "a,[null]"; with NullOmit the slot becomes a ValueList ["a","b"], and later values
		/// are appended to it.
		/// </summary>
		private void WriteRowValue(ValueList row,int index,int columnCount,string value,bool isCurrent)
		{
			if ((columnCount>=row.T()))
			{
				row.Capacity=columnCount;
				row.y(columnCount);
			}
			object existingVal=row.S(index);
			if ((existingVal==null))
			{
				int arrNdx=-1;
				if ((isCurrent==true))
				{
					arrNdx=(this.groupPending==true)? this.emptyIndexes.IndexOf(index):-1;
				}
				// A null written earlier to this column in the current group is joined with the
				// new value, as "[null],v" or a [null, v] list, so both stay in one cell; the
				// pending entry is then dropped.
				if (arrNdx>=0)
				{
					if ((this.nullHandling==ColumnWriter.NullWrite))
					{
						if ((value==null))
						{
							value="[null]";
						}
						row.OB("[null]"+this.valueSeparator+value,index);
					}
					else
					{
						ValueList arry=new ValueList(2);
						arry.Add(null);
						arry.Add(value);
						row.OB(arry,index);
					}
					if ((isCurrent==true))
					{
						this.emptyIndexes.M(arrNdx);
						if ((this.emptyIndexes.I()==0))
						{
							this.groupPending=false;
						}
					}
					return;
				}
				row.OB(value,index);
				// A null put in the current node is remembered so a later value for the same
				// column can be paired with it.
				if ((isCurrent==true & value == null))
				{
					this.emptyIndexes.Add(index);
					this.groupPending=true;
				}
			}
			else
			{
				if ((existingVal is ValueList))
				{
					((ValueList)existingVal).Add(value);
				}
				else
				{
					if ((this.nullHandling==ColumnWriter.NullWrite))
					{
						if ((value==null))
						{
							value="[null]";
						}
						row.OB(((string)existingVal)+this.valueSeparator+value,index);
					}
					else
					{
						ValueList arry=new ValueList(2);
						arry.Add((string)existingVal);
						arry.Add(value);
						row.OB(arry,index);
					}
				}
			}
		}

		private void FlushRows(PathNode2 node)
		{
			this.CollectRows(node,this.rows,null);
		}

		/// <summary>
		/// Depth-first flattening: each leaf yields a row, and after each child the node's own
		/// group columns are copied into that child's new rows, so outer values repeat on every
		/// inner row. Each visited node is detached.
		/// </summary>
		private void CollectRows(PathNode2 node,GrowList<ValueList> target,GrowList<ValueList> parentRows)
		{
			int wildNodeCount=node.GetChildren().I();
			if ((wildNodeCount>0))
			{
				// A sealed node has differently named children. Runs of same-named children are
				// collected in order, and when the name changes the previous run becomes
				// parentRows for leaves of the next run. Example: children a, a, b give rows A1
				// and A2, then b merges with each, giving two rows; only the last run's rows reach
				// target.
				if ((node.IsSealed() == true))
				{
					GrowList<ValueList> temp=new GrowList<ValueList>();
					string sameNode=node.GetChildren().W(0).GetName();
					for (int i=0;i<wildNodeCount;i++)
					{
						PathNode2 child=node.GetChildren().W(i);
						if (!(sameNode.Equals(child.GetName())))
						{
							parentRows=temp;
							temp=new GrowList<ValueList>();
							sameNode=child.GetName();
						}
						int idx=temp.I();
						this.CollectRows(child,temp,parentRows);
						for (int j=idx;j<temp.I();j++)
						{
							this.CopyGroupValues(temp.W(j),node.GetValues(),node.GetName());
						}
					}
					int cnt=temp.I();
					for (int i=0;i<cnt;i++)
					{
						target.Add(temp.W(i));
					}
					temp.Clear();
				}
				else
				{
					for (int n=0;n<wildNodeCount;n++)
					{
						int idx=target.I();
						this.CollectRows(node.GetChildren().W(n),target,parentRows);
						for (int j=idx;j<target.I();j++)
						{
							this.CopyGroupValues(target.W(j),node.GetValues(),node.GetName());
						}
					}
				}
			}
			else
			{
				if (parentRows != null)
				{
					int cnt=parentRows.I();
					for (int i=0;i<cnt;i++)
					{
						target.Add(this.MergeRow(parentRows.W(i),node.GetValues(),node.GetName()));
					}
				}
				else
				{
					// The nested layout drops leaves whose value list has no T(); the flat layout
					// keeps every leaf.
					if ((this.layout==ColumnWriter.LayoutNested))
					{
						if (node.GetValues().T()>0)
						{
							target.Add(node.GetValues());
						}
					}
					else
					{
						target.Add(node.GetValues());
					}
				}
			}
			node.Detach();
		}

		/// <summary>
		/// Fills a new ValueList seeded from row, then overlays the columns registered for
		/// groupPath with values from parent, or null where parent is shorter.
		/// </summary>
		private ValueList MergeRow(ValueList row,ValueList parent,string groupPath)
		{
			ValueList value=new ValueList();
			value.W(row);
			int columns=parent.T();
			if ((columns>value.T()))
			{
				value.y(columns);
			}
			GrowList<int> parentGroupCols=this.groupColumns.GetItem(groupPath);
			if ((parentGroupCols!=null))
			{
				int j=parentGroupCols.I();
				if (j > 0 && parentGroupCols.W(j - 1) >= value.T())
				{
					value.y(parentGroupCols.W(j - 1)+1);
				}
				IEnumerator enumerator=parentGroupCols.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						int i=(int)enumerator.Current;
						if ((i>=columns))
						{
							value.OB(null,i);
						}
						else
						{
							value.OB(parent.S(i),i);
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
			}
			return value;
		}

		/// <summary>
		/// Same overlay as MergeRow, done in place on row.
		/// </summary>
		private void CopyGroupValues(ValueList row,ValueList parent,string groupPath)
		{
			int cols=parent.T();
			if ((cols>row.T()))
			{
				row.y(cols);
			}
			GrowList<int> parentGroupCols=this.groupColumns.GetItem(groupPath);
			if ((parentGroupCols!=null))
			{
				int j=parentGroupCols.I();
				if (j > 0 && parentGroupCols.W(j - 1) >= row.T())
				{
					row.y(parentGroupCols.W(j - 1) + 1);
				}
				IEnumerator enumerator=parentGroupCols.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						int i=(int)enumerator.Current;
						if ((cols<=i))
						{
							row.OB(null,i);
						}
						else
						{
							row.OB(parent.S(i),i);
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
			}
		}

		/// <summary>
		/// Clears per-document state; a shared map and its index cache survive so column positions
		/// stay stable across documents.
		/// </summary>
		public void Reset()
		{
			if ((this.sharedColumnMap == false))
			{
				this.columnMap=new ColumnCollection();
				this.columnIndexes.Clear();
			}
			this.rows.Clear();
			this.groupColumns.Clear();
			this.emptyIndexes.Clear();
			this.groupPending=false;
			if ((this.currentGroupColumns!=null))
			{
				this.currentGroupColumns.Clear();
			}
			this.currentNode.Detach();
			this.currentNode=new PathNode2();
		}

		/// <summary>
		/// Gives the column name relative to the open group. At the root the whole xpath is used;
		/// otherwise the positions of the last '/' in the group name and in xpath decide which tail
		/// is kept. A shallower path, or a deeper one ending in '/', keeps "/", which NormalizeName
		/// turns into the separator alone.
		/// </summary>
		public string NormalizePath(string xpath)
		{
			string value="/";
			if ((this.HasCurrentNode()))
			{
				int indexOfLastSlash=this.currentNode.GetName().LastIndexOf('/');
				int indexOfNewPathSlash=xpath.LastIndexOf('/');
				if ((indexOfLastSlash==indexOfNewPathSlash))
				{
					if ((this.layout==ColumnWriter.LayoutNested))
					{
						if (indexOfNewPathSlash==0)
						{
							value=StringUtil2.d(xpath,1);
						}
						else
						{
							int attribIndex=xpath.LastIndexOf('@')+1;
							if ((attribIndex>indexOfNewPathSlash))
							{
								value=StringUtil2.d(xpath,attribIndex);
								string result=NormalizeName(value,pathSeparator);
								return result;
							}
						}
					}
					else
					{
						if ((xpath.EndsWith("/*")))
						{
							value=StringUtil2.U(xpath,0,indexOfNewPathSlash);
							indexOfNewPathSlash=value.LastIndexOf('/');
							value=StringUtil2.d(value,indexOfNewPathSlash+1);
						}
						else
						{
							value=StringUtil2.d(xpath,indexOfNewPathSlash+1);
						}
					}
				}
				else
				{
					if ((indexOfNewPathSlash>indexOfLastSlash && indexOfNewPathSlash!=xpath.Length - 1))
					{
						value=StringUtil2.d(xpath,indexOfLastSlash+1);
						if (this.layout!=ColumnWriter.LayoutNested || this.currentNode.GetName().Length>1)
						{
							value=StringUtil2.d(value,value.IndexOf('/')+1);
						}
					}
				}
			}
			else
			{
				value=xpath;
			}
			if (this.layout==ColumnWriter.LayoutNested & value.IndexOf('@')>0)
			{
				value=StringUtil.os(value,"@",string.Concat(pathSeparator));
			}
			string result2=NormalizeName(value,pathSeparator);
			return result2;
		}

		/// <summary>
		/// '/' and '[' become separator, ']' is dropped, and a backslash escapes a following '/' or
		/// backslash. Example with '.': "a/b[2]" gives "a.b.2" and "a\/b" gives "a/b". Each input
		/// char adds at most one output char, so a buffer the length of name is enough.
		/// </summary>
		public static string NormalizeName(string name,char separator)
		{
			char[] sb=new char[name.Length];
			int outIndex=0;
			bool justReplacedBackSlash=false;
			for (int j=0;j<name.Length;j++)
			{
				char ch=name[j];
				if ((ch=='/' || ch=='\\'))
				{
					// The previous output char is a backslash that was not itself made by an
					// escape, so this char overwrites it and stays literal. The continue skips the
					// flag reset, so an escaped backslash followed by '/' gives a backslash, then
					// the separator.
					if ((outIndex!=0 && sb[outIndex-1]=='\\' && !justReplacedBackSlash))
					{
						outIndex--;
						sb[outIndex]=ch;
						outIndex++;
						justReplacedBackSlash=true;
						continue;
					}
					sb[outIndex]=((ch=='\\')? '\\':separator);
					outIndex++;
				}
				else
				{
					if ((ch=='['))
					{
						sb[outIndex]=separator;
						outIndex++;
					}
					else
					{
						if ((ch!=']'))
						{
							sb[outIndex]=ch;
							outIndex++;
						}
					}
				}
				justReplacedBackSlash=false;
			}
			return new string(sb,0,outIndex);
		}
	}
}
