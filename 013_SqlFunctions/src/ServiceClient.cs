/*
 * Wraps a NameStack held in J. The constructor fills J with defaults, and the setters and readers
 * pass values to members of J, some through casts to SignedRequest, RecordFactoryBase or
 * SynchronizedComponent. A TlsException from those calls is rethrown as ClientException. J's
 * notifications arrive through the virtual callbacks and go to the IServiceSink in events, or are
 * dropped when there is none. Dispose releases J and sets it to null, after which the other
 * members must not be used.
 */
using System;

namespace SqlFunctions {

/**
 * ServiceClient configures a web-service engine, wraps its errors in
 * ClientException and forwards its events to an IServiceSink.
 */
internal partial class ServiceClient : ClientBase2, IClientEvents, IFileUploader, System.IDisposable {
   public ServiceClient() : this(null) {
   }

   /// <summary>
   /// If the NameStack constructor throws a TlsException, J stays null and the later setters fail
   /// on it. If a later default throws, the defaults after it are skipped. In both cases the
   /// exception is swallowed.
   /// </summary>
   public ServiceClient(IServiceSink sink) {
      J = null;
      events = null;
      events = sink;

      try {
         J = new NameStack(this, this);

         ((SignedRequest)J).GetLength("");

         J.qG(0);

         ((RecordFactoryBase<BufferSet, RequestBuffers, SigningContext>)J).B("");

         J.z(0);

         J.JP(0);

         J.y("");

         J.f("");

         J.V("");

         J.O("");

         J.ql(false);
         
         J.s("");

         // Push receives "us-east-1" here, and SetBucket calls the same member.
         J.Push("us-east-1");

         J.t("");

         J.vv(60);
      }
      catch (TlsException) {
      }
   }

   public void Dispose() {
      if (J != null) {
         J.Dispose();
         J = null;
      }
   }

   /// <summary>
   /// SetEndpoint and SetRegion reach J through casts to SignedRequest and the generic
   /// RecordFactoryBase. If J is not of that type, the InvalidCastException is not converted by the
   /// catch.
   /// </summary>
   public void SetEndpoint(string value) {
      try {
         ((SignedRequest)J).GetLength(value);
      }
      catch (TlsException error) {
         throw new ClientException(error);
      }
   }

   public void SetRegion(string value) {
      try {
         ((RecordFactoryBase<BufferSet, RequestBuffers, SigningContext>)J).B(value);
      }
      catch (TlsException error) {
         throw new ClientException(error);
      }
   }

   public void SetRetryCount(int value) {
      try {
         J.JP(value);
      }
      catch (TlsException error) {
         throw new ClientException(error);
      }
   }

   public void SetAccessKey(string value) {
      try {
         J.y(value);
      }
      catch (TlsException error) {
         throw new ClientException(error);
      }
   }

   public void SetBucket(string value) {
      try {
         J.Push(value);
      }
      catch (TlsException error) {
         throw new ClientException(error);
      }
   }

   public void SetProfile(string value) {
      try {
         J.t(value);
      }
      catch (TlsException error) {
         throw new ClientException(error);
      }
   }

   /// <summary>
   /// SetHeader, SetMetadata and SetNamedOption pass names and values to I, K and the
   /// three-argument t overload. SetProfile uses the one-argument t instead.
   /// </summary>
   public void SetHeader(string name, string value) {
      try {
         J.I(name, value);
      }
      catch (TlsException error) {
         throw new ClientException(error);
      }
   }

   /// <summary>
   /// Returns J's GetConfig result for the name, reached through J's SynchronizedComponent view.
   /// </summary>
   public string ReadValue(string name) {
      try {
         return ((SynchronizedComponent)J).GetConfig(name);
      }
      catch (TlsException error) {
         throw new ClientException(error);
      }
   }

   public void SetMetadata(string name, string value) {
      try {
         J.K(name, value);
      }
      catch (TlsException error) {
         throw new ClientException(error);
      }
   }

   public string ReadText(string name) {
      try {
         return J.qK(name);
      }
      catch (TlsException error) {
         throw new ClientException(error);
      }
   }

   public void SetNamedOption(string name, int index, string value) {
      try {
         J.t(name, index, value);
      }
      catch (TlsException error) {
         throw new ClientException(error);
      }
   }

   /// <summary>
   /// Each callback calls the sink member it names, and only when a sink was supplied.
   /// OnItemRecorded, OnSummaryEvent and OnBlockReceived use W overloads, and OnLabelAssigned and
   /// OnNoteAdded use e overloads.
   /// </summary>
   public virtual void OnOperationBegin(string arg1, string arg2, string arg3, string arg4, string arg5) {
      if ((events != null)) {
         events.j(arg1, arg2, arg3, arg4, arg5);
      }
   }
   public virtual void OnProgressUpdate(int code, string text) {
      if ((events != null)) {
         events.u(code, text);
      }
   }
   public virtual void OnErrorReported(int code, string text) {
      if ((events != null)) {
         events.D(code, text);
      }
   }
   public virtual void OnStateChanged(int state) {
      if ((events != null)) {
         events.q(state);
      }
   }
   public virtual void OnItemRecorded(int code, string text) {
      if ((events != null)) {
         events.W(code, text);
      }
   }
   public virtual void OnLabelAssigned(string name, string value) {
      if ((events != null)) {
         events.e(name, value);
      }
   }
   public virtual void OnDetailedEvent(string arg1, string arg2, long size, string arg4, string arg5, string arg6, string arg7, string arg8) {
      if ((events != null)) {
         events.p(arg1, arg2, size, arg4, arg5, arg6, arg7, arg8);
      }
   }
   public virtual void OnSummaryEvent(int code, string arg2, string arg3, int count, string arg5, string arg6, string arg7) {
      if ((events != null)) {
         events.W(code, arg2, arg3, count, arg5, arg6, arg7);
      }
   }
   public virtual void SetOwner(string name, string value) {
      if ((events != null)) {
         events.n(name, value);
      }
   }
   public virtual void OnDataReceived(byte[] data, string arg2, string arg3, string arg4, bool[] flags) {
      if ((events != null)) {
         events.N(data, arg2, arg3, arg4, flags);
      }
   }
   public virtual void OnTextReceived(string text) {
      if ((events != null)) {
         events.L(text);
      }
   }
   public virtual void SetCode(int code) {
      if ((events != null)) {
         events.Seek(code);
      }
   }
   public virtual void OnNoteAdded(string name, int code, string text) {
      if ((events != null)) {
         events.e(name, code, text);
      }
   }
   public virtual void OnBlockReceived(int code, long offset, int count, byte[] data) {
      if ((events != null)) {
        events.W(code, offset, count, data);
      }
   }

   /// <summary>
   /// This is null when no sink was passed, and every callback checks it before forwarding.
   /// </summary>
   private IServiceSink events;
}
}
