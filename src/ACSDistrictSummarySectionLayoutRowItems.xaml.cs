using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace PelvoZa.libSvMassDataReport.Reports
{
    public partial class ACSDistrictSummarySectionLayoutRowItems : UserControl
    {
        /// <summary>
        /// Holds the grid that Print fills with one page's share of a section's rows.
        /// </summary>
        public ACSDistrictSummarySectionLayoutRowItems()
        {
            InitializeComponent();
        }
    }
}
