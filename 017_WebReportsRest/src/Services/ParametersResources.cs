/*
 * Client-side shapes for parameters: a list item that carries only the Id, and a full resource
 * whose IsHidden is nullable so that a client can leave it out.
 */
using System;
using WebReports.Api.Common;
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services
{
    public class ParameterListItemResource : IClientResource
    {
        public String Id { get; set; }
    }

    public class ParameterResource : IClientResource
    {
        public String Id { get; set; }
        public String DataType { get; set; }
        public String Value { get; set; }
        public String PromptText { get; set; }
        public Boolean? IsHidden { get; set; }
    }

}
