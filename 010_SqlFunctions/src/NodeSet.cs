namespace SqlFunctions {
    using System.Collections.Generic;

    /// <summary>
    /// Set of expression nodes.
    /// </summary>
    internal class NodeSet : HashSet<INode> {
        /// <summary>
        /// Initializes a new instance of the NodeSet class.
        /// </summary>
        public NodeSet() {
        }
    }
}
