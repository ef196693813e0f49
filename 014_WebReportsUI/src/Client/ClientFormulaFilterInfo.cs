namespace WebReports.UI.Client
{
	/// <summary>
	/// A formula filter the ExpressView designer asks about: its text, and the stored report it belongs to
	/// (empty for a new report) with that report's udf data.
	/// </summary>
	public class ClientFormulaFilterInfo
	{
		public string FilterText;
		public string ReportName;
		public string UdfData;
	}
}
