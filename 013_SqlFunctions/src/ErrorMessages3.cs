/*
 * Turns numeric error codes into plain exceptions carrying fixed English messages, with an
 * optional detail string appended after a colon.
 */
using System;

namespace SqlFunctions {

	internal sealed class ErrorMessages3 {
		internal static Exception CreateException(int errorCode) {
			Exception ret = new Exception(GetMessage(errorCode));
			return ret;
		}


		/// <summary>
		/// Example: code 201 with detail "x" gives the message "Cannot execute a command on a
		/// closed connection.:x".
		/// </summary>
		internal static Exception CreateExceptionWithDetail(int errorCode, string extraErrorString) {
			Exception ret = new Exception(GetMessage(errorCode) + ":" + extraErrorString);
			return ret;
		}


		/// <summary>
		/// A code not listed gives an empty string, so CreateException then yields an exception
		/// with an empty message rather than failing.
		/// </summary>
		internal static string GetMessage(int errorCode) {
			string ret;
			switch(errorCode) {
			case 101: ret = "The command could not be executed within the specified timeout."; break;
			case 200: ret = "The connection is already open."; break;
			case 201: ret = "Cannot execute a command on a closed connection."; break;
			case 240: ret = "You must specify a connection object before executing the command."; break;
			case 300: ret = "Cannot read a closed data reader."; break;
			case 301: ret = "Cannot access values on result set without calling Read() at least once."; break;
			case 302: ret = "Cannot read past the last record in the result set."; break;
			case 450: ret = "The specified command cannot be executed when offline."; break;
			case 401: ret = "Unable to resolve the function name."; break;
			case 402: ret = "Cannot execute the command. SQL join is not supported."; break;
			case 403: ret = "SQL Server requires OrderBy clause to be set when Limit is used."; break;
			case 404: ret = "The cache database selected does not support for renaming a table."; break;
			case 405: ret = "The primary key must be specified to make changes."; break;
			case 406: ret = "The auto-increment field must be a primary key."; break;
			case 407: ret = "The table can only have one auto-increment field."; break;
			case 408: ret = "The auto-increment field must be an integer."; break;
			case 409: ret = "The table can only have one primary key when there is a auto-increment field."; break;
			default : ret = ""; break;
			}
			return ret;
		}


		/// <summary>
		/// Returns the same exception object unchanged; no wrapping happens.
		/// </summary>
		internal static Exception PassThrough(Exception ex) {
			Exception newExcpetion = ex;
			return newExcpetion;
		}
	}
}
