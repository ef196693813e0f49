/*
 * Creates one join between two existing entities for a web-service call. It checks both names with
 * GetEntity and converts them to mnemonics for NewJoin. It then pairs the comma-separated column
 * lists by position, maps the numeric join and relation codes, sets the weight and saves. Any
 * exception goes to WsApi.ThrowException.
 */
using System;
using WebReports.Api;
using WebReports.Api.Reports;
using wrApi = WebReports.Api.Api;

namespace WebServiceApi
{
    /// <summary>
    /// Join Elements Object wrapper for WebService API
    /// </summary>
    public class WsJoin
    {
        #region Add joins methods
        public static bool Add(string apiId, string dataObjectFromName, string columnFromName,
                                string dataObjectToName, string columnToName, int joinType, 
                                int relationType, int weight)
        {
            try
            {
                wrApi api = WsApi.GetApiObject(apiId);
                // Both entities must exist; a missing one throws before any join object is
                // created.
                Entity entityFrom = api.Entities.GetEntity(dataObjectFromName, true, true);
                if (entityFrom == null)
                    throw new Exception("WdJoin.Add: Error retrieving dataObjectFromName: " + dataObjectFromName);
                Entity entityTo = api.Entities.GetEntity(dataObjectToName, true, true);
                if (entityTo == null)
                    throw new Exception("WdJoin.Add: Error retrieving dataObjectToName: " + dataObjectToName);

                // NewJoin is keyed by mnemonic, so the received names are converted with
                // GetMnemonicFromId.
                string fromMnemonic = api.Entities.GetMnemonicFromId(dataObjectFromName);
                string toMnemonic = api.Entities.GetMnemonicFromId(dataObjectToName);

                WebReports.Api.Reports.EntityJoinObjectManager oJoinManager = api.Joins;

                Join oJoin = oJoinManager.NewJoin(fromMnemonic, toMnemonic);
                string[] columnFromNames = columnFromName.Split(',');
                string[] columnToNames = columnToName.Split(',');
                // Columns pair by position, so "A,B" with "X,Y" joins A to X and B to Y.
                // Mismatched counts throw before any join column is added.
                if (columnFromNames.Length != columnToNames.Length)
                    throw new Exception("WsJoin.Add: Number of from and to columns must match");
                for (int ix = 0; ix < columnFromNames.Length; ix++)
                    oJoin.JoinColumns.Add(oJoin.EntityFromName, columnFromNames[ix].Trim(),
                                          oJoin.EntityToName, columnToNames[ix].Trim());
                
                // The codes are 0 Inner, 1 LeftOuter, 2 RightOuter and 3 FullOuter. Any other code
                // throws, and the join is never saved.
                switch (joinType)
                {
                    case 0:
                        oJoin.Type = JoinType.Inner;
                        break;
                    case 1:
                        oJoin.Type = JoinType.LeftOuter;
                        break;
                    case 2:
                        oJoin.Type = JoinType.RightOuter;
                        break;
                    case 3:
                        oJoin.Type = JoinType.FullOuter;
                        break;
                    default:
                        throw new Exception(string.Format("Invalid join type: {0}", joinType));
                }

                // Only 0 and 1 are accepted, and they are copied through unchanged; other values
                // throw.
                switch (relationType)
                {
                    case 0:
                        oJoin.RelationType = 0;
                        break;
                    case 1:
                        oJoin.RelationType = 1;
                        break;
                    default:
                        throw new Exception(string.Format("Invalid relation type: {0}", relationType));
                }

                // set join weight
                oJoin.Weight = weight;

                // save the join            
                api.SaveData(false);
                return true;
            }
            catch (Exception ex)
            {
                // false is returned only if WsApi.ThrowException comes back without throwing.
                WsApi.ThrowException(ex);
                return false;
            }
        }
        #endregion
       
    }
}
