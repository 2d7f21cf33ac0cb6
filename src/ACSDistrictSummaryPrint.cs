/*
 * Prints a list of sections across as many sheets as needed. PrintDocument calls the PrintPage
 * handler once per sheet, and the locals declared before it persist between calls, so each call
 * resumes where the last stopped. Each section becomes a measured header control followed by a
 * grid holding its rows, which are height-estimated. When content is left over, the handler sets
 * HasMorePages to request another call.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Printing;

namespace PelvoZa.libSvMassDataReport.Reports
{
    public class ACSDistrictSummaryPrint
    {
        public void Print(ObservableCollection<ACSDistrictSummarySection> sectionList)
        {
            // sectionItemIndex, sectionItemRowIndex and buildingHeader are captured by the handler
            // and act as the cursor carried from one sheet to the next.
            int sectionItemIndex = 0;
            int sectionItemRowIndex = 0;
            bool buildingHeader = true;
            var currentRowList = new ObservableCollection<ACSDistrictSummaryReportRow>();
            int currentRowIndex = 0;

            PrintDocument pd = new PrintDocument();

            pd.PrintPage += (s, pe) =>
            {
                var printPage = new StackPanel();
                // Each sheet starts with its full printable height available.
                double spaceLeft = pe.PrintableArea.Height;
                bool quitPrint = false;
                ACSDistrictSummarySectionLayoutHeader header;
                ACSDistrictSummarySectionLayoutRowItems rowItems;

                while (sectionItemIndex < sectionList.Count)
                {
                    if (quitPrint)
                    {
                        break;
                    }

                    if (buildingHeader)
                    {
                        header = new ACSDistrictSummarySectionLayoutHeader();
                        header.DataContext = sectionList[sectionItemIndex];
                        printPage.Children.Add(header);
                        // Measuring with unbounded height makes DesiredSize report the panel's
                        // natural height.
                        printPage.Measure(new System.Windows.Size(pe.PrintableArea.Width, double.PositiveInfinity));
                        // A header that doesn't fit is moved to the next sheet only when something
                        // else is already on this one. A header that is alone on a sheet stays
                        // there even if it overflows, so the same header is not deferred on every
                        // call.
                        if (header.headBorder.DesiredSize.Height > spaceLeft && printPage.Children.Count > 1)
                        {
                            printPage.Children.Remove(header);
                            pe.HasMorePages = true;
                            break;
                        }

                        // The remaining space is recomputed from the height of everything on the
                        // panel, not just the header.
                        spaceLeft = pe.PrintableArea.Height - printPage.DesiredSize.Height;

                        buildingHeader = false;
                        currentRowList = new ObservableCollection<ACSDistrictSummaryReportRow>();
                        sectionItemRowIndex = 0;
                    }
                    else
                    {
                        // Each sheet gets its own grid holding only the rows that fit on that
                        // sheet.
                        currentRowList = new ObservableCollection<ACSDistrictSummaryReportRow>();
                        currentRowIndex = 0;
                        rowItems = new ACSDistrictSummarySectionLayoutRowItems();
                        rowItems.rowsDataGrid.ItemsSource = currentRowList;
                        printPage.Children.Add(rowItems);
                        // Rows are estimated at 25 units each rather than measured; when less
                        // than a row's space is left the row just added is removed and printing
                        // resumes from it on the next sheet.
                        while (sectionItemRowIndex < sectionList[sectionItemIndex].dataList.Count)
                        {
                            currentRowList.Add(sectionList[sectionItemIndex].dataList[sectionItemRowIndex]);

                            // For example, with 60 left, two rows fit (60 to 35 to 10) and the
                            // third is removed again. Because sectionItemRowIndex is not advanced,
                            // the next sheet resumes at that row. Because buildingHeader stays
                            // false, the header is not repeated.
                            if (spaceLeft < 25)
                            {
                                currentRowList.RemoveAt(currentRowIndex);
                                pe.HasMorePages = true;
                                quitPrint = true;
                                break;
                            }

                            currentRowIndex++;
                            sectionItemRowIndex++;
                            spaceLeft = spaceLeft - 25;
                        }

                        // Every row of the section has been placed, so the next section begins
                        // with its header.
                        if (quitPrint == false)
                        {
                            sectionItemIndex++;
                            buildingHeader = true;
                        }
                    }
                }
                // When HasMorePages was not set during this call, this sheet is the last.
                pe.PageVisual = printPage;
            };
            // Starts the job; the handler above then runs for every sheet.
            pd.Print("test print");
        }
    }
}
