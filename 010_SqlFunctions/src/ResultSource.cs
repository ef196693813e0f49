/*
 * Abstract row-source contract; Default holds one shared DefaultResultSource instance created at
 * type initialization.
 */
namespace SqlFunctions
{
    internal abstract class ResultSource
    {
        public static ResultSource Default = new DefaultResultSource();

        internal abstract bool ContainsKey(string a);
        internal abstract void AddRow(ICommandTask list);
        internal abstract ICommandTask NextRow(ResultHolder info);
    }
}
