/*
 * Declares a handler with two callbacks, each taking TransformEventArgs, one for a transform's
 * start and one for its completion.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface EvaluationHandler
  {
    void OnTransformStarted(TransformEventArgs args);

    void OnTransformCompleted(TransformEventArgs args);

    }
}
