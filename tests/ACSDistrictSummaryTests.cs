/*
 * Drives ACSDistrictSummary end to end, taking the same host steps as the example program, against
 * the in-process Service. Each test writes a snapshot to the per-user path and opens the summary
 * on a HostDispatcher. It calls RunNext once per service reply, because replies are only posted
 * there and run only when pumped. Console output is captured so that message boxes and printed
 * pages can be asserted. Tests run one at a time because they share the console, the snapshot path
 * and the listener's endpoint.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Controls;
using DistrBldrSvc;
using Example;
using PelvoZa.libSvCommonUtilities;
using PelvoZa.libSvMassDataReport.Reports;
using PelvoZa.libSvOpenDistricts.Districts;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelvoZa.libSvMassDataReport.Tests
{
    // Each test hosts the summary as the example does, against the data service replacement, with
    // the snapshot in a folder of its own and standard output (message boxes, printing) captured.
    public class ACSDistrictSummaryTests : IDisposable
    {
        /// <summary>
        /// Two census unit IDs as one comma-separated condensed district, the form each snapshot
        /// entry takes; the service sums its values over both units.
        /// </summary>
        private const string District1 = "12001000100,12001000200";

        private readonly HttpListener _service;
        /// <summary>
        /// RunNext blocks while the queue is empty, so every call must match a reply that a sent
        /// request will actually post.
        /// </summary>
        private readonly HostDispatcher _dispatcher = new HostDispatcher();
        private readonly StringWriter _output = new StringWriter();

        static ACSDistrictSummaryTests()
        {
            // On Unix-like systems LocalApplicationData resolves through XDG_DATA_HOME. Setting it
            // before Snapshot.FilePath is first read moves the snapshot into a temp folder instead
            // of the user's real one.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "libSvMassDataReport.tests"));
        }

        public ACSDistrictSummaryTests()
        {
            // Each test gets its own writer, so output from earlier tests can't reach its
            // assertions.
            Console.SetOut(_output);
            Directory.CreateDirectory(Path.GetDirectoryName(Snapshot.FilePath));
            // This clears any snapshot left by an earlier test; File.Delete doesn't throw when the
            // file is absent.
            File.Delete(Snapshot.FilePath);
            // Each test binds the configured endpoint anew. Dispose closes the listener, which
            // ends its thread's loop and frees the prefix for the next test.
            _service = Service.Start();
        }

        public void Dispose() { _service.Close(); }

        private static void SaveSnapshot(params string[] districts)
        {
            // Entry 0 is the blank placeholder, so districts[i] becomes district i + 1 and
            // districtCount counts only the real districts.
            SnapshotFile snapshot = new SnapshotFile
            {
                condensedList = new[] { "" }.Concat(districts).ToList(),
                planName = "",
                planType = "HOUSE",
                districtCount = districts.Length,
                snapshotTime = new DateTime(2026, 12, 1, 9, 30, 0)
            };
            // The snapshot is written with the same data contract XML that Snapshot.Load reads
            // back.
            File.WriteAllText(Snapshot.FilePath, SerializationManager.Serialize(snapshot));
        }

        private ACSDistrictSummary Open()
        {
            // The context is set before construction so that the client captures this dispatcher;
            // the single RunNext then runs the one reply posted while the summary was being built.
            SynchronizationContext.SetSynchronizationContext(_dispatcher);
            ACSDistrictSummary summary = new ACSDistrictSummary(new Uri("http://localhost/"), new StackPanel());
            _dispatcher.RunNext();
            return summary;
        }

        /// <summary>
        /// First throws when no table under any subject has that ID.
        /// </summary>
        private static ACSDistrictSummaryListItem Table(ACSDistrictSummary summary, string tableID)
        {
            return summary.ACSSubjectTree.SelectMany(subject => subject.subList).First(table => table.tblID == tableID);
        }

        private ACSDistrictSummary Generate(string tableID, params string[] districts)
        {
            // This saves the plan, opens it, picks district 1, ticks one table, runs the report
            // and pumps its single reply.
            SaveSnapshot(districts);
            ACSDistrictSummary summary = Open();
            summary.districtSelectedIndex = 1;
            Table(summary, tableID).isSelected = true;
            summary.CmdACSDistrictSummary.Execute(null);
            _dispatcher.RunNext();
            return summary;
        }

        [Fact]
        public void OpenLoadsDefinitionsAndThePlan()
        {
            // The middle empty string makes district 2 empty, so it is listed as "2 (empty)". The
            // district list begins with a blank entry, matching the snapshot's placeholder.
            SaveSnapshot(District1, "", "12001000300");
            ACSDistrictSummary summary = Open();

            Assert.True(summary.isACSDefinitionLoadComplete);
            Assert.Equal(new[] { "SEX AND AGE", "HOUSING" }, summary.ACSSubjectTree.Select(subject => subject.name));
            Assert.Equal(new[] { "B01001", "B09001" }, summary.ACSSubjectTree[0].subList.Select(table => table.tblID));
            Assert.Equal("Total population", Table(summary, "B01001").subName);
            Assert.Equal("Unspecified", summary.planName);
            Assert.Equal("HOUSE", summary.planType);
            Assert.Equal(3, summary.planDistrictCount);
            // The timestamp is compared through ToString, so the expectation follows the current
            // culture's date format.
            Assert.Equal(new DateTime(2026, 12, 1, 9, 30, 0).ToString(), summary.planLastUpdateTimeStamp);
            Assert.Equal(new[] { "", "1", "2 (empty)", "3" }, summary.districtList);
            Assert.Equal(1, summary.districtSelectedIndex);
        }

        [Fact]
        public void OpenWithOneDistrictSelectsIt()
        {
            SaveSnapshot(District1);
            ACSDistrictSummary summary = Open();

            Assert.Equal(1, summary.districtSelectedIndex);
            Assert.True(summary.CmdACSDistrictSummary.CanExecute(null));
        }

        [Fact]
        public void OpenWithoutSnapshotKeepsDefinitions()
        {
            // Without a snapshot the definition reply still arrives and loads; only the district
            // list stays empty, and a message is shown.
            ACSDistrictSummary summary = Open();

            Assert.Contains("You must open a district", _output.ToString());
            Assert.True(summary.isACSDefinitionLoadComplete);
            Assert.Empty(summary.districtList);
        }

        [Fact]
        public void OpenWithServiceDownReportsIt()
        {
            SaveSnapshot(District1);
            // Closing the listener before Open makes the POST fail. The exception reaches the
            // callback and is shown as "Error: " followed by its message, and the definitions
            // never count as loaded.
            _service.Close();
            ACSDistrictSummary summary = Open();

            Assert.StartsWith("Error: Connection refused", _output.ToString());
            Assert.False(summary.isACSDefinitionLoadComplete);
        }

        [Fact]
        public void TickingCascadesToTheTables()
        {
            SaveSnapshot(District1);
            ACSDistrictSummary summary = Open();

            // Ticking the subject ticks its tables B01001 and B09001. B25003 is then added and
            // B01001 removed, which leaves the other two joined by a comma.
            summary.ACSSubjectTree[0].isSelected = true;
            Table(summary, "B25003").isSelected = true;
            Table(summary, "B01001").isSelected = false;

            Assert.Equal("B09001,B25003", summary.selectedTableIDList);
        }

        [Fact]
        public void GenerateBuildsTheDistrictsSections()
        {
            ACSDistrictSummary summary = Generate("B01001", District1);

            ACSDistrictSummarySection section = Assert.Single(summary.ACSDistrictSummaryReportSections);
            Assert.Equal("FLORIDA ACS DATA HOUSE DISTRICT 1", section.sectionHeading);
            Assert.Equal("SEX AND AGE", section.sectionTitle);
            Assert.Equal("SEX BY AGE", section.sectionSubTitle);
            Assert.Equal("Total population", section.sectionUniverse);
            // Each count is the service's per-row sum over both census units, listed in definition
            // order.
            Assert.Equal(new[] { "7200", "3530", "850", "3670", "820" }, section.dataList.Select(row => row.itemCount));
            Assert.NotEqual("", summary.reportCreatedTimeStamp);
        }

        [Fact]
        public void RowsShowPercentOfParentAndStatewideValues()
        {
            ACSDistrictSummaryReportRow[] rows = Generate("B25003", District1).ACSDistrictSummaryReportSections[0].dataList.ToArray();

            Assert.Equal(new[] { "Occupied housing units", " Owner occupied", " Renter occupied", "  Renter occupied: Median gross rent (dollars)" },
                rows.Select(row => row.detailDesc));
            // Each row's percent is measured against its parent row, with 100% for the top row.
            // The median row's "(X)" is no number, so its percent comes out as "Error" and its
            // statewide percent stays blank.
            Assert.Equal(new[] { "100%", "63%", "37%", "Error" }, rows.Select(row => row.itemPercent));
            Assert.Equal("(X)", rows[3].itemCount);
            Assert.Equal(new[] { "100%", "67.1%", "32.9%", "" }, rows.Select(row => row.stateWidePercent));
            Assert.Equal("947", rows[3].stateWideCount);
        }

        [Fact]
        public void GenerateForAnUnknownCensusUnitBuildsNoSection()
        {
            // An ID missing from the data file makes the service answer with an error message,
            // which is shown and leaves no section built.
            ACSDistrictSummary summary = Generate("B01001", "99999999999");

            Assert.Contains("Unknown census unit 99999999999", _output.ToString());
            Assert.Empty(summary.ACSDistrictSummaryReportSections);
        }

        [Fact]
        public void GenerateNeedsARealDistrictAndNoRequestInFlight()
        {
            SaveSnapshot(District1, "");
            ACSDistrictSummary summary = Open();
            Table(summary, "B01001").isSelected = true;
            int changes = 0;
            summary.CmdACSDistrictSummary.CanExecuteChanged += (sender, e) => changes++;

            // Index 0 is the blank entry, so no report can run. Index 2 is an empty district but
            // is still allowed.
            summary.districtSelectedIndex = 0;
            Assert.False(summary.CmdACSDistrictSummary.CanExecute(null));
            summary.districtSelectedIndex = 2;
            Assert.True(summary.CmdACSDistrictSummary.CanExecute(null));

            // CanExecute stays false while the request is in flight, and pumping the reply enables
            // it again.
            summary.CmdACSDistrictSummary.Execute(null);
            Assert.False(summary.CmdACSDistrictSummary.CanExecute(null));
            _dispatcher.RunNext();
            Assert.True(summary.CmdACSDistrictSummary.CanExecute(null));
            // Every property change on the summary raises CanExecuteChanged through
            // DelegateCommand: the two selections, the send and the reply together give at least
            // four.
            Assert.True(changes >= 4);
        }

        [Fact]
        public void PrintWritesEveryRow()
        {
            ACSDistrictSummary summary = Generate("B09001", District1);
            summary.CmdFilePrint.Execute(null);

            // Each row line lists the row's public property values joined by " | " and comes after
            // its page marker; the expected text uses "\n" line endings.
            Assert.EndsWith("page 1\n"
                + "B09001_001 | 10 | 0 | Total under 18 years | 1670 | 100% | 4000349 | 100%\n"
                + "B09001_003 | 11 | 10 |  Under 5 years | 380 | 23% | 1073836 | 26.8%\n"
                + "B09001_005 | 12 | 10 |  5 to 17 years | 1290 | 77% | 2926513 | 73.2%\n", _output.ToString());
        }

        [Fact]
        public void PrintContinuesASectionOnTheNextSheet()
        {
            ObservableCollection<ACSDistrictSummarySection> sections = new ObservableCollection<ACSDistrictSummarySection>();
            // The two sections have 30 and 60 rows, and each row's header carries its section size
            // and index, so the printed order can be checked against the input.
            foreach (int count in new[] { 30, 60 })
            {
                sections.Add(new ACSDistrictSummarySection
                {
                    dataList = Enumerable.Range(0, count).Select(i => new ACSDistrictSummaryReportRow { header = count + "_" + i }).ToList()
                });
            }
            // This prints directly without any service, so only the row counts drive where pages
            // break.
            new ACSDistrictSummaryPrint().Print(sections);

            // Lines that don't start with "page" are rows. Their first field is the header, so the
            // printed headers must equal all rows in section order, with none lost or repeated at
            // a page break.
            string[] lines = _output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
            IEnumerable<string> printed = lines.Where(line => !line.StartsWith("page")).Select(line => line.Split(" | ")[0]);
            Assert.Equal(sections.SelectMany(section => section.dataList).Select(row => row.header), printed);
            // 90 rows over three sheets; the per-page counts below, 41 + 42 + 7, add up to that
            // 90.
            Assert.Equal(new[] { "page 1", "page 2", "page 3" }, lines.Where(line => line.StartsWith("page")));
            // A sheet of 1056 holds 42 rows of 25, and no row is placed past its bottom.
            Assert.Equal(new[] { 41, 42, 7 }, _output.ToString().Split("page ", StringSplitOptions.RemoveEmptyEntries)
                .Select(page => page.Split('\n', StringSplitOptions.RemoveEmptyEntries).Length - 1));
        }
    }
}
