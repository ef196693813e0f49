/*
 * Copies another DetailedException's context, message and full message into a new exception.
 */
namespace SqlFunctions {
  internal sealed class WrappedMelmeTroException : DetailedException {

    internal WrappedMelmeTroException(DetailedException oe) : base(oe.GetContext(), oe.GetMessage(), oe.GetFullMessage()) {

    }

  }
}
