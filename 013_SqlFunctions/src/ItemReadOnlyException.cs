/*
 * A DetailedException with code mirorel:item and a fixed message saying the item cannot be
 * modified.
 */
namespace SqlFunctions {
  internal sealed class ItemReadOnlyException : DetailedException {

    internal ItemReadOnlyException() : base("mirorel:item", "This item cannot be modified.") {

    }

  }
}
