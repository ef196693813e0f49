using System;

namespace SqlFunctions {
	///<summary>Exception raised by the engine.</summary>
	internal class EngineException : LogException {
		/// <summary>
		/// Passes the error code, message and inner exception through to LogException unchanged.
		/// </summary>
		public EngineException(string errorCode, string message, Exception inner)
			: base(errorCode, message, inner) {
		}
	}
}
