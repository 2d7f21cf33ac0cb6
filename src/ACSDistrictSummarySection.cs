// section contains one or more layouts.
// each layout contains header information and one or more rows of items
using System.Collections.Generic;

namespace PelvoZa.libSvMassDataReport.Reports
{
    /// <summary>
    /// Groups a section's heading texts with its rows. The print code places the rows below a
    /// header built from these texts.
    /// </summary>
    public class ACSDistrictSummarySection
    {
        private string _sectionHeading;
        private string _sectionTitle;
        private string _sectionSubTitle;
        private string _sectionUniverse;
        private List<ACSDistrictSummaryReportRow> _dataList;

        public string sectionHeading { get => _sectionHeading; set => _sectionHeading = value; }

        public string sectionTitle { get => _sectionTitle; set => _sectionTitle = value; }

        public string sectionSubTitle { get => _sectionSubTitle; set => _sectionSubTitle = value; }

        public string sectionUniverse { get => _sectionUniverse; set => _sectionUniverse = value; }

        /// <summary>
        /// Computed from dataList on every read and returned as text: a list of 12 rows gives "12".
        /// It throws if dataList is null, and it raises no change notification.
        /// </summary>
        public string sectionDataCount
        {
            get
            {
                return dataList.Count.ToString();
            }
        }

        public List<ACSDistrictSummaryReportRow> dataList { get => _dataList; set => _dataList = value; }
    }
}
