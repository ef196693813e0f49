/*
 * Backs the map wizard and turns location names into map points. It hosts the wizard's tab
 * controls and hands each one the same PageInfo. GeocodeData first looks names up in a SQLite
 * cache. It then sends up to 50 uncached names to the geocoding service at once, waiting at most
 * about five seconds. Names with zero results are retried with a shorter search text, and new
 * places are written back to the cache. Points, failures and counters all come back in one
 * GeocodeDataReturn. GetPolygons only forwards polygon strings together with the map cache path.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Data.SQLite;
using System.Timers;
using System.Threading;

using WebReports.Api.Common;
using WebReports.Api.Maps;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
	public class GoogleMapCtrl : WebReports.UI.Client.BaseCtrl
	{
		/// <summary>
		/// Used only to write one line listing the names that still had zero results after the
		/// retry.
		/// </summary>
		protected static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

		/// <summary>
		/// Per thread, so each request has its own timer; SetTimer replaces it on each GeocodeData
		/// call.
		/// </summary>
		[ThreadStatic]
		private static System.Timers.Timer asyncTimer;

		protected HtmlGenericControl MainDiv;
		protected TabCtrl MapTabCtrl;
		protected GoogleMapLocationsCtrl GoogleMapLocationsCtrl;
		protected GoogleMapDataCtrl GoogleMapDataCtrl;
		protected GoogleMapAppearanceCtrl GoogleMapAppearanceCtrl;
		protected GoogleMapSizeAndPreviewCtrl GoogleMapSizeAndPreviewCtrl;

		/// <summary>
		/// Registers the client scripts for this wizard and for every child tab control it hosts,
		/// then records an audit entry for the control.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, new string[] { "GoogleMapCtrl", "Widget", "WidgetPreviewCtrl", "GoogleMapSizeAndPreviewCtrl", "GoogleMapLocationsCtrl", "GoogleMapDataCtrl", "EditableListCtrl", "SimpleReport", "GoogleMapNumberFormatDialog", "GoogleMapLocationTypesCtrl", "GoogleMapAppearanceCtrl" });
			WebReports.Api.Common.Utilities.SystemAuditMgr(PageInfo, AuditTransactionType.GoogleMapCtrl, null, -1);
		}

		/// <summary>
		/// Child controls such as GoogleMapLocationsCtrl build their content from PageInfo in their
		/// own Page_Load, so this must run before they load; otherwise their label arrays are still
		/// null.
		/// </summary>
		public override void Initialize(PageInfo pageInfo)
		{
			base.Initialize(pageInfo);
			this.GoogleMapLocationsCtrl.PageInfo = pageInfo;
			this.GoogleMapSizeAndPreviewCtrl.PageInfo = pageInfo;
			this.GoogleMapDataCtrl.PageInfo = pageInfo;
			this.GoogleMapAppearanceCtrl.PageInfo = pageInfo;
			UIUtilities.RegisterWidgetJavascriptResource(this, "GoogleMap", pageInfo);
		}

		/*
		 * Returns:
		 * 	1) Empty location list
		 * 	2) No geocode results
		 */
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false)]
		public static GeocodeDataReturn GeocodeData(WebReports.Api.Maps.GoogleMapDataToGeocode LocationData, bool locationsAreStreetAddresses)
		{
			// Works in three stages that share the lists below: cache lookup, at most one batch of
			// service requests, then parsing and caching of the new results. An INVALID_REQUEST
			// status throws and ends the whole call.
			PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo(true);
			GeocodeDataReturn retVal = new GeocodeDataReturn();
			List<GoogleMapDataPoint> geocodeResultList = new List<GoogleMapDataPoint>();

			string connectionString = WebReports.Api.Maps.GoogleMap.SetUpSQLiteLocationDatabase(pageInfo.SetupData.MapCachePath);
			
			List<string> locationsToSearchFor = new List<string>();
			List<string> listOfAllLocations = new List<string>();
			HashSet<string> listOfLocationsWithoutDuplicates = new HashSet<string>();
			// Dedupes without regard to case. For example, Paris, paris, Rome gives
			// locationsToSearchFor Paris, Rome and listOfAllLocations paris, paris, rome.
			// listOfAllLocations keeps one lowercased entry per input, so its indexes line up with
			// LocationData.Locations.
			for (int i = 0; i < LocationData.Locations.Count; i++)
			{
				if (!listOfLocationsWithoutDuplicates.Contains(LocationData.Locations[i].LocationName.ToLower()))
				{
					locationsToSearchFor.Add(LocationData.Locations[i].LocationName);
					listOfLocationsWithoutDuplicates.Add(LocationData.Locations[i].LocationName.ToLower());
				}

				listOfAllLocations.Add(LocationData.Locations[i].LocationName.ToLower());
			}

			// This maintains the last index that was added so that two of the same location will be separated
			HashSet<string> successfulLocations = new HashSet<string>();
			// Input indexes that already have a point, so that a repeated name yields exactly one
			// point per occurrence.
			HashSet<int> indexesUsed = new HashSet<int>();

			int currentCount = 0;
			while (currentCount < locationsToSearchFor.Count())
			{
				// Limits each query to at most 990 names. For example, 2000 distinct names are
				// queried as 990, 990 and 20.
				var locationSubset = locationsToSearchFor.GetRange(currentCount, Math.Min(990, locationsToSearchFor.Count() - currentCount));
				currentCount += locationSubset.Count();

				using (SQLiteConnection conn = new SQLiteConnection(connectionString))
				{
					conn.Open();

					var sqliteCmd = new SQLiteCommand();
					// The text of the IN list comes from BuildPlaceHolderString, which is also
					// given the command by ref.
					sqliteCmd.CommandText = $@"select * from mapLocations where name in ({GoogleMap.BuildPlaceHolderString(locationSubset, ref sqliteCmd)})";
					sqliteCmd.Connection = conn;
				
					using (sqliteCmd)
					using (SQLiteDataReader reader = sqliteCmd.ExecuteReader())
					{
						while (reader.Read())
						{
							string name = reader["name"].ToString();

							string placeID = reader["placeID"].ToString();
							double lat = Double.Parse(reader["lat"].ToString());
							double lng = Double.Parse(reader["lng"].ToString());
							string city = reader["city"].ToString();
							string zipCode = reader["zipCode"].ToString();
							string admin2 = reader["admin2"].ToString();
							string admin1 = reader["admin1"].ToString();
							string country = reader["country"].ToString();
							
							// Walks every input index with this name, lowercased, and builds one
							// point per index. Each point carries that input's own values and
							// conditional color. So a cached paris matching inputs 0 and 1 gives
							// two points.
							int currentLocationIndex = listOfAllLocations.IndexOf(name.ToLower());
							while (currentLocationIndex != -1 && !indexesUsed.Contains(currentLocationIndex))
							{
								var dataPoint = new GoogleMapDataPoint(name, placeID, lat, lng, city, zipCode, admin2, admin1, country, LocationData.Locations[currentLocationIndex].Values.ToArray(), LocationData.Locations[currentLocationIndex].ConditionalColor, false);
								geocodeResultList.Add(dataPoint);
								indexesUsed.Add(currentLocationIndex);

								currentLocationIndex = listOfAllLocations.IndexOf(name.ToLower(), currentLocationIndex + 1);
							}

							// Lowercased so the step below can skip every casing of a name that
							// was found in the cache.
							successfulLocations.Add(name.ToLower());
						}
					}
				}
			}

			List<GoogleMapLocationData> locationsToSearch = new List<GoogleMapLocationData>();
			// Only runs when the cache left some inputs without a point. Blank names are counted
			// and skipped. Each remaining input takes one slot, duplicates included. After 50
			// slots the rest are reported as failed and chunkData is set.
			if (geocodeResultList.Count < LocationData.Locations.Count)
			{
				for (int i = 0; i < LocationData.Locations.Count; i++)
				{
					if (!successfulLocations.Contains(LocationData.Locations[i].LocationName.ToLower()))
					{
						if (LocationData.Locations[i].LocationName == "")
						{
							retVal.emptyLocations++;
							continue;
						}
						if (locationsToSearch.Count >= 50)
						{
							retVal.chunkData = true;
							retVal.pointsMissing = true;

							retVal.failedLocations.Add(LocationData.Locations[i]);

							continue;
						}

						locationsToSearch.Add(LocationData.Locations[i]);
					}
				}
			}

			List<string> stillMissingLocations = new List<string>();
			List<GoogleMapDataPoint> newCachedLocations = new List<GoogleMapDataPoint>();
			List<string> locationsWithZeroResult = new List<string>();
			List<ParsedGeocodeValues> locationsFormatted = new List<ParsedGeocodeValues>();
			List<string> locationNamesToInsert = new List<string>();
			ConcurrentBag<WebReports.Api.Maps.GoogleMap.GoogleGeocodeReturn> geocodeResultsList = new ConcurrentBag<WebReports.Api.Maps.GoogleMap.GoogleGeocodeReturn>();
			int numTasksLaunched = 0;

			// Started before the requests go out, so the five-second limit covers all of them.
			SetTimer();

			for (int i = 0; i < locationsToSearch.Count; i++)
			{
				if (locationsToSearch[i].LocationName == "")
				{
					retVal.emptyLocations++;
					continue;
				}
				else
				{
					// The callback adds one result per request to the bag; numTasksLaunched is the
					// number the wait below expects.
					GoogleMap.GoogleGeocodeRequestAsyncCallback(pageInfo, locationsToSearch[i], pageInfo.SetupData.General.GoogleMapGeocodeAPIKey, ref geocodeResultsList);
					numTasksLaunched++;
				}
			}

			// Polls every 500 ms until one result has arrived per request or the timer has
			// switched itself off after five seconds.
			while (geocodeResultsList.Count < numTasksLaunched && asyncTimer.Enabled)
				System.Threading.Thread.Sleep(500);
			if (!asyncTimer.Enabled)
			{
				// After a timeout, every searched location without a result in the bag is reported
				// as failed. The method changes retVal in place.
				AddMissingLocations(locationsToSearch, geocodeResultsList, retVal);
			}

			// A new timer is created on every call, so this one is stopped and disposed here.
			asyncTimer.Stop();
			asyncTimer.Dispose();

			foreach (WebReports.Api.Maps.GoogleMap.GoogleGeocodeReturn geocodeResult in geocodeResultsList)
			{
				bool error = false;
				bool insertEmptyResult = false;
				if (geocodeResult == null)
					continue;

				{
					// A name already geocoded earlier in this loop reuses that place data, found
					// by the same index in newCachedLocations. The point keeps its own values and
					// color, is flagged true, and is not written to the cache again.
					if (stillMissingLocations.Contains(geocodeResult.LocationToSearch.LocationName.ToLower()))
					{
						var dataPointToInsert = newCachedLocations[stillMissingLocations.IndexOf(geocodeResult.LocationToSearch.LocationName.ToLower())];

						var newDataPoint = new GoogleMapDataPoint(geocodeResult.LocationToSearch.LocationName, dataPointToInsert.PlaceID, dataPointToInsert.Lat, dataPointToInsert.Lng, dataPointToInsert.City, dataPointToInsert.ZipCode, dataPointToInsert.Admin2, dataPointToInsert.Admin1, dataPointToInsert.Country, geocodeResult.LocationToSearch.Values.ToArray(), geocodeResult.LocationToSearch.ConditionalColor, true);
						geocodeResultList.Add(newDataPoint);
						continue;
					}

					// Of the non-OK statuses, only ZERO_RESULTS leads to a retry; any other status
					// marks the location as failed and skips parsing.
					if (geocodeResult.SearchStatus != "OK")
					{
						if (geocodeResult.SearchStatus == "INVALID_REQUEST")
						{
							throw new Exception("The geocoding request was formatted incorrectly. Please contact your administrator.");
						}

						else if (geocodeResult.SearchStatus == "ZERO_RESULTS")
						{
							insertEmptyResult = true;
						}
						else
						{
							retVal.pointsMissing = true;
							retVal.failedLocations.Add(geocodeResult.LocationToSearch);

							error = true;
						}
					}

					if (insertEmptyResult)
					{
						// Retries without the first comma-separated part. For example, "12 Main
						// St, Springfield, IL" retries as "Springfield, IL". With no comma, the
						// whole name is searched again.
						int commaIndex = geocodeResult.LocationToSearch.LocationName.IndexOf(',');
						string newSearchText = commaIndex == -1 ? geocodeResult.LocationToSearch.LocationName
							: geocodeResult.LocationToSearch.LocationName.Substring(commaIndex + 1).Trim();

						// Synchronous retry. Its Result replaces the original on the same object,
						// so the parse below uses the retried answer.
						var newResult = GoogleMap.GoogleGeocodeRequest(pageInfo, newSearchText, pageInfo.SetupData.General.GoogleMapGeocodeAPIKey);
						geocodeResult.Result = newResult.Result;

						if (newResult.SearchStatus != "OK")
						{
							// Finds the entry in locationsToSearch that matches this result; if
							// there is no match, an exception ends the call.
							int failedLocationIndex = -1;
							for (int i = 0; i < locationsToSearch.Count; i++)
							{
							    if (locationsToSearch[i] == geocodeResult.LocationToSearch)
							    {
							        failedLocationIndex = i;
							        break;
							    }
							}
							if (failedLocationIndex == -1) throw new Exception("Geocoded location match not found");

							retVal.pointsMissing = true;

							// A second zero result counts as an empty location and is logged at
							// the end; any other status is reported as failed.
							if (newResult.SearchStatus == "ZERO_RESULTS")
							{
								retVal.zeroResults = true;
								retVal.emptyLocations++;

								locationsWithZeroResult.Add(locationsToSearch[failedLocationIndex].LocationName);
							}
							else
								retVal.failedLocations.Add(locationsToSearch[failedLocationIndex]);

							error = true;
						}
					}

					if (!error)
					{
						// A null parse means the location failed. Otherwise the point is kept. The
						// two insert lists stay aligned by index, as do stillMissingLocations and
						// newCachedLocations.
						var parsedResponse = GoogleMap.GetFullParsedGoogleGeocodeResult(pageInfo, geocodeResult, pageInfo.SetupData.General.GoogleMapGeocodeAPIKey, locationsAreStreetAddresses, false);
						if (parsedResponse == null)
						{
							retVal.pointsMissing = true;
							retVal.failedLocations.Add(geocodeResult.LocationToSearch);
						}
						else
						{
							GoogleMapDataPoint dataPoint = new GoogleMapDataPoint(geocodeResult.LocationToSearch.LocationName, parsedResponse.placeID, Double.Parse(parsedResponse.lat), Double.Parse(parsedResponse.lng), parsedResponse.city, parsedResponse.zipCode, parsedResponse.admin2, parsedResponse.admin1, parsedResponse.country, geocodeResult.LocationToSearch.Values.ToArray(), geocodeResult.LocationToSearch.ConditionalColor, false);
							geocodeResultList.Add(dataPoint);

							locationsFormatted.Add(parsedResponse);
							locationNamesToInsert.Add(geocodeResult.LocationToSearch.LocationName);
							stillMissingLocations.Add(geocodeResult.LocationToSearch.LocationName.ToLower());
							newCachedLocations.Add(dataPoint);
						}
					}
				}
			}

			// One insert ... select statement writes every newly parsed place. Only the first
			// occurrence of each name reaches these lists.
			if (locationNamesToInsert.Count > 0)
			{
				using (SQLiteConnection conn = new SQLiteConnection(connectionString))
				{
					conn.Open();
					var sqliteCmd = new SQLiteCommand();
					sqliteCmd.CommandText = $"insert into mapLocations (name, placeID, lat, lng, city, zipCode, admin2, admin1, country, timeStamp) select {GoogleMap.BuildBatchInsertString(locationNamesToInsert, locationsFormatted, ref sqliteCmd)}";
					sqliteCmd.Connection = conn;
					using (sqliteCmd)
					{
						sqliteCmd.ExecuteNonQuery();
					}
				}
			}
			if (locationsWithZeroResult.Count > 0)
			{
				// Joins the names with " ; ", so A and B are logged as "A ; B".
				var listToString = locationsWithZeroResult[0];
				for (int i = 1; i < locationsWithZeroResult.Count; i++)
				{
					listToString += " ; " + locationsWithZeroResult[i];
				}
				logger.InfoFormat("The following locations could not be geocoded: {0}", listToString);
			}

			// Cache hits come first, in the order the rows were read, followed by service results
			// in the order the bag yields them.
			retVal.geocodedPoints = geocodeResultList;
			return retVal;
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false)]
		public static GetPolygonsReturnObject GetPolygons(WebReports.Api.Maps.GoogleMapPolygonDataList polygonData)
		{
			// Only reads the cache path from the session's setup data; all polygon work is done by
			// GoogleMap.GetPolygons.
			var pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo(true);

			return GoogleMap.GetPolygons(polygonData.PolygonStrings, pageInfo.SetupData.MapCachePath);
		}
				
		/// <summary>
		/// Result of GeocodeData. pointsMissing is set whenever any location failed. chunkData
		/// means more than 50 uncached inputs were left over. zeroResults means a retry also found
		/// nothing. emptyLocations counts blank names plus those zero-result names.
		/// </summary>
		public class GeocodeDataReturn
		{
			public bool pointsMissing = false;
			public bool chunkData = false;
			public bool zeroResults = false;
			public List<GoogleMapLocationData> failedLocations = new List<GoogleMapLocationData>();
			public List<GoogleMapDataPoint> geocodedPoints = null;
			public int emptyLocations = 0;
		}

		/// <summary>
		/// Fires after 5000 ms. Although AutoReset is true, the handler disables the timer on its
		/// first tick, so the wait loop sees Enabled go false once.
		/// </summary>
		private static void SetTimer()
		{
			asyncTimer = new System.Timers.Timer(5000); // 5 seconds
			
			// Hook up the Elapsed event for the timer. 
			asyncTimer.Elapsed += OnTimedEvent;
			asyncTimer.AutoReset = true;
			asyncTimer.Enabled = true;
		}

		/// <summary>
		/// Uses source rather than the field because Elapsed is raised on a pool thread, where the
		/// [ThreadStatic] field is not this request's timer.
		/// </summary>
		private static void OnTimedEvent(Object source, ElapsedEventArgs e)
		{
			((System.Timers.Timer)source).Enabled = false;
		}

		/// <summary>
		/// Builds the set of locations that did get a result, skipping nulls. Every searched
		/// location outside that set is added to failedLocations and sets pointsMissing. The return
		/// value is the same retVal it was given.
		/// </summary>
		private static GeocodeDataReturn AddMissingLocations(
			List<GoogleMapLocationData> locationsToSearch, 
			ConcurrentBag<WebReports.Api.Maps.GoogleMap.GoogleGeocodeReturn> geocodeResultList,
			GeocodeDataReturn retVal)
		{
			HashSet<GoogleMapLocationData> foundLocations = new HashSet<GoogleMapLocationData>();
			foreach (var x in geocodeResultList)
			{
				if (x != null)
					foundLocations.Add(x.LocationToSearch);
			}
			for (int i = 0; i < locationsToSearch.Count; i++)
			{
				if (!foundLocations.Contains(locationsToSearch[i]))
				{
					retVal.failedLocations.Add(locationsToSearch[i]);
					retVal.pointsMissing = true;
				}
			}

			return retVal;
		}
	}
}
