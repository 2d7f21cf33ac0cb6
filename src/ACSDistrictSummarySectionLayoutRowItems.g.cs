// What Silverlight's XAML build generates from ACSDistrictSummarySectionLayoutRowItems.xaml.
using System;
using System.Windows;
using System.Windows.Controls;

namespace PelvoZa.libSvMassDataReport.Reports
{
    public partial class ACSDistrictSummarySectionLayoutRowItems : UserControl
    {
        internal Border rowsBorder;
        internal DataGrid rowsDataGrid;

        public void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("/libSvMassDataReport;component/ACSDistrictSummarySectionLayoutRowItems.xaml", UriKind.Relative));
            this.rowsBorder = ((Border)(this.FindName("rowsBorder")));
            this.rowsDataGrid = ((DataGrid)(this.FindName("rowsDataGrid")));
        }
    }
}
