// Replacement of the district data service, a server that can't be had here. It answers the two
// calls of the service reference over HTTP, on the loopback address that the reference's
// ServiceReferences.ClientConfig names, from its own data files: data/definitions.tsv holds the
// report definition, data/acs<data set>.tsv each census unit's value for each data row.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using PelvoZa.libSvCommonUtilities;
using PelvoZa.ServiceConn.DistrBldrSvcRef;

namespace DistrBldrSvc
{
    public static class Service
    {
        public static void Main()
        {
            Start();
            Console.WriteLine("DistrBldrSvc listening at " + DistrBldrSvcClient.EndpointAddress);
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start()
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(DistrBldrSvcClient.EndpointAddress.ToString());
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true) { Answer(listener.GetContext()); }
                }
                catch (HttpListenerException) { } // the listener was closed
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Answer(HttpListenerContext context)
        {
            JsonElement request = JsonDocument.Parse(context.Request.InputStream).RootElement;
            object reply = context.Request.Url.Segments.Last() == "GetACSReportDefinition"
                ? GetACSReportDefinition() : (object)GetACSDistrictDataSummary(request);
            context.Response.ContentType = "application/json";
            JsonSerializer.Serialize(context.Response.OutputStream, reply);
            context.Response.Close();
        }

        private static ACSReportDefinitionResultDTO GetACSReportDefinition()
        {
            ACSDistrictSummaryReportDefinitionListDTO definition = new ACSDistrictSummaryReportDefinitionListDTO
            {
                ACSDistrictSummaryReportDefinitionList = new ObservableCollection<ACSDistrictSummaryReportDefinitionDTO>(Definitions())
            };
            return new ACSReportDefinitionResultDTO { results = CompressionManager.Compress(SerializationManager.Serialize(definition)) };
        }

        // Each data row (neither a table's "_000A" title nor its "_000B" universe) of the asked
        // tables gets the sum of its values over the district's census units.
        private static ACSDistrictDataSummaryResultDTO GetACSDistrictDataSummary(JsonElement request)
        {
            string dataSet = request.GetProperty("dataSet").GetString();
            string[] units = Encoding.UTF8.GetString(CompressionManager.DecompressToByteArray(request.GetProperty("condensed").GetBytesFromBase64()))
                .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            string[] tableIDs = request.GetProperty("tableIDs").GetString().Split(',');

            string dataFile = "acs" + dataSet + ".tsv";
            if (!File.Exists(DataPath(dataFile)))
            {
                return new ACSDistrictDataSummaryResultDTO { errorMessage = "Data set " + dataSet + " is not held" };
            }
            string[] columns = File.ReadLines(DataPath(dataFile)).First().Split('\t');
            Dictionary<string, string[]> unitValues = Rows(dataFile).ToDictionary(fields => fields[0]);
            string unknownUnit = units.FirstOrDefault(unit => !unitValues.ContainsKey(unit));
            if (null != unknownUnit)
            {
                return new ACSDistrictDataSummaryResultDTO { errorMessage = "Unknown census unit " + unknownUnit };
            }

            IEnumerable<ACSDistrictSummaryDataDTO> rows = Definitions()
                .Where(row => tableIDs.Contains(row.tableID) && !row.header.EndsWith("_000A") && !row.header.EndsWith("_000B"))
                .Select(row => new ACSDistrictSummaryDataDTO
                {
                    dictionaryID = row.dictionaryID,
                    dataValue = Sum(units.Select(unit => unitValues[unit][Array.IndexOf(columns, row.dictionaryID.ToString())]))
                });
            return new ACSDistrictDataSummaryResultDTO { dataSummary = new ObservableCollection<ACSDistrictSummaryDataDTO>(rows) };
        }

        // A value that is no number, such as "(X)", is passed on as it is.
        private static string Sum(IEnumerable<string> values)
        {
            double sum = 0, value;
            foreach (string text in values)
            {
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) { return text; }
                sum += value;
            }
            return sum.ToString(CultureInfo.InvariantCulture);
        }

        private static List<ACSDistrictSummaryReportDefinitionDTO> Definitions()
        {
            return Rows("definitions.tsv").Select(fields => new ACSDistrictSummaryReportDefinitionDTO
            {
                dictionaryID = int.Parse(fields[0]),
                header = fields[1],
                subject_area = fields[2],
                tableID = fields[3],
                detailDesc = fields[4],
                parentDictionaryID = int.Parse(fields[5]),
                level = int.Parse(fields[6]),
                stateWide = fields[7],
                stateWidePercent = fields[8]
            }).ToList();
        }

        // The rows of a data file below its heading line, split at tabs.
        private static IEnumerable<string[]> Rows(string dataFile)
        {
            return File.ReadLines(DataPath(dataFile)).Skip(1).Select(line => line.Split('\t'));
        }

        private static string DataPath(string dataFile)
        {
            return Path.Combine(AppContext.BaseDirectory, "data", dataFile);
        }
    }
}
