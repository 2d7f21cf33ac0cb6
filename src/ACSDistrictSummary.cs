/*
 * Builds a per-district summary report from tabular data definitions and values fetched from a
 * remote service. On construction it requests the report definitions; their callback fills a keyed
 * definition dictionary, builds a two-level subject and table selector tree, and then loads the
 * plan and district list from a locally saved snapshot. The generate command sends the selected
 * district's compressed text and the checked table IDs to the service. Its callback joins the
 * returned values with the definitions into one display section per checked table. A shared busy
 * flag, the definition-loaded flag and the selected index together decide when generation is
 * allowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PelvoZa.libSvUtilities;
using PelvoZa.libSvUtilities.Logging;
using PelvoZa.libSvUtilities.Commands;
using PelvoZa.libSvOpenDistricts.DataService;
using PelvoZa.ServiceConn.DistrBldrSvcRef;
using PelvoZa.libSvOpenDistricts.Districts;
using PelvoZa.libSvCommonUtilities;


namespace PelvoZa.libSvMassDataReport.Reports
{
    /// <summary>
    /// View model for the report screen. Every public property raises PropertyChanged only when its
    /// value actually changes, so bindings refresh without redundant notices.
    /// </summary>
    public class ACSDistrictSummary : INotifyPropertyChanged
    {
        public DelegateCommand CmdACSDistrictSummary { get; set; }
        public DelegateCommand CmdFileImportCloud { get; set; }
        public DelegateCommand CmdFilePrint { get; set; }
    
        /// <summary>
        /// Pairs each command with its execute and can-execute handlers. The generate command's
        /// availability comes entirely from CanGenerateReport.
        /// </summary>
        public void IntializeCommands() 
        {
            CmdACSDistrictSummary = DelegateCommand.CreateCommand(this, CmdACSDistrictSummaryExecute, CmdACSDistrictSummaryCanExecute);
            CmdFilePrint = DelegateCommand.CreateCommand(this, CmdFilePrintExecute, CmdFilePrintCanExecute);
        }

        public bool _isACSDistrictDataSummaryGenerating = false;

        public bool isACSDistrictDataSummaryGenerating 
        { 
            get
            { 
                return _isACSDistrictDataSummaryGenerating;
            }
            set
            { 
                // The equality check means assigning the same value twice raises no notice, so
                // command state is re-queried only on a real transition.
                if (_isACSDistrictDataSummaryGenerating != value) 
                { 
                    _isACSDistrictDataSummaryGenerating = value; 
                    NotifyPropertyChanged("isACSDistrictDataSummaryGenerating"); 
                }
            }
        }
        
        /// <summary>
        /// Starts an asynchronous data request for the selected district; the results arrive later
        /// in GetACSDistrictDataSummaryCompleted, not on return.
        /// </summary>
        private void GetACSDistrictDataSummary()
        {
            try
            {
                // This flag blocks a second request through CanGenerateReport until the callback
                // clears it, or the catch below when the request cannot be sent.
                isACSDistrictDataSummaryGenerating = true;
                // Old sections are removed before sending, so the screen stays empty while the
                // request is in flight and stays empty if it fails.
                this.ACSDistrictSummaryReportSections.Clear();

                // districtSelectedIndex both identifies the district to the service and indexes
                // districtCondensedList, which works because that list keeps district n at index
                // n. The table IDs are the comma-joined string from selectedTableIDList.
                serviceDAL.GetACSDistrictDataSummary(districtSelectedIndex,
                    CompressionManager.Compress(districtCondensedList[districtSelectedIndex]),"13", selectedTableIDList,
                    GetACSDistrictDataSummaryCompleted);
            }
            catch (Exception e)
            {
                isACSDistrictDataSummaryGenerating = false;
                Log.HandleInternalError("GetACSDistrictDataSummary - unable to generate report: " + e.ToString());
            }
        }

        /// <summary>
        /// Receives the data response. The busy flag, the request counter and the timestamp are all
        /// updated before any error check, so a failed response still re-enables the generate
        /// command and still stamps a creation time.
        /// </summary>
        public void GetACSDistrictDataSummaryCompleted(object sender, GetACSDistrictDataSummaryCompletedEventArgs args)
        {
            isACSDistrictDataSummaryGenerating = false;
            serviceDAL.getACSDistrictDataSummaryRequestCount--;
            reportCreatedTimeStamp = DateTime.Now.ToString();

            // Checks run in order: transport exception, missing result, then a server-side error
            // message. Any hit returns without touching the report sections.
            if (Log.HandleException(args.Error)) { return; }
            if (null == args.Result)
            {
                MessageBox.Show("Error getting ACS District Summary Report  " + args.Error?.Message);
                return;
            }
            if (Log.HandleServerError("GetACSDistrictSummaryCompleted", args.Result.errorMessage)) { return; }

            // Only the dataSummary rows are passed on; the definitions needed to label them are
            // already in acsDictionary.
            LoadACSDistrictSummaryData(args.Result.dataSummary);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Relays a child object's change under the same property name, as if this object had
        /// raised it.
        /// </summary>
        private void MemberPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(e.PropertyName);
        }
        /// <summary>
        /// Raises the event only when a handler is attached, because invoking a null delegate would
        /// throw.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        // Plan data
        private string _planName = "";
        public string planName
        {
            get { return _planName; }
            set { if (_planName != value) { _planName = value; NotifyPropertyChanged("planName"); } }
        }

        private int _planDistrictCount = 0;
        public int planDistrictCount
        {
            get { return _planDistrictCount; }
            set { if (_planDistrictCount != value) { _planDistrictCount = value; NotifyPropertyChanged("planDistrictCount"); } }
        }

        private string _planType = "";
        public string planType
        {
            get { return _planType; }
            set { if (_planType != value) { _planType = value; NotifyPropertyChanged("planType"); } }
        }

        private string _planLastUpdateTimeStamp = string.Empty;
        public string planLastUpdateTimeStamp
        {
            get { return _planLastUpdateTimeStamp; }
            set { if (_planLastUpdateTimeStamp != value) { _planLastUpdateTimeStamp = value; NotifyPropertyChanged("planLastUpdateTimeStamp"); } }
        }

        /// <summary>
        /// Set from the local clock each time a data response arrives, including responses that
        /// carry errors.
        /// </summary>
        public string reportCreatedTimeStamp
        {
            get { return _reportCreatedTimeStamp; }
            set { if (_reportCreatedTimeStamp != value) { _reportCreatedTimeStamp = value; NotifyPropertyChanged("reportCreatedTimeStamp"); } }
        }
        private string _reportCreatedTimeStamp = string.Empty;

        /// <summary>
        /// Computed on every read from the checkbox state of the tree. Only second-level table
        /// items are read; subject nodes are skipped. For example, checked tables "T1" and "T2"
        /// give "T1,T2", and nothing checked gives an empty string.
        /// </summary>
        public string selectedTableIDList
        { 
            get
            {
                List<string> tmpList = new List<string>();

                foreach (ACSDistrictSummaryListItem item in ACSSubjectTree)
                {
                    List<string> subTreeItems = item.subList.Where(i => i.isSelected == true).Select(i => i.tblID).ToList<string>();
                    tmpList.AddRange(subTreeItems);
                }
                return string.Join(",",tmpList);
            }
        }
        
        // Report definition and results
        private bool _isACSDefinitionLoadComplete = false;
        public bool isACSDefinitionLoadComplete
        {
            get { return _isACSDefinitionLoadComplete; }
            set { if (_isACSDefinitionLoadComplete != value) { _isACSDefinitionLoadComplete = value; NotifyPropertyChanged("isACSDefinitionLoadComplete"); } }
        }

        private ObservableCollection<string> _districtList = new ObservableCollection<string>();
        public ObservableCollection<string> districtList 
        { 
            get
            {
                return _districtList; 
            }
            set
            {
                if (_districtList != value)
                {
                    _districtList = value;
                    NotifyPropertyChanged("districtList");
                }
            }
        }

        /// <summary>
        /// Holds the snapshot's condensed district strings aligned to district numbers, with a
        /// blank placeholder at index 0.
        /// </summary>
        private List<string> districtCondensedList = new List<string>();

        /// <summary>
        /// Stays -1 until a district list is loaded; CanGenerateReport rejects any value below 1.
        /// </summary>
        private int _districtSelectedIndex = -1;
        public int districtSelectedIndex
        {
            get
            {
                return _districtSelectedIndex;
            }
            set
            {
                if (_districtSelectedIndex != value)
                {
                    _districtSelectedIndex = value;
                    NotifyPropertyChanged("districtSelectedIndex");
                }
            }
        }

        private ObservableCollection<ACSDistrictSummaryListItem> _ACSSubjectTree = new ObservableCollection<ACSDistrictSummaryListItem>();
        public ObservableCollection<ACSDistrictSummaryListItem> ACSSubjectTree
        {
            get { return _ACSSubjectTree; }
            set { if (_ACSSubjectTree != value) { _ACSSubjectTree = value; NotifyPropertyChanged("ACSSubjectTree"); } }
        }

        private ObservableCollection<ACSDistrictSummarySection> _ACSDistrictSummaryReportSections = new ObservableCollection<ACSDistrictSummarySection>();
        public ObservableCollection<ACSDistrictSummarySection> ACSDistrictSummaryReportSections
        {
            get { return _ACSDistrictSummaryReportSections; }
            set { if (_ACSDistrictSummaryReportSections != value) { _ACSDistrictSummaryReportSections = value; NotifyPropertyChanged("ACSDistrictSummaryReportSections"); } }
        }

        /// <summary>
        /// Definition rows keyed by dictionaryID. Data rows are joined to it by the same key, and
        /// Add throws if two definitions share an ID.
        /// </summary>
        private Dictionary<int, ACSDistrictSummaryReportDefinitionDTO> acsDictionary = new Dictionary<int, ACSDistrictSummaryReportDefinitionDTO>();
        private Dictionary<int, ACSDistrictSummaryDataDTO> acsDataQueryResults = new Dictionary<int, ACSDistrictSummaryDataDTO>();

        ServiceDAL _serviceDAL = null;
        public ServiceDAL serviceDAL
        {
            get { return _serviceDAL; }
            set { if (_serviceDAL != value) { _serviceDAL = value; NotifyPropertyChanged("serviceDAL"); } }
        }

        DistrictPlanTypes districtPlanTypes;
                
        /// <summary>
        /// The district list depends on the definitions, so it is loaded from the definition
        /// callback rather than here.
        /// </summary>
        public ACSDistrictSummary(Uri appCurrentHostSource, StackPanel childWindowStackPanel)
        {
            serviceDAL = new ServiceDAL();
            IntializeCommands();
            GetACSReportDefinition();
        }

        private void GetACSReportDefinition()
        {
            serviceDAL.GetACSReportDefinition(GetACSReportDefinitionCompleted);
        }

        /// <summary>
        /// Decompresses the result payload to bytes, deserializes the definition list, and loads
        /// it. Any exception on the way, including a duplicate definition ID, is logged instead of
        /// propagating.
        /// </summary>
        public void GetACSReportDefinitionCompleted(object sender, GetACSReportDefinitionCompletedEventArgs args)
        {
            try
            {
                serviceDAL.getACSReportDefinitionRequestCount--;

                if (Log.HandleException(args.Error)) { return; }
                if (null == args.Result)
                {
                    MessageBox.Show("Error getting ACS District Summary Report Definition " + args.Error?.Message);
                    return;
                }
                if (Log.HandleServerError("GetACSReportDefinitionCompleted", args.Result.errorMessage)) { return; }

                byte[] rawBytes = CompressionManager.DecompressToByteArray(args.Result.results);

                ACSDistrictSummaryReportDefinitionListDTO reportDefinitionResults =
                    (ACSDistrictSummaryReportDefinitionListDTO)
                    SerializationManager.Deserialize(typeof(ACSDistrictSummaryReportDefinitionListDTO), rawBytes);

                LoadACSDistrictSummaryReportDefintion(reportDefinitionResults.ACSDistrictSummaryReportDefinitionList);
            }
            catch (Exception e)
            {
                Log.HandleException(e);
            }
        }

        /// <summary>
        /// Order matters: the selector tree is built from the filled dictionary, and the loaded
        /// flag is set before the district list, so once a district is selected the generate
        /// command can be enabled.
        /// </summary>
        public void LoadACSDistrictSummaryReportDefintion(ObservableCollection<ACSDistrictSummaryReportDefinitionDTO> definitionRows)
        {
            foreach (ACSDistrictSummaryReportDefinitionDTO item in definitionRows)
            {
                acsDictionary.Add(item.dictionaryID, item);
            }
            BuildReportSelectorList();
            isACSDefinitionLoadComplete = true;
            LoadDistrictList();
        }

        /// <summary>
        /// Reads plan details and district contents from the saved snapshot. If no snapshot exists,
        /// it shows a message and leaves planDistrictCount at 0, so CanGenerateReport stays false.
        /// </summary>
        public void LoadDistrictList()
        {
            SnapshotFile sf = Snapshot.Load();
            if (null == sf)
            {
                MessageBox.Show("You must open a district in MyDistrictBuilder(TM) to use the Data Explorer!");
                return;
            }

            // Loads the all condensed strings, lets us move from item to item without reloading full district string
            districtCondensedList.Clear();
            // The placeholder plus a loop starting at 1 skips snapshot entry 0, so the snapshot's
            // own index numbering is kept.
            districtCondensedList.Add("");
            for (int i = 1; i < sf.condensedList.Count(); i++)
                districtCondensedList.Add(sf.condensedList[i]);

            // loads plan definition
            planName = sf.planName;
            // An empty plan name is replaced by a fixed label for display.
            if (planName.Length == 0) { planName = "Unspecified"; };
            planType = sf.planType;
            planDistrictCount = sf.districtCount;
            planLastUpdateTimeStamp = sf.snapshotTime.ToString();

            // Loads the page selector list
            districtList.Clear();
            districtList.Add("");
            // Reads districtCondensedList[1..planDistrictCount], so the snapshot must hold at
            // least districtCount + 1 condensed entries or this indexing throws.
            for (int i = 1; i <= planDistrictCount; i++)
            {
                string districtLabel = i.ToString();
                // A district whose condensed string is blank or whitespace is labelled, for
                // example "3 (empty)", but it can still be selected.
                if (districtCondensedList[i].Trim().Length == 0) { districtLabel += " (empty)"; };
                districtList.Add(districtLabel);
            }
            // Index 0 is the blank entry, which CanGenerateReport rejects. District 1 is
            // preselected whenever the plan has one.
            districtSelectedIndex = 0;
            if (planDistrictCount > 0) { districtSelectedIndex = 1; } // Select the first valid district
        }

        /// <summary>
        /// Builds the selector tree from definition rows whose header contains "_000A", one such
        /// row per table. A new top-level subject starts whenever subject_area differs from the
        /// previous row's, so a subject split by another in the dictionary's enumeration order
        /// appears as two nodes.
        /// </summary>
        private void BuildReportSelectorList()
        {
            var rowsStart = acsDictionary.Where(item => item.Value.header.Contains("_000A"));
            // Sentinel title so that the first row always starts a new subject, unless a
            // subject_area literally equals this text.
            String lastSubjectTitle = "not specified yet";
            ObservableCollection<ACSDistrictSummaryListItem> lastSubject = null;

            foreach (var item in rowsStart)
            {
                if (item.Value.subject_area != lastSubjectTitle)
                {
                    lastSubjectTitle = item.Value.subject_area;
                    // The subject node takes its first table's description, ID and dictionary ID,
                    // and that same table is also added as the subject's first child.
                    lastSubject = AddACSTableTreeItem(this.ACSSubjectTree, item.Value.subject_area, item.Value.detailDesc, item.Value.tableID, item.Value.dictionaryID);
                    AddACSTableTreeItem(lastSubject, item.Value.detailDesc, "", item.Value.tableID, item.Value.dictionaryID);
                }
                else
                {
                    if (null != lastSubject)
                    {
                        AddACSTableTreeItem(lastSubject, item.Value.detailDesc,"", item.Value.tableID, item.Value.dictionaryID);
                    }
                    else
                    {
                        // Reached only when the first qualifying row's subject_area equals the
                        // sentinel, because otherwise lastSubject is set on the first pass.
                        throw new SystemException("ACSDistrictSummary report, attempted to add item to undefined selector child list");
                    }
                }
            }
            // populate subnames with links to universe tables
            foreach (ACSDistrictSummaryListItem subject in this.ACSSubjectTree)
            {
                foreach (ACSDistrictSummaryListItem section in subject.subList)
                {
                    // Universe rows are those whose header contains "_000B" for the same table. If
                    // several match, the last one enumerated sets subName.
                    var rowsUniverse = acsDictionary.Where(item => item.Value.header.Contains("_000B") & item.Value.tableID == section.tblID);
                    foreach(var item in rowsUniverse)
                    {
                        section.subName = item.Value.detailDesc;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the new item's own child list so that the caller can add tables under a subject
        /// just created.
        /// </summary>
        private ObservableCollection<ACSDistrictSummaryListItem> AddACSTableTreeItem(ObservableCollection<ACSDistrictSummaryListItem> subjectList, string name, string subName, string tblID, int dictionaryID)
        {
            ACSDistrictSummaryListItem itemNew = new ACSDistrictSummaryListItem();
            itemNew.name = name;
            itemNew.subName = subName;
            itemNew.dictionaryID = dictionaryID;
            itemNew.tblID = tblID;
            itemNew.subList = new ObservableCollection<ACSDistrictSummaryListItem>();
            subjectList.Add(itemNew);
            return itemNew.subList;
        }

        /// <summary>
        /// Rebuilds the report sections from a data response. Each checked table in tree order
        /// becomes one section whose rows pair a data value with its definition, an indent, a
        /// percentage of its parent row and the statewide figures.
        /// </summary>
        public void LoadACSDistrictSummaryData(ObservableCollection<ACSDistrictSummaryDataDTO> dataRows)
        {
            List<string> spaceArray = new List<string>();
            string spaceStr = "";
            // spaceArray[n] holds n spaces; for example, level 3 gives a three-space prefix.
            for (int i = 0; i < 30; i++)
            {
                spaceArray.Add(spaceStr);
                spaceStr += " ";
            }
            _ACSDistrictSummaryReportSections.Clear();
            

            foreach (ACSDistrictSummaryListItem section in this.ACSSubjectTree)
            {
                if (null != section)
                {
                    foreach (ACSDistrictSummaryListItem subTbl in section.subList)
                    {
                        if (subTbl.isSelected)
                        {
                            ACSDistrictSummarySection tmpSection = new ACSDistrictSummarySection();
                            // The district number is read when the response is processed, not when
                            // it was requested.
                            tmpSection.sectionHeading = "FLORIDA ACS DATA " + this.planType + " DISTRICT " + this.districtSelectedIndex;
                            tmpSection.sectionTitle = section.name;
                            tmpSection.sectionSubTitle = subTbl.name;
                            tmpSection.sectionUniverse = subTbl.subName;

                            //extract the data for the current subtable
                            tmpSection.dataList = new List<ACSDistrictSummaryReportRow>();

                            // Inner join: data rows with no definition, and definitions with no
                            // data, are dropped. Keying by dictionaryID makes ToDictionary throw
                            // if the response holds two values for one ID.
                            var joinedRows = dataRows.Join(acsDictionary, dat => dat.dictionaryID, dict => dict.Key,
                                    (dat, dict) => new { dat = dat, dict = dict })
                                .Where(e => e.dict.Value.tableID == subTbl.tblID)
                                .ToDictionary(k => k.dict.Key);
                              
                            // Reused across rows; each TryParse overwrites both values before they
                            // are used.
                            float parentCount = 0, itemCount = 0;
                            
                            foreach (var item in joinedRows)
                            {
                                // Rows with a negative parent ID are totals and keep 100%.
                                string percent = "100%";
                                string itemStr = item.Value.dat.dataValue;
                                int parentID = item.Value.dict.Value.parentDictionaryID;
                                if (parentID >= 0)
                                {
                                    // The parent row must be in the same table's joined rows,
                                    // otherwise First() throws. The percentage is this row's value
                                    // over its parent row's value in this district.
                                    string itemParentStr = joinedRows.Where(row => row.Key == parentID).First().Value.dat.dataValue;
                                    bool parseItem = float.TryParse(itemStr, out itemCount);
                                    bool parseTotal = float.TryParse(itemParentStr, out parentCount);
                                    if (parseItem && parseTotal)
                                    {
                                        // Worked example: item "250" over parent "1000" gives
                                        // 0.25, which formats as "25%". A non-numeric value on
                                        // either side yields "Error" instead.
                                        percent = string.Format("{0:0%}", itemCount / parentCount);
                                    }
                                    else { percent = "Error"; };
                                }

                                // The indent level is clamped to 0..29 so it always indexes
                                // spaceArray, which holds 30 strings of 0 to 29 spaces.
                                int mylevel = item.Value.dict.Value.level;
                                if (mylevel < 0) mylevel = 0;
                                if (mylevel > 29) mylevel = 29;

                                string mySpace = spaceArray[mylevel];
                                ACSDistrictSummaryReportRow tmpDetail = new ACSDistrictSummaryReportRow();
                                tmpDetail.header = item.Value.dict.Value.header;
                                tmpDetail.dictionaryID = item.Value.dict.Value.dictionaryID;
                                // Any value other than -1 is copied, so other negative IDs do
                                // appear here even though they skip the percentage.
                                if (item.Value.dict.Value.parentDictionaryID != -1)
                                {
                                    tmpDetail.parentDictionaryID = item.Value.dict.Value.parentDictionaryID;
                                }
                                tmpDetail.detailDesc = mySpace + item.Value.dict.Value.detailDesc;
                                tmpDetail.itemCount = item.Value.dat.dataValue;
                                tmpDetail.itemPercent = percent;
                                tmpDetail.stateWideCount = item.Value.dict.Value.stateWide;
                                // "-1" marks a missing statewide percentage and shows blank;
                                // otherwise the text gets a percent sign, for example "12.5"
                                // becomes "12.5%".
                                if (item.Value.dict.Value.stateWidePercent == "-1")
                                {
                                    tmpDetail.stateWidePercent = "";
                                }
                                else
                                {
                                    tmpDetail.stateWidePercent = item.Value.dict.Value.stateWidePercent + "%";
                                }
                                tmpSection.dataList.Add(tmpDetail);
                            };
                            _ACSDistrictSummaryReportSections.Add(tmpSection);
                        }
                    }
                }
            }
            // The collection raises its own change events as items are added; this extra notice
            // signals the property itself to bindings.
            NotifyPropertyChanged("ACSDistrictSummaryReportSections");
        }

        /// <summary>
        /// Sends the sections currently shown to the printer helper, including an empty set if no
        /// report has been generated.
        /// </summary>
        public void Print()
        {
            ACSDistrictSummaryPrint MyPrinter = new ACSDistrictSummaryPrint();
            MyPrinter.Print(ACSDistrictSummaryReportSections);
        }


        /// <summary>
        /// Generation needs loaded definitions, a real district and no request in flight. For
        /// example, with planDistrictCount 4 only indexes 1 to 4 pass, while the blank index 0 and
        /// the initial -1 fail.
        /// </summary>
        internal bool CanGenerateReport()
        {
            return (isACSDefinitionLoadComplete && 
                    (districtSelectedIndex >= 1 && districtSelectedIndex <= planDistrictCount) && 
                    (!isACSDistrictDataSummaryGenerating));
        }
        
        bool CmdACSDistrictSummaryCanExecute(object parameter) { return CanGenerateReport(); }
        void CmdACSDistrictSummaryExecute(object parameter) { GetACSDistrictDataSummary(); }

        /// <summary>
        /// Printing is always enabled, regardless of whether any report has been generated.
        /// </summary>
        bool CmdFilePrintCanExecute(object parameter) { return true; }
        void CmdFilePrintExecute(object parameter) { Print(); }
    }
}
