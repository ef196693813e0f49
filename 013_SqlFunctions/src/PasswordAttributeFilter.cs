/*
 * Swaps any PasswordPropertyTextAttribute for the shared Yes or No instance, chosen by a flag, and
 * passes every other attribute through unchanged.
 */
namespace SqlFunctions {
	internal sealed class PasswordAttributeFilter : IAttributeResolver {
		public bool IsPasswordHidden = false;

		public PasswordAttributeFilter() {
			IsPasswordHidden = false;
		}

		public System.Attribute ResolveAttribute(System.Attribute attribute) {
			System.Attribute result;
			if (attribute is System.ComponentModel.PasswordPropertyTextAttribute) {
				// A true flag yields No, so the text is shown unmasked. A false flag yields Yes,
				// so it is masked.
				if (IsPasswordHidden) {
					result = System.ComponentModel.PasswordPropertyTextAttribute.No;
				} else {
					result = System.ComponentModel.PasswordPropertyTextAttribute.Yes;
				}
			} else {
				result = attribute;
			}
			return result;
		}
	}
}
