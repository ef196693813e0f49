/*
 * Turns a stream of nested path events and key/value writes into flat rows of column values.
 * Callers push and pop paths as they enter and leave nested elements and write values in between.
 * Each pushed path becomes a PathNode under the current one, and each new key gets a column index
 * whose name comes from the key path. Values go into the current node's value list at that index,
 * and a repeated value for one slot is combined according to valueMode. When the path returns to
 * the root, CollectRows walks the node tree, copies ancestor values into descendant rows and joins
 * sibling groups, then queues the finished rows for HasPendingRows and DequeueRow.
 */
using System;

namespace SqlFunctions{
	internal class RecordFlattener{
    /// <summary>
    /// JoinMode and CollectMode choose how a second value for a filled slot is stored. FlatMode and
    /// HierarchicalMode choose how ResolvePath builds names and which leaves CollectRows keeps.
    /// These are plain static fields, not constants.
    /// </summary>
    protected internal static int      JoinMode = 0,CollectMode = 1, FlatMode = 0,HierarchicalMode = 1;
    /// <summary>
    /// Maps column name to column index; its count is both the next free index and the width rows
    /// are grown to.
    /// </summary>
    private PropertyMap columns;
    private PathNode currentNode;
    /// <summary>
    /// Finished rows waiting for DequeueRow. While the path is at the root, every new value is also
    /// appended to each of them.
    /// </summary>
    private TypedList<ObjectList>     rows;
    /// <summary>
    /// Maps key path to column index, so each key is named and numbered once.
    /// </summary>
    private TypedHashtable<string, int>   columnIndexes;
    /// <summary>
    /// Maps path to the column indexes first created under it; FillRow and MergeRow use this to
    /// copy a node's own columns into rows below it. The empty key holds the root's list.
    /// </summary>
    private TypedHashtable<string, TypedList<int>> pathIndexes;
    /// <summary>
    /// The same list object that pathIndexes stores for the current path, so adding to it updates
    /// that entry.
    /// </summary>
    private TypedList<int>                currentIndexes;
    private TypedHashtable<string, string>    columnNames;

    private int     pathMode = FlatMode,
                            valueMode = JoinMode;
    private char            pathSeparator = '.';
    private string             valueSeparator = ",";
    private bool              lowerCaseNames = true,
                              trackColumnNames = false,
                                isShared = false,
                              reuseColumns = false;
    /// <summary>
    /// Columns that got a null in the current node and may still receive a second value;
    /// isCollecting is switched on when one is added and off when the list empties.
    /// </summary>
    internal TypedList<int>  pendingIndexes = new TypedList<int>();
    internal bool            isCollecting = false;


        /// <summary>
        /// Starts at an empty root node with no parent; throughout the class, HasParent being false
        /// means "at the root".
        /// </summary>
        public RecordFlattener(){
            columns  = new PropertyMap();
            currentNode  = new PathNode();
            rows = new TypedList<ObjectList>();
            columnIndexes  = new TypedHashtable<string, int>();
            pathIndexes = new TypedHashtable<string, TypedList<int>>();
            columnNames = new TypedHashtable<string, string>();
        }
		
        public void SetValueSeparator(string separator){
            this.valueSeparator = separator;
        }

        /// <summary>
        /// After this call, RegisterColumn and RegisterIndex lock while writing, and Reset keeps
        /// the columns and key indexes.
        /// </summary>
        public void SetColumns(PropertyMap map){
            columns = map;
            this.isShared = true;
        }

        public string GetCurrentPath(){
            string path = currentNode.GetName();
            return path;
        }
		
        public PropertyMap GetColumns(){
            PropertyMap map = columns;
            return map;
        }
		
        public TypedHashtable<string, string> GetColumnNames(){
            TypedHashtable<string, string> names = columnNames;
            return names;
        }
		
        public bool HasPendingRows(){
            bool pending = rows.GetCount() > 0;
            return pending;
        }
		
        /// <summary>
        /// Returns rows in the order FlushRows queued them; element 0 is read without a check, so
        /// call HasPendingRows first.
        /// </summary>
        public ObjectList DequeueRow(){
            ObjectList row = rows.GetElement(0);
            rows.RemoveAtPosition(0);
            return row;
        }
		
        public bool HasParent(){
            bool hasParent = currentNode.GetParent() != null;
            return hasParent;
        }
		
        /// <summary>
        /// A known path reuses its index list, and pushing the path that is already current adds no
        /// node. Any other push creates a child node, so repeated elements become sibling nodes.
        /// </summary>
        public void PushPath(string path){
            PathNode node;
            if (pathIndexes.ContainsKey(path)){
                currentIndexes = pathIndexes.GetItem(path);
                if (currentNode.GetName().Equals(path)){
                    return;
                }
            }
            else{
                // Leaving the root for a new path: the root's indexes are saved under its empty
                // name before currentIndexes is replaced.
                if (!this.HasParent() && currentIndexes != null && currentIndexes.GetCount() > 0){
                    pathIndexes.SetItem("", currentIndexes);
                }
                currentIndexes = new TypedList<int>();
                pathIndexes.SetItem(path, currentIndexes);
            }
            node = new PathNode();
            node.SetName(path);
            node.SetParent(currentNode);
            currentNode.AddChild(node);
            currentNode = node;
        }
		
        /// <summary>
        /// PopPath ignores its argument and always moves one level up.
        /// </summary>
        public void ExitPath(){
            PopPath(currentNode.GetName());
        }
		
        public void PopPath(string path){
            if (!this.HasParent()){
                return ;
            }
            currentNode = currentNode.GetParent();
            // currentIndexes still belongs to the path being left, so its columns stop waiting for
            // a second value once their node closes.
            if (isCollecting){
                foreach (int index in currentIndexes)
                {
                    pendingIndexes.RemoveElement(index);
                }
                if (pendingIndexes.GetCount() == 0){
                    isCollecting = false;
                }
            }
            // Back at the root, the whole tree is turned into queued rows and detached.
            if (!this.HasParent()){
                this.FlushRows(currentNode);
                currentIndexes = null;
            }
            else{
                currentIndexes = pathIndexes.GetItem(currentNode.GetName());
            }
        }
		
        public void WriteEntry(string key, string value){
            this.WriteValue(key, null, value);
        }
		
        public void WriteValue(string key, string name, string value){
            this.WriteValue(key, null, name, value);
        }
		
        /// <summary>
        /// A key is resolved to a column only the first time it is seen. Later writes reuse the
        /// stored index and ignore prefix and name.
        /// </summary>
        public void WriteValue(string key, string prefix, string name, string value){
            int index = -1;
            if (!columnIndexes.ContainsKey(key)){
                if (Utilities.IsNullOrEmpty(name)){
                    name = Utilities.UnescapeJson(this.ResolvePath(key));
                }
                if (!Utilities.IsNullOrEmpty(prefix)){
                    name = prefix + name;
                }
                if (lowerCaseNames){
                    name = name.ToLower();
                }
                // With reuseColumns, a key whose derived name already exists shares that column
                // instead of getting a new one.
                if (reuseColumns && columns.ContainsKey(name)){
                    index = (int)columns.GetValue(name);
                    this.RegisterIndex(key, index);
                }
                else{
                    // On a name clash, each pass prefixes the name with more of the current path.
                    // For example, at path "/a/b" with "x" taken, the first pass gives "b.x". The
                    // loop stops once the name is free or parentPath holds no '/'.
                    string parentPath = GetCurrentPath();
                    string candidate = name;
                    while (parentPath.IndexOf('/') > -1 && columns.ContainsKey(candidate)){
                        int slash = parentPath.LastIndexOf('/');
                        parentPath = StringSlicer.g(parentPath, 0, slash);
                        candidate = NormalizePath(GetCurrentPath().Substring(slash + 1), pathSeparator) + pathSeparator + name;
                        if (lowerCaseNames){
                            candidate = candidate.ToLower();
                        }
                    }
                    name = candidate;
                    // New columns are numbered in order, so the new index equals the column count
                    // before registration.
                    index = columns.GetCount();
                    this.RegisterIndex(key, index);
                    this.RegisterColumn(name, index);
                }
                // A guard against runaway column creation, such as when the path does not match
                // the input structure.
                if (columns.GetCount() > 250000){
                    throw new DetailedException("OutputNode", "Too many columns have been identified.  Please ensure your path is set correctly based on the file structure.");
                }
                // Writes at the root before any PushPath have no list yet.
                if (currentIndexes == null){
                   currentIndexes = new TypedList<int>();
                }
                currentIndexes.Add(index);
                if (trackColumnNames){
                    columnNames.SetItem(lowerCaseNames ? name.ToLower() : name, key);
                }
            }
            else{
                index = columnIndexes.GetItem(key);
            }
            // The current column count is passed so the row can be grown to hold every column
            // known so far.
            this.AppendValue(currentNode, index, columns.GetCount(), value);
        }
		
        private void RegisterColumn(string name, int index){
            // A shared map is locked on itself while written; otherwise it is written directly.
            if (this.isShared){
                lock (columns){
                    columns.ReplaceValue(lowerCaseNames ? name.ToLower() : name, index);
                }
            }
            else{
                columns.ReplaceValue(lowerCaseNames ? name.ToLower() : name, index);
            }
        }
		
        private void RegisterIndex(string key, int index){
            if (this.isShared){
                lock (columnIndexes){
                    columnIndexes.SetItem(key, index);
                }
            }
            else{
                columnIndexes.SetItem(key, index);
            }
        }
		
        /// <summary>
        /// Blanks the key's column in the current node and, at the root, in every queued row. Keys
        /// that were never written are ignored.
        /// </summary>
        public void FillNullRows(string key){
            if (columnIndexes.ContainsKey(key)){
                int index = columnIndexes.GetItem(key);
                currentNode.GetValues().SetItem(null, index);
                if (!this.HasParent()){
                    for (int row = 0; row < rows.GetCount(); row++){
                        rows.GetElement(row).SetItem(null, index);
                    }
                }
            }
        }
		
        /// <summary>
        /// The current node is written with isCurrent true. At the root, queued rows get the value
        /// too, but without pending tracking.
        /// </summary>
        private void AppendValue(PathNode node, int index, int count, string value){
            this.AppendToRow(node.GetValues(), index, count, value, true);
            if (!this.HasParent()){
                for (int row = 0; row < rows.GetCount(); row++){
                    this.AppendToRow(rows.GetElement(row), index, count, value, false);
                }
            }
        }
		
        private void AppendToRow(ObjectList row, int index, int count, string value, bool isCurrent){
            ObjectList values;
            // Grows a short row to count slots; index is always below count, because count is
            // taken after the column is registered.
            if (count >= row.GetCount()){
                row.Capacity = count;
                row.Truncate(count);
            }
            object existing = row.GetItem(index);
            // A null slot whose index is pending held a written null, so the new value is combined
            // with it rather than replacing it.
            if (existing == null){
                int pending = -1;
                if (isCurrent){
                    pending = isCollecting ? pendingIndexes.IndexOf(index) : -1;
                }
                if (pending >= 0){
                    // In CollectMode a null followed by "v" becomes "[null],v" with the default
                    // separator. Otherwise the slot becomes the list [null, v].
                    if (valueMode == CollectMode){
                        if (value == null){
                            value = "[null]";
                        }
                        row.SetItem("[null]" + this.valueSeparator + value, index);
                    }
                    else{
                        values = new ObjectList(2);
                        values.Add(null);
                        values.Add(value);
                        row.SetItem(values, index);
                    }
                    if (isCurrent){
                        pendingIndexes.PopAt(pending);
                        if (pendingIndexes.GetCount() == 0){
                            isCollecting = false;
                        }
                    }
                }
                else{
                    row.SetItem(value, index);
                    // A written null is remembered so that a later value for this slot keeps the
                    // null as its first entry.
                    if (isCurrent && value == null){
                        pendingIndexes.Add(index);
                        isCollecting = true;
                    }
                }
            }
            else{
                // A slot that already holds a list just grows.
                if (existing is ObjectList){
                    ((ObjectList)existing).Add(value);
                }
                else{
                    // Example: existing "a" followed by null gives "a,[null]" in CollectMode, and
                    // the list ["a", null] otherwise.
                    if (valueMode == CollectMode){
                        if (value == null){
                            value = "[null]";
                        }
                        row.SetItem((string)existing + this.valueSeparator + value, index);
                    }
                    else{
                        values = new ObjectList(2);
                        values.Add((string)existing);
                        values.Add(value);
                        row.SetItem(values, index);
                    }
                }
            }
        }
		
        private void FlushRows(PathNode node){
            CollectRows(node, rows, null);
        }
		
        /// <summary>
        /// Recursively turns node's subtree into rows added to target. previous carries the rows of
        /// an earlier sibling group, which leaves merge with their own values. Every visited node
        /// is detached at the end.
        /// </summary>
        private void CollectRows(PathNode node, TypedList<ObjectList> target, TypedList<ObjectList> previous){
            int childCount = node.GetChildren().GetCount();
            if (childCount > 0){
                // The children fall into runs with the same name. Example: children x, x, y. Both
                // x nodes add rows to one group. When y starts, that group becomes previous, and
                // y's leaves emit one merged row per x row. Only the last group reaches target.
                if (node.IsBranchMarked()){
                    TypedList<ObjectList> group = new TypedList<ObjectList>();
                    string groupName = node.GetChildren().GetElement(0).GetName();
                    for (int child = 0; child < childCount; child++){
                        PathNode childNode = node.GetChildren().GetElement(child);
                        if (!groupName.Equals(childNode.GetName())){
                            previous = group;
                            group = new TypedList<ObjectList>();
                            groupName = childNode.GetName();
                        }
                        int start = group.GetCount();
                        this.CollectRows(childNode, group, previous);
                        for (int row = start; row < group.GetCount(); row++){
                            // Each row produced by this child also receives this node's own
                            // columns.
                            FillRow(group.GetElement(row), node.GetValues(), node.GetName());
                        }
                    }
                    int groupCount = group.GetCount();
                    for (int row = 0; row < groupCount; row++){
                        target.Add(group.GetElement(row));
                    }
                    // Clears the local group after its rows have been copied into target.
                    group.Clear();
                }
                else{
                    for (int child = 0; child < childCount; child++){
                        int start = target.GetCount();
                        // Non-branching children add rows to target directly and pass previous
                        // down unchanged.
                        this.CollectRows(node.GetChildren().GetElement(child), target, previous);
                        for (int row = start; row < target.GetCount(); row++){
                            FillRow(target.GetElement(row), node.GetValues(), node.GetName());
                        }
                    }
                }
            }
            else{
                // A leaf under a joined group emits a copy of every previous row, overlaid with
                // this leaf's path columns.
                if (previous != null){
                    int previousCount = previous.GetCount();
                    for (int row = 0; row < previousCount; row++){
                        target.Add(this.MergeRow(previous.GetElement(row), node.GetValues(), node.GetName()));
                    }
                }
                else{
                    // In hierarchical mode only leaves with values become rows; the value list
                    // itself is added, not a copy.
                    if (pathMode == HierarchicalMode){
                        if (node.GetValues().GetCount() > 0){
                            target.Add(node.GetValues());
                        }
                    }
                    else{
                        // In flat mode an empty leaf is still kept if its parent has a non-empty
                        // name and values, so the parent's columns get a row.
                        if (node.GetValues().GetCount() > 0 || (node.GetParent() != null && !Utilities.IsNullOrEmpty(node.GetParent().GetName()) && node.GetParent().GetValues().GetCount() > 0)){
                            target.Add(node.GetValues());
                        }
                    }
                }
            }
            // Clears the parent and children links but keeps values, which queued rows may share.
            node.Detach();
        }
		
        /// <summary>
        /// Like FillRow but on a copy, so one previous row can be merged with several leaves.
        /// Example: parent count 3, path indexes [1, 4], source of length 2. The copy grows to 3,
        /// then to 5, and gets slot 1 from the parent and slot 4 set to null.
        /// </summary>
        private ObjectList MergeRow(ObjectList source, ObjectList parentValues, string path){
            ObjectList merged = new ObjectList();
            merged.AddAll(source);
            int parentCount = parentValues.GetCount();
            TypedList<int> indexes;
            int count;
            if (parentCount > merged.GetCount()){
                merged.Truncate(parentCount);
            }
            indexes = pathIndexes.GetItem(path);
            if (indexes != null){
                count = indexes.GetCount();
                // Grows the row to cover the last index recorded for the path.
                if (count > 0 && indexes.GetElement(count - 1) >= merged.GetCount()){
                    merged.Truncate(indexes.GetElement(count - 1) + 1);
                }
                foreach (int index in indexes)
                {
                    if (index < parentCount){
                        merged.SetItem(parentValues.GetItem(index), index);
                    }
                    else{
                        merged.SetItem(null, index);
                    }
                }
            }
            return merged;
        }
		
        /// <summary>
        /// Copies into row, in place, the parent's values for the columns first created under path;
        /// columns beyond the parent's length become null.
        /// </summary>
        private void FillRow(ObjectList row, ObjectList parentValues, string path){
           int parentCount = parentValues.GetCount();
           TypedList<int> indexes;
           int count;
           if (parentCount > row.GetCount()){
                row.Truncate(parentCount);
           }
           indexes = pathIndexes.GetItem(path);
           if (indexes != null){
                count = indexes.GetCount();
                if (count > 0 && indexes.GetElement(count - 1) >= row.GetCount()){
                    row.Truncate(indexes.GetElement(count - 1) + 1);
                }
                foreach (int index in indexes)
                {
                    if (parentCount > index){
                        row.SetItem(parentValues.GetItem(index), index);
                    }
                    else{
                        row.SetItem(null, index);
                    }
                }
            }
        }
		
        /// <summary>
        /// A shared column map and key table survive the reset, so column numbering stays
        /// consistent across instances.
        /// </summary>
        public void Reset(){
            if (!this.isShared){
                columns = new PropertyMap();
                columnIndexes.Clear();
            }
            rows.Clear();
            pathIndexes.Clear();
            if (currentIndexes != null){
                currentIndexes.Clear();
            }
            // Unlinks the old tree before starting a fresh root.
            currentNode.Detach();
            currentNode = new PathNode();
        }

        /// <summary>
        /// Derives a column name from a key path relative to the current node, then normalizes it
        /// with pathSeparator. At the root, the key path is used whole. If neither branch below
        /// matches, the name stays "/".
        /// </summary>
        public string ResolvePath(string path){
            string name = "/";
            int currentSlash, slash, at;
            if (HasParent()){
                currentSlash = currentNode.GetName().LastIndexOf('/');
                slash = path.LastIndexOf('/');
                // The key's last '/' is at the same position as the current path's last '/'.
                if (currentSlash == slash){
                    if (pathMode == HierarchicalMode){
                        if (slash == 0){
                            name = StringSlicer.c(path, 1);
                        }
                        else{
                            at = path.LastIndexOf('@') + 1;
                            // In hierarchical mode, an '@' after the last '/' makes the name come
                            // from just past the '@', returned early and skipping the '@'
                            // replacement below.
                            if (at > slash){
                                name = StringSlicer.c(path, at);
                                return NormalizePath(name, pathSeparator);
                            }
                        }
                    }
                    else{
                        if (path.EndsWith("/*")){
                            name = StringSlicer.g(path, 0, slash);
                            slash = name.LastIndexOf('/');
                            name = StringSlicer.c(name, (slash + 1));
                        }
                        else{
                            name = StringSlicer.c(path, (slash + 1));
                        }
                    }
                }
                // A key deeper than the current path, not ending in '/'.
                if (slash > currentSlash && slash != (path.Length - 1)){
                    name = StringSlicer.c(path, (currentSlash + 1));
                    // Except in hierarchical mode at a current path of length 0 or 1,
                    // StringSlicer.c is applied again from just past the name's first '/'.
                    if (!(pathMode == HierarchicalMode && currentNode.GetName().Length <= 1)){
                        name = StringSlicer.c(name, (name.IndexOf('/') + 1));
                    }
                }
            }
            else{
                name = path;
            }
            if (pathMode == HierarchicalMode && name.IndexOf('@') > 0){
                name = Utilities.ReplaceIfNotEmpty(name, "@", pathSeparator.ToString());
            }
            return NormalizePath(name, pathSeparator);
        }

        /// <summary>
        /// Maps '/' and '[' to separator and drops ']'. A backslash before '/' or '\' makes that
        /// character literal. Example with '.': "a/b[0]" gives "a.b.0", and "a\/b" gives "a/b". The
        /// buffer never needs more than path.Length characters.
        /// </summary>
        public static string NormalizePath(string path, char separator){
            char[] buffer = new char[path.Length];
            int length = 0;
            bool escaped = false;
            for (int position = 0; position < path.Length; position++){
                char current = path[position];
                if (current == '/' || current == '\\'){
                    // An unescaped preceding backslash is overwritten by this character, and
                    // escaped stops a third character from pairing with it.
                    if (length != 0 && buffer[length - 1] == '\\' && !escaped){
                        buffer[length - 1] = current;
                        escaped = true;
                        continue;
                    }
                    buffer[length] = current == '\\' ? '\\' : separator;
                    length++;
                }
                else if (current == '['){
                    buffer[length] = separator;
                    length++;
                }
                else if (current != ']'){
                    buffer[length] = current;
                    length++;
                }
                escaped = false;
            }
            return new string(buffer, 0, length);
        }
	}
    /// <summary>
    /// A node in the path tree: its name is the pushed path, values holds the row slots written
    /// while it was current, and children are the paths pushed under it in order.
    /// </summary>
    internal sealed class PathNode{
        private string name = "";
        private ObjectList values = new ObjectList();
        private PathNode parent = null;
        private TypedList<PathNode> children = new TypedList<PathNode>();
        /// <summary>
        /// Set once a non-root node gets children with differing names; CollectRows then joins its
        /// sibling groups.
        /// </summary>
        private bool branchMarked = false;
        public PathNode(){
        }
        public string GetName(){
            string nodeName = this.name;
            return nodeName;
        }
        public void SetName(string nodeName){
            this.name = nodeName;
        }
        public PathNode GetParent(){
            PathNode node = parent;
            return node;
        }
        public void SetParent(PathNode node){
            parent = node;
        }
        public TypedList<PathNode> GetChildren(){
            TypedList<PathNode> nodes = children;
            return nodes;
        }
        public void AddChild(PathNode child){
            int count;
            // A root node is never marked, and once set the mark is not cleared here. The mark is
            // set when a new child's name differs from the last child's name.
            if (parent != null && !branchMarked){
                count = GetChildren().GetCount();
                if (count > 0 && !GetChildren().GetElement(count - 1).GetName().Equals(child.GetName())){
                    SetBranchMarked(true);
                }
            }
            children.Add(child);
        }
        public ObjectList GetValues(){
            ObjectList list = values;
            return list;
        }
        public void SetBranchMarked(bool marked){
            branchMarked = marked;
        }
        public bool IsBranchMarked(){
            bool marked = branchMarked;
            return marked;
        }
        /// <summary>
        /// Values are kept because queued rows may be this node's value list itself.
        /// </summary>
        public void Detach(){
            parent = null;
            children.Clear();
        }
	}
}
