/*
 * Web service entry points that change data sources on an Api loaded through WsApi.GetApiObject
 * and then save it. Failures go through WsApi.ThrowException, so these methods return false unless
 * rethrowing is configured.
 */
using System;
using WebReports.Api.Data;


using WebReports.Api;


namespace WebServiceApi
{
    public class WsDataSource
    {
        // change the connection string of a datasource
        public static bool Modify(string apiId, string dataSourceName, string dataConnStr)
        {
            try
            {
                global::WebReports.Api.Api api = WsApi.GetApiObject(apiId);
                // GetDataSource throws when no data source has this name, so the error ends in
                // ThrowException and nothing is saved.
                DataSource ds = GetDataSource(api, dataSourceName);
                ds.DataConnStr = dataConnStr;

                api.SaveData(false);

                return true;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex); // throws an exception if set to (mis-use of the "if")
                return false;
            }
        }

        public static bool AddXmlType(string apiId, string xml, string categoryNames)
        {
            try
            {
                global::WebReports.Api.Api api = WsApi.GetApiObject(apiId);
                // The XML and the category names are passed to the Api's data source collection as
                // given, then the Api is saved.
                api.DataSources.AddXmlType(xml, categoryNames);
                api.SaveData(false);
                return true;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex); // throws an exception if set to (mis-use of the "if")
                return false;
            }
        }

        private static DataSource GetDataSource(global::WebReports.Api.Api api, string dataSourceName)
        {
            DataSource ds = api.DataSources.GetDataSource(dataSourceName);
            if (ds == null)
            {
                throw new Exception("WsDataSource.GetDataSource: Error retrieving dataSourceName: " + dataSourceName);
            }
            return ds;
        }


    }
}
