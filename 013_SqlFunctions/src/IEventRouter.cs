/*
 * Attaches, detaches and routes an IDataBinding for a RequestContext. Route also carries a
 * DetailedException.
 */
using EvdeFen.Sql;
using System.Security.Cryptography.X509Certificates;

namespace SqlFunctions {
  internal interface IEventRouter {
    void Attach(RequestContext j, IDataBinding f);
    void Detach(RequestContext j, IDataBinding f);
    void Route(RequestContext j, IDataBinding f, DetailedException eval);
  }
}
