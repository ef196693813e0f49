/*
 * Acts as a design-time type editor that hands every edit to the inherited OpenProductPage with
 * index 0 and the unchanged context, provider and value, returning its result as the edited value.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Data.CData;
using System.Data.Common;
using SqlFunctions;

namespace System.Data.CData.Elasticsearch {
	[ComVisible(false)]
	public class AboutElasticsearchConnectionTypeEditor : ProductLinkEditor  {

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			  return OpenProductPage(0, context, provider, value);
		}
	}
}
