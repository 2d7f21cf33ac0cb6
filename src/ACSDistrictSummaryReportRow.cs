/*
 * Holds the values for one printed report row. The counts and percentages are stored as strings,
 * so they are shown exactly as supplied.
 */
namespace PelvoZa.libSvMassDataReport.Reports
{
    public class ACSDistrictSummaryReportRow
    {
        /// <summary>
        /// level is a public field rather than a property, so data binding cannot read it.
        /// </summary>
        public int level;
        private string _header;
        private int _dictionaryID;
        private int _parentDictionaryID;
        private string _detailDesc;
        private string _itemCount;
        private string _itemPercent;
        private string _stateWideCount;
        private string _stateWidePercent;

        public string header { get => _header; set => _header = value; }

        /// <summary>
        /// The two IDs are stored as given; nothing in this class relates them to each other.
        /// </summary>
        public int dictionaryID { get => _dictionaryID; set => _dictionaryID = value; }

        public int parentDictionaryID { get => _parentDictionaryID; set => _parentDictionaryID = value; }

        public string detailDesc { get => _detailDesc; set => _detailDesc = value; }

        public string itemCount { get => _itemCount; set => _itemCount = value; }

        public string itemPercent { get => _itemPercent; set => _itemPercent = value; }

        public string stateWideCount { get => _stateWideCount; set => _stateWideCount = value; }

        public string stateWidePercent { get => _stateWidePercent; set => _stateWidePercent = value; }
    }
}
