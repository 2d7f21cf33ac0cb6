using System;
using PelvoZa.ServiceConn.DistrBldrSvcRef;

namespace PelvoZa.libSvOpenDistricts.DataService
{
    /// <summary>
    /// Sends requests to the district data service and hands each reply to the caller's callback.
    /// The request counts go up here when a request is sent; the callbacks take them down.
    /// </summary>
    public class ServiceDAL
    {
        public int getACSReportDefinitionRequestCount = 0;
        public int getACSDistrictDataSummaryRequestCount = 0;

        public void GetACSReportDefinition(EventHandler<GetACSReportDefinitionCompletedEventArgs> callback)
        {
            DistrBldrSvcClient client = new DistrBldrSvcClient();
            client.GetACSReportDefinitionCompleted += callback;
            getACSReportDefinitionRequestCount++;
            client.GetACSReportDefinitionAsync();
        }

        public void GetACSDistrictDataSummary(int district, byte[] condensed, string dataSet, string tableIDs,
            EventHandler<GetACSDistrictDataSummaryCompletedEventArgs> callback)
        {
            DistrBldrSvcClient client = new DistrBldrSvcClient();
            client.GetACSDistrictDataSummaryCompleted += callback;
            getACSDistrictDataSummaryRequestCount++;
            client.GetACSDistrictDataSummaryAsync(district, condensed, dataSet, tableIDs);
        }
    }
}
