/*
 * Thrown by ProcessorWrapper in place of a TlsException. The code field takes the TlsException's
 * A() result, keeps -1 for any other inner exception, and is written under "code" when serialized.
 */
using System;

namespace SqlFunctions {

   internal class ProcessorException : System.SystemException {

   public ProcessorException() {
   }

   internal ProcessorException(TlsException error) : this(error.f(), error) {
   }


   public ProcessorException(string message, System.Exception inner) : base(message, inner) {
      if ((inner != null) && (inner is TlsException)) {
         this.code = ((TlsException) inner).A();
      }
   }

   [System.Security.SecurityCritical]
   public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData(info, context);

      info.AddValue("code", this.code);
   }

   private int code = -1;
}
}
