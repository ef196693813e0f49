/*
 * A provider exception carrying a numeric code, a kind number and a SQL state; the kind and SQL
 * state are also copied into Data under "ErrorKind" and "SqlState".
 */
using System;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;

namespace System.Data.CData.Elasticsearch {
  [Serializable]
  public class ElasticsearchException : DbException {

    internal int code;
    internal int kind;
    internal string sqlState;

    public ElasticsearchException (int code, string message) : this(code, 0, "", message, null) {}

    public ElasticsearchException (int code, string message, Exception innerException) : this(code, 0, "", message, innerException) {}

    /// <summary>
    /// The message gets the code as a prefix: code 300 with "Cannot read a closed data reader."
    /// becomes "[300] Cannot read a closed data reader.".
    /// </summary>
    public ElasticsearchException (int code, int kind, string sqlState, string message, Exception innerException) : base("[" + code  + "] " + message, innerException) {
      this.code = code;
      this.kind = kind;
      this.sqlState = sqlState;
      Data["ErrorKind"] = kind;
      Data["SqlState"] = sqlState;
    }

    public ExceptionKind Kind {
      get {
        // Kind values not defined in ExceptionKind come back as OtherError.
        if (Enum.IsDefined(typeof(ExceptionKind), kind))
          return (ExceptionKind)kind;
        return ExceptionKind.OtherError;
      }
    }

    /// <summary>
    /// Reads back code, the one field GetObjectData adds beyond the base state.
    /// </summary>
    protected ElasticsearchException (SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) {
      code = (int)info.GetValue("code", typeof(int));
    }

    [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags=System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
    public override void GetObjectData (SerializationInfo info, StreamingContext context) {
      info.AddValue("code", code);
      base.GetObjectData(info, context);
    }
  }
}
