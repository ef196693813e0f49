/*
 * Builds and searches trees of field-path segments that map dotted document paths to result column
 * names and positions. ParseDelimited and BuildFromColumns merge all paths into one tree that
 * shares common prefixes, while ParseRecords builds a separate chain per path. Leaves carry the
 * column name in Path and the path's position in Index. Searches run depth-first by Path, and
 * ToTree collects every leaf into a name-to-index map.
 */
using System;

namespace MongoDbProvider
{
	internal sealed class PathNode
	{
		/// <summary>
		/// '.' is the default segment separator used by ParseRecord.
		/// </summary>
		private static char Separator = ".".ToCharArray()[0];
		public PathNode Parent;
		public ItemList<PathNode> Children;
		public string Name;
		public string Path;
		public int Index = -1;
		public bool IsLeaf = false;

        /// <summary>
        /// Follows only the first child at each level and joins the non-null names with the second
        /// argument between them; for a root with no name, then a, then b, and ".", the result is
        /// "a.b".
        /// </summary>
        public static string BuildPathString(PathNode root, string fullPathName)
        {
            TextBuffer x = new TextBuffer();
            
            while(true)
            {
                if (x.n() > 0){
                    x.lz(fullPathName);
                }
		        if(root.Name != null){
                    x.lz(root.Name);
		        }
                if (root.Children != null && root.Children.MW() > 0)
                {
                    root = root.Children.sV(0);
                }
                else break;
            }

            return x.ToString();
        }

        public static PathNode ParseRecord(string path, string columnNames)
        {
            char sep = Separator;
            return ParseDelimited(path, columnNames, ",", sep);
        }

        /// <summary>
        /// A path string without the delimiter becomes one branch with Index 0. Otherwise part i of
        /// the paths is paired with part i of the names, giving Index i even when earlier empty
        /// parts were skipped. For "a.b,a.c" with "x,y", the tree is a with leaves b (x, 0) and c
        /// (y, 1).
        /// </summary>
        public static PathNode ParseDelimited(string path, string columnNames, string del, char globalSeparator)
        {
            PathNode root = new PathNode();

            if (path.IndexOf(del) < 0)
            {
                // Any exception while splitting or adding is swallowed, and the root is returned
                // as built so far.
                try
                {
                    root.Children = new ItemList<PathNode>(1);

                    object[] ret = StringUtil.kc(path, globalSeparator, true);

                    AddPath(root, ret, 0, columnNames, 0);
                }
                catch (Exception e)
                {

                }
                return root;
            }
            else
            {
                string[] pathParts = StringUtil.tD(path, del);
                string[] columnParts = StringUtil.tD(columnNames, del);

                for (int i = 0; i < pathParts.Length; i++)
                {
                    string columnName = columnParts[i];
                    string pathPart = pathParts[i];

                    if (StringUtil.IsEmpty(pathPart)){
                        continue;
                    }

                    try
                    {
                        object[] ret = StringUtil.kc(pathPart, globalSeparator, true);

                        AddPath(root, ret, 0, columnName, i);
                    }
                    catch (Exception e)
                    {
                    }
                }
                return root;
            }
        }

        /// <summary>
        /// Column names become the paths and aliases become the leaf names, each joined with commas
        /// before parsing. A single column has no comma, so it takes the single-path branch, still
        /// with Index 0.
        /// </summary>
        public static PathNode BuildFromColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, char sep)
        {
            TextBuffer sxw1 = new TextBuffer();
            TextBuffer sxw2 = new TextBuffer();

            for (int i = 0; i < columns.Size(); ++i)
            {
                EvdeFen.Sql.SqlColumn sqlColumn = columns.Get(i);
                string alias = sqlColumn.GetAlias();
                string columnName = sqlColumn.GetColumnName();

                if(sxw1.n() > 0)
                {
                    sxw1.lz(",");
                }
                sxw1.lz(columnName);

                if(sxw2.n() > 0){
                    sxw2.lz(",");
                }
                sxw2.lz(alias);
            }

            return ParseDelimited(sxw1.ToString(), sxw2.ToString(), ",", sep);
        }

		public static PathNode[] ParseDotRecords(string path, string columnNames)
		{
			char sep = ".".ToCharArray()[0];
			return ParseRecords(path, columnNames, ",", sep);
		}

		/// <summary>
		/// Each surviving part yields its own root, and both that root and its leaf carry Index i.
		/// Skipped or failing parts leave no entry, so array position and Index can differ.
		/// </summary>
		public static PathNode[] ParseRecords(string path, string columnNames, string del, char globalSeparator)
		{
			string[] pathParts = StringUtil.tD(path, del);
			string[] columnParts = StringUtil.tD(columnNames, del);

			ColumnCollection<PathNode> rootList = new ColumnCollection<PathNode>();
					

			for (int i = 0; i < pathParts.Length; i++)
			{
				string columnName = columnParts[i];
				string pathPart = pathParts[i];

				if (StringUtil.IsEmpty(pathPart)){
					continue;
				}

				try
				{
					object[] ret = StringUtil.kc(pathPart, globalSeparator, true);

					rootList.Add(BuildChain(ret, columnName, i));
				}
				catch (Exception e)
				{
				}
			}

			PathNode[] values = new PathNode[rootList.B()];
			for (int i = 0; i < rootList.B(); i++){
				values[i] = rootList.O(i);
			}	
			return values;		
		}

		private static PathNode BuildChain(object[] ret, string columnName, int partIndex)
		{
			PathNode root = new PathNode();
			root.Index = partIndex;

			PathNode current = root;

			for(int i = 0; i < ret.Length; i++)
			{					
				PathNode cnode = new PathNode();
				cnode.Name = (string) ret[i];

				current.AddChild(cnode);
				current = cnode;
			}
			current.Index = partIndex;
			current.IsLeaf = true;		
			current.Path = columnName;
			
			return root;
		}
		
		/// <summary>
		/// Reuses an existing child for each segment, so shared prefixes merge. The last segment
		/// marks the leaf, and a second path ending on the same node overwrites its Path and Index.
		/// </summary>
		private static void AddPath(PathNode root, object[] ret, int level, string columnName, int partIndex)
		{
			if (ret.Length <= level){
				return;
			}

			object v = ret[level];
			string rStr = "" + v;
			
			PathNode parent = root.FindChild(rStr);

			if (parent == null){
				parent = new PathNode();
				parent.Name = rStr;				
				root.AddChild(parent);
			}

			if (level == ret.Length - 1){
				parent.IsLeaf = true;				
				parent.Path = columnName;
				parent.Index = partIndex;
			}else{
				AddPath(parent, ret, level + 1, columnName, partIndex);
			}
		}

		public void AddChild(PathNode child)
		{
			if (Children == null){
				Children = new ItemList<PathNode>();
			}

			Children.Add(child);
			child.Parent = this;		
		}

		public PathNode FindChild(string n)
		{
			if (Children == null){
				return null;
			}
		
			int len = Children.MW();

			for(int i = 0; i < len; i++)
			{
				PathNode current = Children.sV(i);

				if (n.Equals(current.Name)){
					return current;
				}

				// A "[]" child stands for any array position, so a numeric segment such as "3"
				// joins it.
				if ("[]".Equals(current.Name) && IsInteger(n)){
					return current;
				}
			}
			return null;
		}

		private PathNode FindColumn(string column)
		{	
			PathNode result = PathNode.FindNode(column, this);
			return result;
		}

		public int GetIndex(string column)
		{
			PathNode result = FindColumn(column);

			if (result != null)
			{
				return result.Index;		
			}
			return -1;
		}

		/// <summary>
		/// Preorder search: checks the node itself, then its children in order, and returns the
		/// first match.
		/// </summary>
		private static PathNode FindNode(string column, PathNode node)
		{
			if (node == null)
			{
				return null;
			}
			
			if (column.Equals(node.Path))
			{
				return node;
			}
			
			PathNode result = null;

			int numChildren = 0;

			if (node.Children != null)
			{
				numChildren = node.Children.MW();
			}

			for(int i = 0; i < numChildren; i++)
			{
				PathNode nodeChild = node.Children.sV(i);

				PathNode check = PathNode.FindNode(column, nodeChild);

				if (check != null)
				{
					result = check;
					break;
				}
			}
					
			return result;
		}

		public ParameterMap ToTree()
		{
			ParameterMap ht = new ParameterMap();			
		
			CollectIndexes(this, ht);

			return ht;
		}

		/// <summary>
		/// True only when int.Parse succeeds, so values out of int range or containing other text
		/// give false.
		/// </summary>
		public static bool IsInteger(string s)
		{
			bool success = false;

			try{
				int i = int.Parse(s);
				success = true;
			}catch(Exception e){

			}	
			
			return success;			
		}

		/// <summary>
		/// Adds every leaf in the subtree to the map, keyed by Path with its Index.
		/// </summary>
		private static void CollectIndexes(PathNode node, ParameterMap ht)
		{
			if (node.IsLeaf)
			{
				ht.c(node.Path, node.Index);
			}
			if (node.Children != null)
			{
				using (ItemEnumerator<PathNode> enm = node.Children.c())
				{
					while(enm.MoveNext()){
						PathNode child = enm.Current;
						CollectIndexes(child, ht);
					}
				}
			}
		}		
	}
}
