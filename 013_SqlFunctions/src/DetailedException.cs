/*
 * Exception that carries an identifier and a separate full message alongside its base message. The
 * first two constructors build the full message as the identifier, " -- " and the message, so a
 * null identifier gives " -- message". The third constructor takes the full message verbatim, and
 * SetFullMessage can replace it later.
 */
using System;

namespace SqlFunctions {
	class DetailedException : Exception {
		private string exceptionId;
		private string Errmsg;
		public DetailedException(string ExceptionId, string Message) : base  (Message) {
			exceptionId = ExceptionId;
			Errmsg = (ExceptionId == null ? "" : ExceptionId ) + " -- " + Message;
		}
		public DetailedException(string ExceptionId, string Message, Exception InnerException) : base  (Message, InnerException) {
			exceptionId = ExceptionId;
			Errmsg = (ExceptionId == null ? "" : ExceptionId ) + " -- " + Message;
		}
		public DetailedException(string ExceptionId, string Message, string _Errmsg) : base (Message) {
			exceptionId = ExceptionId;
			Errmsg = _Errmsg;
		}
		public string GetMessage() {
			return base.Message;
		}
		public string GetFullMessage() {
			return Errmsg;
		}
		public void SetFullMessage(string _Errmsg) {
			Errmsg = _Errmsg;
		}
		public string GetContext() {
			return exceptionId;
		}
	}
}
