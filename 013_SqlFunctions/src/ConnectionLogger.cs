/*
 * Writes one message to a connection's log file and does nothing when the Logfile property is
 * empty. Otherwise the text is built from "[Connection: ", the connection id, "] " and the
 * message, and is logged at the given level through the Logger that Logger.Find returns for that
 * file.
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
    internal class ConnectionLogger {
		internal static byte[] logBuffer;
    	
    	public static void WriteConnectionLog(ConnectionBase connection, Int32 level, String message) {
    		String logFile = connection.GetConnectionProperty("Logfile");
    		if ((Utilities.IsNullOrEmpty(logFile))) {
    			return;
    		}
    		
    		TextBuilder text = new TextBuilder();
    		text.uS("[Connection: ").uS(connection.GetConnectionId()).uS("] ").uS(message);
    		Logger logger = Logger.Find(logFile);
    		logger.Log(level, text.ToString());
    	}
    }
}
