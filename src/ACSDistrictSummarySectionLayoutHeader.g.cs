// What Silverlight's XAML build generates from ACSDistrictSummarySectionLayoutHeader.xaml.
using System;
using System.Windows;
using System.Windows.Controls;

namespace PelvoZa.libSvMassDataReport.Reports
{
    public partial class ACSDistrictSummarySectionLayoutHeader : UserControl
    {
        internal Border headBorder;

        public void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("/libSvMassDataReport;component/ACSDistrictSummarySectionLayoutHeader.xaml", UriKind.Relative));
            this.headBorder = ((Border)(this.FindName("headBorder")));
        }
    }
}
