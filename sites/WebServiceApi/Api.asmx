<%@ WebService Language="C#" Class="WebServiceApi.Api" %>
