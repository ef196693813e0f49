/*
 * Builds a tree of report-list entries from XML. ReportTree.PopulateFromXml walks only the direct
 * children of the given element and hands each "entity" child to a new TreeNodeResource. That node
 * recurses into its own "entity" children and copies every other child element onto the property
 * of the same name. The finished tree is read through the entity arrays, which carry XmlElement
 * names for XML serialization, or is turned into JSON by GetJsonString.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.Serialization;
using WebReports.Api.Common;

namespace WebReports.Rest.Services
{
    [XmlRoot("reportlist")]
    public class ReportTree
    {
        private List<TreeNodeResource> _entity;
        [XmlElement("entity")]
        public TreeNodeResource[] entity
        {
            get
            {
                // The backing list stays null until the first entity is added, so a list with no
                // entity elements gives null, not an empty array. Each read returns a fresh array
                // copy.
                if(_entity == null)
                    return null;
                return _entity.ToArray();
            }
            set
            {
                _entity = value.ToList();
            }
        }

        public string GetJsonString()
        {
            return Json.Serialize(entity);
        }

        public void PopulateFromXml(string xml)
        {
            var doc = new XmlDoc();
            doc.LoadXml(xml);
            // Only the root element of the document is walked, so the list must be the document's
            // root element.
            PopulateFromXml(doc.DocumentElement);
        }

        public void PopulateFromXml(System.Xml.XmlNode xmlNode)
        {
            foreach(System.Xml.XmlNode node in xmlNode.ChildNodes)
            {
                // Children with any other name are ignored at the list level.
                if(node.Name == "entity")
                {
                    var newEntity = new TreeNodeResource();
                    newEntity.PopulateFromXml(node);
                    if(_entity == null)
                        _entity = new List<TreeNodeResource>();
                    _entity.Add(newEntity);
                }
            }
        }
    }

    public class TreeNodeResource
    {
        public string name { get; set; }
        public bool leaf_flag { get; set; }
        public bool readonly_flag { get; set; }
        public string type { get; set; }
        public string user { get; set; }

        private List<TreeNodeResource> _entity;
        [XmlElement("entity")]
        public TreeNodeResource[] entity
        {
            get
            {
                if(_entity == null)
                    return null;
                return _entity.ToArray();
            }
            set
            {
                _entity = value.ToList();
            }
        }

        public void PopulateFromXml(System.Xml.XmlNode xmlNode)
        {
            // Nested entity elements become child nodes at any depth, each parsed by the same
            // method.
            foreach(System.Xml.XmlNode node in xmlNode.ChildNodes)
            {
                if(node.Name == "entity")
                {
                    var newEntity = new TreeNodeResource();
                    newEntity.PopulateFromXml(node);
                    if(_entity == null)
                        _entity = new List<TreeNodeResource>();
                    _entity.Add(newEntity);
                }
                else
                {
                    // GetProperty matches the element name exactly and case-sensitively. For
                    // example, <leaf_flag>true</leaf_flag> sets leaf_flag through
                    // ChangeType("true", bool). An element with no matching property is skipped,
                    // and text that cannot be converted makes ChangeType throw.
                    System.Reflection.PropertyInfo pro = GetType().GetProperty(node.Name);
                    if(pro != null)
                    {
                        var val = System.Convert.ChangeType(node.InnerText, pro.PropertyType);
                        pro.SetValue(this, val, null);
                    }
                }
            }
        }
    }
}
