/*
 * Reports errors, warnings that carry a field name, and info messages, each by index.
 */
namespace MongoDbProvider;

internal interface IErrorReporter
{
    void ReportError(int _rIndex, string _val);

    void ReportWarning(int _rIndex, string _fieldName, string _val);

    void ReportInfo(int _rIndex, string _val);
}
