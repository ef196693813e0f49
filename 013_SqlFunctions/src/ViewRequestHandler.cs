/*
 * Handles view metadata requests. Build authenticates and runs QueryViewMetadata, which sets
 * "objecttype" to "view", fills the catalog, schema and table parameters, and calls
 * MetadataQueryCommand with this handler as visitor. Each row given to Visit is copied onto the
 * context's input item, followed by CountRows. On a DetailedException whose context
 * IsRetryableError accepts, it clears the session, authenticates again and retries once. A second
 * failure is not caught again, and other exceptions except FilterRule are wrapped as
 * DetailedException.
 */
using System;
using System.Data.CData.Snowflake;
using System.Windows.Forms;
using System.Net.Sockets;
using System.IO.Ports;
using System.Transactions;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using EvdeFen.Sql;
using EvdeFen.Sql.Data;

namespace SqlFunctions {
    internal class ViewRequestHandler : SnowflakeRequestHandler, IQueryBuilder, IRowVisitor {
    	public virtual String GetName() {
    		String name = null;
    		return name;
    	}
    	public virtual void Build(ISchemaEditor editor) {
    		this.Initialize(editor);
    		try {
    			Authenticate();
    			QueryViewMetadata();
    		}
    		catch (FilterRule rule) {
    			throw rule;
    		}
    		catch (DetailedException detailed) {
    			String context = detailed.GetContext();
    			if ((this.IsRetryableError(context))) {
    				ClearSession();
    				Authenticate();
    				QueryViewMetadata();
    			}
    			else {
    				throw detailed;
    			}
    		}
    		catch (Exception ex) {
    			throw new DetailedException("CoreException", Utilities.GetExceptionMessage(ex));
    		}
    	}
    	public virtual void Visit(ResultRow row) {
    		ResultRow output = ((ResultRow)this.Context.GetInputItem());
    		output.uu((Boolean)true);
    		output.uP(row.dZ());
    		output.uG(((ObjectList)row.uM().Clone()));
    		this.Context.CountRows();
    	}
    	private void QueryViewMetadata() {
    		String catalog = this.Context.GetMetadataValue("CatalogName");
    		// Catalog comes from the request, then "database", then "_sessiondatabase". Schema
    		// likewise comes from the request, then "schema", then "_sessionschema", and empty
    		// results are left out.
    		if ((Utilities.IsNullOrEmpty(catalog))) {
    			catalog = this.Parameters.uT("database");
    			if ((Utilities.IsNullOrEmpty(catalog))) {
    				catalog = this.Parameters.uT("_sessiondatabase");
    			}
    		}
    		String schema = this.Context.GetMetadataValue("SchemaName");
    		if ((Utilities.IsNullOrEmpty(schema))) {
    			schema = this.Parameters.uT("schema");
    			if ((Utilities.IsNullOrEmpty(schema))) {
    				schema = this.Parameters.uT("_sessionschema");
    			}
    		}
    		this.Parameters.Tn("objecttype", "view");
    		if ((!Utilities.IsNullOrEmpty(schema))) {
    			this.Parameters.Tn("SchemaName", schema);
    		}
    		if ((!Utilities.IsNullOrEmpty(catalog))) {
    			this.Parameters.Tn("CatalogName", catalog);
    		}
    		this.Parameters.Tn("TableName", this.Context.GetMetadataValue("TableName"));
    		((OperationCall)this.Context).CallWithOptions(((IQueryBuilder)new MetadataQueryCommand()), this.Parameters, ((IRowVisitor)this));
    	}
    }
}
