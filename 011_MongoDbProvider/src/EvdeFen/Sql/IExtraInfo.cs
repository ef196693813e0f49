/*
 * Exposes named string values and the list of names that can be asked for.
 */
namespace EvdeFen.Sql
{
    public interface IExtraInfo
    {
       string  GetExtraInfo(string infoName);
       string[] ListExtraInfoNames();
    }
}
