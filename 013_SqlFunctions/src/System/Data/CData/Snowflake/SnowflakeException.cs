/*
 * A DbException that carries a numeric provider code. Both constructors prefix the code to the
 * message as "[code] ", and the code survives serialization through a "code" entry.
 */
using System.Data;
using System.Data.Common;
using System.Data.CData.Snowflake;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace System.Data.CData.Snowflake {
    [Serializable]
    public class SnowflakeException : DbException {
      internal int code = 0;

      public SnowflakeException(int code, string message) : base("[" + code + "] " + message) {
        this.code = code;
      }
    
      public SnowflakeException(int code, string message, Exception innerException) : base("[" + code + "] " + message, innerException) {
        this.code = code;
      }

      /// <summary>
      /// Reads the "code" entry that GetObjectData writes, so both must keep the same key and the
      /// int type.
      /// </summary>
      protected SnowflakeException(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) {
        code = (int)info.GetValue("code", typeof(int));
      }

      [SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
      public override void GetObjectData(SerializationInfo info, StreamingContext context) {
        info.AddValue("code", code); 
        base.GetObjectData(info, context); 
      }
    }
}
