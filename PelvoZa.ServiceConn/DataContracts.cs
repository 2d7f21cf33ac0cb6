using System.Collections.ObjectModel;

namespace PelvoZa.ServiceConn.DistrBldrSvcRef
{
    /// <summary>
    /// One row of the ACS report definition: a table's title (header "..._000A"), its universe
    /// ("..._000B") or a data row, nested under parentDictionaryID (-1 for a root).
    /// </summary>
    public class ACSDistrictSummaryReportDefinitionDTO
    {
        public int dictionaryID { get; set; }
        public string header { get; set; }
        public string subject_area { get; set; }
        public string tableID { get; set; }
        public string detailDesc { get; set; }
        public int parentDictionaryID { get; set; }
        public int level { get; set; }
        public string stateWide { get; set; }
        public string stateWidePercent { get; set; }
    }

    public class ACSDistrictSummaryReportDefinitionListDTO
    {
        public ObservableCollection<ACSDistrictSummaryReportDefinitionDTO> ACSDistrictSummaryReportDefinitionList { get; set; }
    }

    /// <summary>
    /// A district's value for one data row of the definition.
    /// </summary>
    public class ACSDistrictSummaryDataDTO
    {
        public int dictionaryID { get; set; }
        public string dataValue { get; set; }
    }

    /// <summary>
    /// Reply to GetACSReportDefinition: the definition list, serialized and compressed.
    /// </summary>
    public class ACSReportDefinitionResultDTO
    {
        public string errorMessage { get; set; }
        public byte[] results { get; set; }
    }

    /// <summary>
    /// Reply to GetACSDistrictDataSummary.
    /// </summary>
    public class ACSDistrictDataSummaryResultDTO
    {
        public string errorMessage { get; set; }
        public ObservableCollection<ACSDistrictSummaryDataDTO> dataSummary { get; set; }
    }
}
