/*
 * Code-behind for the section header control; InitializeComponent loads its layout from markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PelvoZa.libSvMassDataReport.Reports
{
    public partial class ACSDistrictSummarySectionLayoutHeader : UserControl
    {
        public ACSDistrictSummarySectionLayoutHeader()
        {
            InitializeComponent();
        }
    }
}
