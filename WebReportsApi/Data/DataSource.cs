using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using WebReports.Api.Reports;

namespace WebReports.Api.Data
{
    /// <summary>A data source: a database connection (mssql, mysql, postgres, oracle, odbc, ...) or an XML file source.</summary>
    public partial class DataSource
    {
        [XmlAttribute] public int Id { get; set; }
        [XmlAttribute] public string Name { get; set; }
        /// <summary>mssql, mysql, odbc, postgres, oracle, db2, informix, assembly, websvc, file, msolap, sqlite.</summary>
        [XmlAttribute] public string DbType { get; set; }
        public string DataConnStr { get; set; }
        public string Schema { get; set; }
    }

    public partial class DataSourceCollection : List<DataSource>
    {
        public DataSource GetItem(int id)
        {
            return Find(d => d.Id == id);
        }

        public DataSource GetDataSource(string name)
        {
            return Find(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Adds the data source with the next free id.</summary>
        public new void Add(DataSource dataSource)
        {
            if (dataSource.Id == 0 || GetItem(dataSource.Id) != null)
                dataSource.Id = Count == 0 ? 1 : this.Max(d => d.Id) + 1;
            base.Add(dataSource);
        }

        /// <summary>
        /// Adds an XML data source (a DataSet's XML) and one data object per table of it; categoryNames (comma
        /// separated) gives each data object's category in table order, the last one for the rest.
        /// </summary>
        public DataSource AddXmlType(string xml, string categoryNames)
        {
            var ds = new DataSet();
            ds.ReadXml(new StringReader(xml));
            var dataSource = new DataSource { Name = ds.DataSetName, DbType = "file", DataConnStr = xml };
            Add(dataSource);
            if (Entities != null)
            {
                string[] categories = (categoryNames ?? "").Split(',').Select(c => c.Trim()).ToArray();
                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    Entity e = Entities.NewEntity(ds.Tables[i].TableName);
                    e.DbName = ds.Tables[i].TableName;
                    e.ObjectType = "xmltable";
                    e.DataSourceId = dataSource.Id;
                    e.Category = categories[Math.Min(i, categories.Length - 1)];
                }
            }
            return dataSource;
        }

        /// <summary>The data objects of the same setup (AddXmlType adds to them).</summary>
        [XmlIgnore] public EntityCollection Entities { get; set; }
    }
}
