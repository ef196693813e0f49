/*
 * IsDisabled returns false on every call; nothing it reads can change that.
 */
using System.Windows.Forms;
using System.Resources;
using System.Data.CData.Elasticsearch;
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal static class FeatureDefaults
	{
		  public static bool IsDisabled(){
		    bool a = false;
		    return a;
		  }
	}
}
