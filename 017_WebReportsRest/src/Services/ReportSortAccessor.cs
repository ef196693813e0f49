namespace WebReports.Rest.Services
{
    /// <summary>
    /// Provides management of Report Sorts.
    /// </summary>
    public class ReportSortAccessor : Accessors.SecondaryResourceCollectionAccessor<WebReports.Api.Reports.Report, ReportSortAccessor.ReportSortPackage, System.Collections.Generic.IList<ReportSortResourceItem>, ReportSortsResource>
    {
        /// <summary>
        /// Gets the base API resource required to get sorts from.
        /// </summary>
        /// <returns>Gets the target report as a base type.</returns>
        protected override WebReports.Api.Reports.Report GetBaseApiResource(WebReports.Api.Api api, string bid = null)
        {
            // The two false arguments and the cast mean a null return when the loaded object is
            // not a Report.
            return api.ReportObjectFactory.LoadFromApi(false, false) as WebReports.Api.Reports.Report;
        }

        /// <summary>
        /// This feature is not supported.
        /// </summary>
        protected override ReportSortPackage CreateApiResource(WebReports.Api.Reports.Report apiBase, ReportSortsResource clientResource, bool isAuthorized)
        {
            // Sorts can only be read or saved on an existing report; creating them through this
            // accessor throws.
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Creates a new package containing the sorts of the provided API report object
        /// </summary>
        protected override ReportSortPackage GetApiResource(WebReports.Api.Reports.Report apiBase, string id, bool isAuthorized)
        {
            // The package wraps the report's own sort collection, so the id is ignored and edits
            // to the package change the report.
            return new ReportSortPackage(apiBase);
        }

        /// <summary>
        /// This feature is not supported.
        /// </summary>
        protected override bool DeleteApiResource(WebReports.Api.Reports.Report apiBase, string id, bool isAuthorized)
        {
            // Deleting is not supported; to drop sorts, save with the replace flag and a shorter
            // list.
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Saves changes made to the client resource the changes made to the API object.
        /// </summary>
        protected override void SaveApiResource(ReportSortsResource clientResource, ReportSortPackage apiResource, bool isComplete, bool isAuthorized)
        {
            // Works on the live sort collection of the report, so there is nothing to copy back
            // after the save.
            this.Save(clientResource, apiResource, isComplete, isAuthorized);
        }

        /// <summary>
        /// Updates the sorts in the API object with the new sorts from the client resource.
        /// </summary>
        private void Save(ReportSortsResource clientResource, ReportSortPackage apiResource, bool isComplete, bool isAuthorized)
        {
            //Replace all sorts flag
            if (clientResource.ReplaceFlag == true)
            {
                //Clear the api list
                apiResource.Sorts.Clear();

                //Add each client sort
                foreach (var clientSelect in clientResource.SortItems)
                {
                    //Create a new sort in the report
                    var apiSort = apiResource.Sorts.NewSort();
                    // The client item's Id is stored as the sort text, which is also the key
                    // GetSort looks up on a later save.
                    apiSort.SortText = clientSelect.Id;
                    apiSort.AscendingFlag = clientSelect.Asc;
                }
            }
            else
            {
                //Update each client sort
                foreach (var clientSelect in clientResource.SortItems)
                {
                    // Without the replace flag, an Id already present keeps its place and only its
                    // direction changes.
                    var apiSort = apiResource.Sorts.GetSort(clientSelect.Id);

                    // An unknown Id is appended as a new sort, so a partial save never removes or
                    // reorders existing sorts.
                    if (apiSort == null)
                    {
                        apiSort = apiResource.Sorts.NewSort();
                        apiSort.SortText = clientSelect.Id;
                    }

                    //Update the sort direction
                    apiSort.AscendingFlag = clientSelect.Asc;
                }
            }
        }

        /// <summary>
        /// This feature is not supported.
        /// </summary>
        protected override System.Collections.Generic.IList<ReportSortResourceItem> CreateClientListResources(WebReports.Api.Reports.Report apiBase, bool isAuthorized, System.Func<ReportSortPackage, bool, bool> shouldInclude)
        {
            // Listing is not supported; sorts are read as a single resource through
            // CreateClientResource.
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Creates the client resource based on the API resource.
        /// </summary>
        protected override ReportSortsResource CreateClientResource(ReportSortPackage apiResource, bool isAuthorized)
        {
            var resource = new ReportSortsResource();

            //Create the client items
            resource.SortItems = new ReportSortResourceItem[apiResource.Sorts.Count];
            // The client array keeps the report's sort order, since sort position is part of the
            // sort's meaning.
            for (int i = 0; i < apiResource.Sorts.Count; i++)
            {
                resource.SortItems[i] = new ReportSortResourceItem(apiResource.Sorts[i]);
            }

            return resource;
        }

        /// <summary>
        /// Provides a package of collections to contain report associated information
        /// </summary>
        public class ReportSortPackage
        {
            /// <summary>
            /// Refers to the report's collection rather than a copy, so Save writes straight to the
            /// report.
            /// </summary>
            public WebReports.Api.Reports.ReportSortCollection Sorts { get; set; }

            public ReportSortPackage(WebReports.Api.Reports.Report report)
            {
                this.Sorts = report.Sorts;
            }
        }
    }
}
