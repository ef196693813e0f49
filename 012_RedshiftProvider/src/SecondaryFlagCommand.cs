/*
 * Reuses FlagStringCommand's flag-and-name body unchanged and overrides only the type code it
 * reports.
 */
namespace RedshiftProvider
{
	internal sealed class SecondaryFlagCommand : FlagStringCommand
	{
		public SecondaryFlagCommand(bool parameter, string parameter2) : base(parameter, parameter2)
		{
		}
		public override SingleByteCode GetTypeCode()
		{
			SingleByteCode result = ColumnTypeCode.Composite;
			return result;
		}
	}
}
