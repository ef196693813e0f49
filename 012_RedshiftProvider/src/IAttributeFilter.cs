/*
 * Declares a contract that takes a System.Attribute and returns an Attribute in its place.
 */
using System;
using RedshiftProvider;
using System.Data.CData.Redshift;
using EvdeFen.Sql;
#pragma warning disable 1418

namespace RedshiftProvider
{
  internal interface IAttributeFilter
  {
    System.Attribute FilterAttribute(System.Attribute attribute);
  }
}
