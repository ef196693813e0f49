/*
 * Signals that a replicate gate could not be taken within the timeout.
 */
using System;

namespace SqlFunctions
{
	internal sealed class ReplicateBusyException : Exception
	{
		public ReplicateBusyException (string message) : base(message) {}
	}
}
