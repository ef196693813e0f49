<%@ Application Inherits="WebServiceApi.Global" Language="C#" %>
