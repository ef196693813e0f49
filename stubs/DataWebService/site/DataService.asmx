<%@ WebService Language="C#" Class="Stubs.DataService, DataWebService" %>
