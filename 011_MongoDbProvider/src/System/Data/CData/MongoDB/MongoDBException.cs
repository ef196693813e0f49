/*
 * Exception type for the provider that carries a numeric code and an integer kind. The code is
 * written into the message as "[code] " and the kind is copied into Data under "ErrorKind". Custom
 * serialization adds only the code, so kind is 0 after deserialization.
 */
using System;
using System.Data.Common;
using System.Data;

namespace System.Data.CData.MongoDB {
  /// <summary>
  /// Exception thrown by .NET Provider for MongoDB
  /// </summary>
  [Serializable]
  public class MongoDBException : DbException {
    internal int code, kind;

    public MongoDBException(int code, string message) : this(code, 0, message, null) {
    }

    public MongoDBException(int code, string message, Exception innerException) : this(code, 0, message, innerException) {
    }

    /// <summary>
    /// For example, code 201 with message "m" produces the message "[201] m".
    /// </summary>
    public MongoDBException(int code, int kind, string message, Exception innerException) : 
      base("[" + code + "] " + message, innerException) {
      this.code = code;
      this.kind = kind;
      this.Data["ErrorKind"] = kind;
    }

    /// <summary>
    /// Gets the kind of error.
    /// </summary>
    /// <value>One of the ExceptionKind constant.</value>
    public ExceptionKind Kind {
      get {
        // Any integer that is not a defined ExceptionKind value, such as one taken from an inner
        // exception, is reported as OtherError.
        if (Enum.IsDefined(typeof(ExceptionKind), kind))
          return (ExceptionKind)kind;
        else
          return ExceptionKind.OtherError;
      }
    }
  
    /// <summary>
    /// Restores code only; kind keeps its default of 0.
    /// </summary>
    protected MongoDBException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) : base(info, ctxt) {
      code = (int)info.GetValue("code", typeof(int));
    }

    [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags=System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      // Stored under "code", the key the deserializing constructor reads back.
      info.AddValue("code", code);
      base.GetObjectData(info, context);
    }
  }
}
