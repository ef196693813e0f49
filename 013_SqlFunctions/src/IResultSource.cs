/*
 * GetRows returns a list of IRowCollection. IJoinPlan.GetPlanRoot returns this type.
 */
using EvdeFen.Sql;

using System.Security.Cryptography;

namespace SqlFunctions {
  internal interface IResultSource {
    ItemList<IRowCollection> GetRows();
  }
}
