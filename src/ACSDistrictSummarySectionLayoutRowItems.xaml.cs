/*
 * Code-behind for the rows control; the print code fills its markup-defined rowsDataGrid.
 */
using System.Windows;
using System.Windows.Controls;

namespace PelvoZa.libSvMassDataReport.Reports
{
    public partial class ACSDistrictSummarySectionLayoutRowItems : UserControl
    {
        public ACSDistrictSummarySectionLayoutRowItems()
        {
            InitializeComponent();
        }
    }
}
