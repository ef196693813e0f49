/*
 * Turns a value node into a flat list of alternating name and value entries, skipping empty or
 * excluded names and names whose first value is empty. Names come from the node's hashtable keys
 * when it holds record data, and from its name list otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace SqlFunctions
{
    internal sealed class NameCollector
    {
        /// <summary>
        /// Buffer reused across calls; CollectNames returns a copy, so a returned list is not
        /// changed by the next call.
        /// </summary>
        private List<string> pairs;
        private string[] excludedNames;

        public NameCollector(string[] excludedNames)
        {
            this.excludedNames = excludedNames;
        }

        public List<string> CollectNames(IValueNode node)
        {
            if (this.pairs == null)
                this.pairs = new RecordList<string>(30);
            else
                this.pairs.Clear();
            if (node.HasRecordData())
            {
                Hashtable values = node.GetHashtable();
                // Hashtable enumeration order is unspecified, so the order of the pairs may differ
                // from insertion order.
                foreach (object key in values.Keys)
                {
                    NameCollector.AddPair((RecordList<string>)this.pairs, node, (string)key, this.excludedNames);
                }
            }
            else
            {
                string[] names = node.GetNames();
                for (int index = 0; index < names.Length; ++index)
                {
                    NameCollector.AddPair((RecordList<string>)this.pairs, node, names[index], this.excludedNames);
                }
            }
            // Returns null rather than an empty list when no name qualified.
            if (this.pairs.Count <= 0)
            {
                return null;
            }
            else
            {
                return new List<string>(this.pairs.ToArray());
            }
        }

        private static void AddPair(RecordList<string> target, IValueNode node, string name, string[] excluded)
        {
            if (!(StringUtil.IsNullOrEmpty(name) || StringUtil.Contains(excluded, name)))
            {
                // Only the value at index 0 is read; a name whose value there is empty adds
                // nothing.
                string value = node.GetIndexedValue(name, 0);
                if (!StringUtil.IsNullOrEmpty(value))
                {
                    target.Add(name);
                    target.Add(value);
                }
            }
        }
    }
}
