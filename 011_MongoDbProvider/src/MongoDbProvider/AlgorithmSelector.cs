/*
 * Stores a numeric selection in the CipherBase base. On each real change it passes a fixed number
 * for that selection to the base L. Queries named "TeaAlgorithm" are answered or stored here, and
 * every other query goes to the base.
 */
using MongoDbProvider;
namespace MongoDbProvider {
	internal sealed class AlgorithmSelector : CipherBase {
		public AlgorithmSelector(object listener, object owner) : base(listener, owner, 0) {
		}
		public void SetSelection(int selection) {
			bool unchanged=(p()==selection);
			if (!(unchanged)) {
				iX(selection);
				this.BG();
				ApplyKeyLength();
			}
		}
		public int GetSelection() {
			int selection=p();
			return selection;
		}
		protected internal override string ReadSetting(QueryContext request) {
			string result;
			bool flag=(!request.x("TeaAlgorithm"));
			if (!(flag)) {
				flag=(!request.H());
				if (!(flag)) {
					result=string.Concat(i());
					return result;
				}
				iu(request.c());
			}
			else {
				result=base.ReadSetting(request);
				return result;
			}
			result="";
			return result;
		}
		public void ApplyKeyLength() {
			int selection=GetSelection();
			int current=selection;
			// Selections 1, 5, 6 and 8 pass 448, 128, 2048 and 192 to L. Selection 7 and any
			// unlisted value do not call L.
			switch (current) {
				case 1:
					base.L(448);
					break;
				case 5:
					base.L(128);
					break;
				case 6:
					base.L(2048);
					break;
				case 8:
					base.L(192);
					break;
				case 7:
					break;
			}
		}
	}
}
