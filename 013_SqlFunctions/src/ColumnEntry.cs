/*
 * Holds a column's name, alias and data type, set by the constructor. Schema, a
 * TemporalValueConverter, is not set there and stays null until assigned.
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
    internal class ColumnEntry {
    	public String Name;
    	public String Alias;
    	public String DataType;
    	public TemporalValueConverter Schema;
    	public ColumnEntry(String name, String alias, String dataType) {
    		Name = name;
    		Alias = alias;
    		DataType = dataType;
    	}
    }
}
