/*
 * Reads a schedule JSON object into a ScheduleResource by hand, acting as a Newtonsoft converter
 * that only deserializes. ReadJson loads the object and hands the nested Filters value to
 * Recombinate. Recombinate walks arrays of filters, and arrays of arrays, depth first. It appends
 * every filter, tagged with grouping counters, to one flat list, and that list becomes both
 * FiltersArray and Filters. Recurrence, Parameters, Batch and Recipients are read again through
 * the caller's serializer. Any start token other than an object is loaded as an array whose items
 * are discarded, and an empty ScheduleResource is returned.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Reflection;
using WebReports.Rest;
using WebReports.Rest.Services.V1;

namespace WebReports.Rest
{
    internal class ScheduleConverterDeserialize : JsonConverter
    {
        /// <summary>
        /// Writing is not supported; this converter is only used for reading.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Matches ScheduleResource and any type derived from it.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(ScheduleResource).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo());
        }

        /// <summary>
        /// Recursive parse of N-dimensional array of filters into flattened list format.
        /// </summary>
        /// <returns></returns>
        public List<ScheduleFilterListResource> Recombinate(ScheduleFilterListResource[][] finalFilters, List<ScheduleFilterListResource> completeList, List<object> filters, int currentIndex, int groupLevel)
        {
            // Each item is either a single filter object or an array. currentIndex advances once
            // per item, so slot i of finalFilters corresponds to item i of filters.
            foreach (var filter in filters)
            {
                if (!(filter is JArray))
                {
                    var filterSingle = new ScheduleFilterListResource[1];

                    // A plain filter never opens or closes a group, so both counts are 0.
                    // GroupWithNext is false only at the top level, where groupLevel is 0.
                    var jsonFilter = (ScheduleFilterListResource)((JToken)filter).ToObject(typeof(ScheduleFilterListResource));

                    filterSingle[0] = jsonFilter;
                    finalFilters[currentIndex] = filterSingle;

                    jsonFilter.GroupWithNext = groupLevel > 0;
                    jsonFilter.GroupStartCnt = 0;
                    jsonFilter.GroupEndCnt = 0;

                    completeList.Add(jsonFilter);
                }
                else
                {
                    //first check if this array is the last level in the array and if so, add to the finalfilterarray and increment the index
                    try
                    {
                        // This succeeds only when every element is a filter object. If an element
                        // is itself an array, ToObject throws and control goes to the catch
                        // branch, which recurses one level deeper.
                        var subJsonFilters = ((JToken)(JArray)filter).ToObject<ScheduleFilterListResource[]>();

                        finalFilters[currentIndex] = subJsonFilters;

                        // Worked case: Filters [f1, [f2, f3]] at level 0 gives f1 with
                        // GroupWithNext false and counts 0/0. The inner array raises the level to
                        // 1, so f2 gets GroupStartCnt 1 and GroupEndCnt 0, and f3 gets
                        // GroupStartCnt 0 and GroupEndCnt 1, both with GroupWithNext true.
                        groupLevel++;
                        for (int i = 0; i < subJsonFilters.Length; i++)
                        {
                            var subFilter = subJsonFilters[i];
                            subFilter.GroupWithNext = groupLevel > 0;
                            // Only the first element opens a group and only the last closes it,
                            // each using the current level as its count. A one-element array sets
                            // both counts on the same filter.
                            subFilter.GroupStartCnt = i == 0 ? groupLevel : 0;
                            subFilter.GroupEndCnt = i == (subJsonFilters.Length - 1) ? groupLevel : 0;

                            completeList.Add(subFilter);
                        }
                    }
                    catch (Exception e)
                    {
                        //create array is of one type with the count of the size of the next JArray

                        List<object> newJsonArray = ((JToken)JArray.Parse(filter.ToString())).ToObject<List<object>>();

                        // The nested array is parsed again as a list of raw items and recursed
                        // into with its own jagged buffer, starting at index 0. completeList is
                        // shared, so filters stay in document order.
                        var newArrayToSubmit = new ScheduleFilterListResource[newJsonArray.Count][];

                        groupLevel++;
                        Recombinate(newArrayToSubmit, completeList, newJsonArray, 0, groupLevel);
                    }
                }
                currentIndex++;
            }

            // The returned list is the same instance that was passed in as completeList.
            return completeList;
        }

        /// <summary>
        /// Custom deserialization of List&lt;List&lt;Filter&gt;&gt; type into a jagged array of T[][]
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
        {
            // Only JSON objects carry schedule fields. Whether Filters is present decides which of
            // the two object shapes is read.
            if (reader.TokenType == JsonToken.StartObject)
            {
                JObject obj = JObject.Load(reader);

                ScheduleResource item = new ScheduleResource();

                if (obj["Filters"] != null)
                {
                    int currentIndex = 0;

                    // filter_list is List<List<Filter>>
                    List<object> filter_list = obj["Filters"].ToObject<List<object>>();
                    // Sized to the top-level item count; Recombinate fills it while building the
                    // flat list.
                    ScheduleFilterListResource[][] finalFilters_list = new ScheduleFilterListResource[filter_list.Count][];

                    List<ScheduleFilterListResource> flattenedList = new List<ScheduleFilterListResource>();

                    flattenedList = Recombinate(finalFilters_list, flattenedList, filter_list, currentIndex, 0);

                    item.FiltersArray = flattenedList.ToArray();
                    // Missing string fields become empty strings, not null.
                    item.ScheduleName = obj["ScheduleName"] != null ? obj["ScheduleName"].ToString() : "";
                    item.ReportName = obj["ReportName"] != null ? obj["ReportName"].ToString() : "";
                    item.ExportType = obj["ExportType"] != null ? obj["ExportType"].ToString() : "";
                    item.Password = obj["Password"] != null ? obj["Password"].ToString() : "";
                    // Filters and FiltersArray end up referencing the same flattened array.
                    item.Filters = item.FiltersArray;

                    // Each optional section is written to JSON text with a plain serializer, then
                    // read back with the caller's serializer. This way the caller's settings and
                    // converters apply to the nested types.
                    if (obj["Recurrence"] != null)
                    {
                        JsonSerializer localJsonSerializer = new JsonSerializer();
                        TextWriter writer = new StringWriter();
                        localJsonSerializer.Serialize(writer, obj["Recurrence"]);
                        TextReader tr = new StringReader(writer.ToString());
                        ScheduleRecurrence rtrn = (ScheduleRecurrence)serializer.Deserialize(tr, typeof(ScheduleRecurrence));
                        item.Recurrence = rtrn;
                    }

                    if (obj["Parameters"] != null)
                    {
                        JsonSerializer localJsonSerializer = new JsonSerializer();
                        TextWriter writer = new StringWriter();
                        localJsonSerializer.Serialize(writer, obj["Parameters"]);
                        TextReader tr = new StringReader(writer.ToString());
                        ScheduleParameterListResource[] rtrn = (ScheduleParameterListResource[])serializer.Deserialize(tr, typeof(ScheduleParameterListResource[]));
                        item.Parameters = rtrn;
                    }

                    if (obj["Batch"] != null)
                    {
                        JsonSerializer localJsonSerializer = new JsonSerializer();
                        TextWriter writer = new StringWriter();
                        localJsonSerializer.Serialize(writer, obj["Batch"]);
                        TextReader tr = new StringReader(writer.ToString());
                        ScheduleBatchInfo rtrn = (ScheduleBatchInfo)serializer.Deserialize(tr, typeof(ScheduleBatchInfo));
                        item.Batch = rtrn;
                    }

                    if (obj["Recipients"] != null)
                    {
                        JsonSerializer localJsonSerializer = new JsonSerializer();
                        TextWriter writer = new StringWriter();
                        localJsonSerializer.Serialize(writer, obj["Recipients"]);
                        TextReader tr = new StringReader(writer.ToString());
                        ScheduleRecipientInfo rtrn = (ScheduleRecipientInfo)serializer.Deserialize(tr, typeof(ScheduleRecipientInfo));
                        item.Recipients = rtrn;
                    }

                    return item;
                }
                else if (obj["Parameters"] != null)
                {
                    // Without Filters, only Parameters is read; every other field keeps its
                    // ScheduleResource default.
                    JsonSerializer localJsonSerializer = new JsonSerializer();
                    TextWriter writer = new StringWriter();
                    localJsonSerializer.Serialize(writer, obj["Parameters"]);
                    TextReader tr = new StringReader(writer.ToString());
                    ScheduleParameterListResource[] rtrn = (ScheduleParameterListResource[])serializer.Deserialize(tr, typeof(ScheduleParameterListResource[]));
                    item.Parameters = rtrn;
                    return item;
                }
            }
            else
            {
                // The whole array is consumed so the reader moves past it; the deserialized list
                // is not used.
                JArray array = JArray.Load(reader);

                IList<ScheduleResource> target = array.ToObject<IList<ScheduleResource>>();

                // return dummy object
                return new ScheduleResource();
            }

            // Reached when the object has neither Filters nor Parameters, so the caller gets null.
            return null;
        }

    }
}
