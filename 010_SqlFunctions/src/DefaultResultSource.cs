/*
 * Fallback ResultSource: it reports no keys, ignores added rows and hands out rows from the holder
 * it is given, throwing ChannelExhaustedException when that holder has no rows.
 */
namespace SqlFunctions
{
    internal sealed class DefaultResultSource :
    ResultSource
    {
        private int index = 0;
        private ICommandTask current;

        public DefaultResultSource()
            : base()
        {
        }

        internal override bool ContainsKey(string name)
        {
            return false;
        }

        internal override void AddRow(ICommandTask row)
        {
            // nothing to do...
        }

        internal override ICommandTask NextRow(ResultHolder info)
        {
            RecordList<ICommandTask> result = info.GetRows();

            if (result == null || result.CountItems() == 0)
            {
                throw new ChannelExhaustedException(null);
            }

            // The modulo keeps index within the holder's row count.
            current = result.GetAt(index % result.CountItems());

            return current;
        }
    }
}
