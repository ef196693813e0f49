using System;

namespace SqlFunctions {

   /// <summary>
   /// Wraps engine errors for archive operations and keeps the engine's error code.
   /// </summary>
   internal class ArchiveException : System.SystemException {

   /**
    * Default constructor.
    */
   public ArchiveException() {
   }

   /**
    * Constructor that accepts a TlsException.
    */
   internal ArchiveException(TlsException error) : this(error.f(), error) {
   }


   /**
    * Constructor that accepts a message and another exception.
    */
   public ArchiveException(string message, System.Exception inner) : base(message, inner) {
      // The code stays -1 unless the inner exception is a TlsException.
      if ((inner != null) && (inner is TlsException)) {
         this.code = ((TlsException) inner).A();
      }
   }

   [System.Security.SecurityCritical]
   public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData(info, context);

      // Stores the code under "code" so it goes with the serialized exception.
      info.AddValue("code", this.code);
   }

   /// <summary>
   /// -1 means no engine error code was available.
   /// </summary>
   private int code = -1;

   /** Returns the error code taken from the inner TlsException, or -1. */

   public int GetCode() {
      return this.code;
   }
}
}
