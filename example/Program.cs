// The host's part, as a console program: example <snapshot file> <district> <tableID,...>
// Puts the snapshot where the district-drawing program saves it, opens the ACS district summary,
// picks the district and ticks the tables, generates the report, writes it and prints it.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using PelvoZa.libSvMassDataReport.Reports;
using PelvoZa.libSvOpenDistricts.Districts;

namespace Example
{
    /// <summary>
    /// The host's UI thread: service replies are posted here and run when the host asks for them.
    /// </summary>
    public class HostDispatcher : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        public override void Post(SendOrPostCallback d, object state) { _queue.Add(() => d(state)); }

        public void RunNext() { _queue.Take()(); }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Snapshot.FilePath));
            File.Copy(args[0], Snapshot.FilePath, true);

            HostDispatcher dispatcher = new HostDispatcher();
            SynchronizationContext.SetSynchronizationContext(dispatcher);
            ACSDistrictSummary summary = new ACSDistrictSummary(new Uri("http://localhost/"), new StackPanel());
            dispatcher.RunNext();

            summary.districtSelectedIndex = int.Parse(args[1]);
            string[] tableIDs = args[2].Split(',');
            foreach (ACSDistrictSummaryListItem table in summary.ACSSubjectTree.SelectMany(subject => subject.subList))
            {
                table.isSelected = tableIDs.Contains(table.tblID);
            }
            if (!summary.CmdACSDistrictSummary.CanExecute(null))
            {
                Console.WriteLine("No report can be generated for district " + args[1]);
                return;
            }
            summary.CmdACSDistrictSummary.Execute(null);
            dispatcher.RunNext();

            foreach (ACSDistrictSummarySection section in summary.ACSDistrictSummaryReportSections)
            {
                Console.WriteLine(section.sectionHeading);
                Console.WriteLine(section.sectionTitle + " - " + section.sectionSubTitle + " (" + section.sectionUniverse + ")");
                foreach (ACSDistrictSummaryReportRow row in section.dataList)
                {
                    Console.WriteLine("{0,-50}{1,10}{2,8}{3,12}{4,8}", row.detailDesc, row.itemCount, row.itemPercent, row.stateWideCount, row.stateWidePercent);
                }
            }
            summary.CmdFilePrint.Execute(null);
        }
    }
}
