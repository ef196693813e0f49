/*
 * Data shapes for discovering database objects and the joins between them. A request parcel
 * carries a source id, the objects to inspect along with their primary key string and foreign-key
 * join details, and flags for adding joins and previewing. Responses describe each object that was
 * found, and each join found between a primary entity and a foreign entity. Entities expose
 * FullName, which joins the schema name and simple name with a dot and splits a dotted name when
 * set. The two response collections are lists with linear name lookups that return null when
 * nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Web;
using WebReports.Api.Common;

namespace WebReports.UI.Client
{
    public class ClientMetadataEntity
    {
        /// <summary>
        /// Reading gives "schema.name", or just SimpleName when SchemaName is null or empty.
        /// Setting splits on "." with Utilities.SplitString: "dbo.Orders" sets SchemaName to "dbo"
        /// and SimpleName to "Orders". When the split yields a single part, only SimpleName is set,
        /// and any earlier SchemaName stays.
        /// </summary>
        public string FullName {
            get { 
                if (!string.IsNullOrEmpty(SchemaName))
                {
                    return SchemaName + "." + SimpleName;
                }
                else
                {
                    return SimpleName;
                }
           }
            set
            {
                string[] tableName = Utilities.SplitString(value, ".");
                if (tableName.Length > 1)
                {
                    SchemaName = tableName[0];
                    SimpleName = tableName[1];
                }
                else
                {
                    SimpleName = tableName[0];
                }
            }
        }

        public string SimpleName;
        public string SchemaName;

        public string ObjectType;
        public string Alias;
        public string Id;
    }

    public class ClientRequestMetadataEntity : ClientMetadataEntity
    {
        public string PKString;

        /// <summary>
        /// Each entry pairs a column of this object with the table and column it references.
        /// </summary>
        public List<MetadataJoinInfo> JoinInfos; // Info on FK reference columns for each PK column of that view

    }

    // Each FK for a PK requires info on foreign table, foreign column, and PK column.
    public class MetadataJoinInfo
    {
        public string ReferencedSchemaName;
        public string ReferencedTableName;
        public string ColumnName;
        public string ReferencedColumnName;
        /// <summary>
        /// Same composition as an entity's FullName, applied to the referenced table:
        /// "schema.table", or just the table name when there is no schema.
        /// </summary>
        public string FullReferencedName
        {
            get
            {
                if (!string.IsNullOrEmpty(ReferencedSchemaName))
                {
                    return ReferencedSchemaName + "." + ReferencedTableName;
                }
                else
                {
                    return ReferencedTableName;
                }
            }
        }
    }


    public class ClientMetadataRequestParcel
    {
        public int SourceId;
        public ClientRequestMetadataEntity[] DiscoveryObjects;

        public ClientMetadataRequestFlags Flags;
    }

    public class ClientMetadataRequestFlags
    {
        public bool IsAddJoins;
        public bool IsPreview;
    }

    public class ClientMetadataJoinColumnPair
    {
        public string Name;
        public string ReferencedName;

        public ClientMetadataJoinColumnPair(string name, string referencedName)
        {
            Name = name;
            ReferencedName = referencedName;
        }
    }

    public class MetadataEntityJoinResponseInfo
    {
        public Dictionary<string, string> attributes;
        public ClientMetadataEntity PrimaryEntity;
        public ClientMetadataEntity ForeignEntity;

        public List<ClientMetadataJoinColumnPair> JoinColumns;
        public string Message;

        /// <summary>
        /// Creates the join column list and both entities, so callers can set names on
        /// PrimaryEntity and ForeignEntity without null checks. The attributes dictionary stays
        /// null.
        /// </summary>
        public MetadataEntityJoinResponseInfo() {
            JoinColumns = new List<ClientMetadataJoinColumnPair>();
            PrimaryEntity = new ClientMetadataEntity();
            ForeignEntity = new ClientMetadataEntity();
        }
    }

    public class DiscoveryObjectJoinResponseInfoCollection : List<MetadataEntityJoinResponseInfo>
    {
        /// <summary>
        /// Returns the first entry whose primary name and foreign name both equal the given names
        /// exactly, using ordinal, case-sensitive string equality. With useFullnames false, only
        /// simple names are compared, so an entity stored as "dbo.Orders" matches "Orders".
        /// </summary>
        public MetadataEntityJoinResponseInfo GetJoinResponseInfo(string TableName, string ForeignTableName, bool useFullnames = true)
        {
            foreach (var info in this)
            {
                string PrimaryName = useFullnames ? info.PrimaryEntity.FullName : info.PrimaryEntity.SimpleName;
                string ForeignName = useFullnames ? info.ForeignEntity.FullName : info.ForeignEntity.SimpleName;
                if (PrimaryName == TableName && ForeignName == ForeignTableName)
                {
                    return info;
                }
            }

            return null;
        }
    }

    public class DiscoveryObjectResponseInfo
    {
        /// <summary>
        /// Works the same way as ClientMetadataEntity.FullName: it joins the names with a dot when
        /// there is a schema, and a dotted value splits into schema and simple name.
        /// </summary>
        public string FullName {
            get { 
                if (!string.IsNullOrEmpty(SchemaName))
                {
                    return SchemaName + "." + SimpleName;
                }
                else
                {
                    return SimpleName;
                }
           }
            set
            {
                string[] tableName = Utilities.SplitString(value, ".");
                if (tableName.Length > 1)
                {
                    SchemaName = tableName[0];
                    SimpleName = tableName[1];
                }
                else
                {
                    SimpleName = tableName[0];
                }
            }
        }

        public string SimpleName;
        public string SchemaName;
        public string Alias;
        public string Id;
        public string Message { get; set; }
        public string[] PrimaryKeyColumns;
        
        public Dictionary<string, string> attributes;
        public string ObjectType;
        public string ImageName;
        public string ToolTip;
    }

    public class DiscoveryObjectResponseInfoCollection : List<DiscoveryObjectResponseInfo>
    {
        /// <summary>
        /// Returns the first entry whose composed FullName equals tableName exactly, or null if
        /// none does.
        /// </summary>
        public DiscoveryObjectResponseInfo GetDiscoveryObjectResponseInfo(string tableName)
        {
            foreach (var info in this)
            {
                if (info.FullName == tableName)
                {
                    return info;
                }
            }

            return null;
        }
    }
}
