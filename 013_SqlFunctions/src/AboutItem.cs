/*
 * Exposes a fixed set of host and application facts as a read-only item. The constructor lists the
 * key names, and ResolveAttr maps each supported key to a value from the license host id, the
 * request context or the data provider prefix; writes are ignored.
 */
namespace SqlFunctions
{
	internal sealed class AboutItem : SpecialItem
	{
		internal ObjectList AboutKeys = new ObjectList();

		private RequestContext context = null;

		public string NameFilter = "*";

		public AboutItem(RequestContext d)
		{
			this.ItemKind = "_about";
			this.context = d;
			this.AboutKeys.Add("nodeid");
			this.AboutKeys.Add("ec2nodeid");
			this.AboutKeys.Add("ec2instanceid");
			this.AboutKeys.Add("sno");
			this.AboutKeys.Add("approot");
			this.AboutKeys.Add("appbin");
			this.AboutKeys.Add("env");
		}

		/// <summary>
		/// Returns a new item that shares the same request context and keeps d as its NameFilter.
		/// </summary>
		public override MirorelItem CreateView(string d, bool l)
		{
			AboutItem dat = new AboutItem(this.context);
			dat.NameFilter = d;
			return dat;
		}

		public override string ResolveAttr(string d, bool l = true)
		{
			// Each branch turns a null source into an empty string; a name that matches no branch
			// returns null.
			if (StringSlicer.t(d, "nodeid"))
			{
				return (LicenseValidator.GetHostId() == null) ? "" : LicenseValidator.GetHostId();
			}
			if (StringSlicer.t(d, "sno"))
			{
				return (this.context.bol.R == null) ? "" : this.context.bol.R;
			}
			if (StringSlicer.t(d, "approot"))
			{
				return (this.context.bol.bir == null) ? "" : this.context.bol.bir;
			}
			if (StringSlicer.t(d, "appbin"))
			{
				return (this.context.bol.O == null) ? "" : this.context.bol.O;
			}
			if (StringSlicer.t(d, "env"))
			{
				return (DataProvider.Prefix == null) ? "" : DataProvider.Prefix;
			}
			return null;
		}

		/// <summary>
		/// The pattern is not applied: the item's own AboutKeys list object is returned, so
		/// anything a caller adds to it changes this item.
		/// </summary>
		public override ObjectList ResolveAllValues(string d, bool l = true)
		{
			if (d == null)
			{
				d = "*";
			}
			return this.AboutKeys;
		}

		public override void SetAttr(string d, string l)
		{
		}
	}
}
