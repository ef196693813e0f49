/*
 * Single-method filter that takes one Attribute and returns an Attribute.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal interface IAttributeFilter
    {
        Attribute FilterAttribute(Attribute attribute);
    }
}
