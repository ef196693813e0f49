/*
 * Shape the JSON body deserializes into: an args list in call order, each with className, value
 * and isArray.
 */
using System.Collections;
using System.Collections.Generic;

namespace WebReports.Ajax
{
    internal class AjaxRequestArg
    {
        public string type;
        public object value;
        public string className;
        public bool isArray;
    }

    internal class AjaxRequest
    {
        public string sessionReq;
        public IList<AjaxRequestArg> args;
    }
}
