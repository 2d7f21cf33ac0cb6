/*
 * Models one selectable node in a tree of list entries, where each node holds further nodes in
 * subList. Changing isSelected on a node pushes the same value into every child, and through their
 * setters into the whole subtree below it. Only isSelected raises change notification.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace PelvoZa.libSvMassDataReport.Reports
{
    public class ACSDistrictSummaryListItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _isSelected;

        public bool isSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                // Assigning the value the node already has does nothing, so no children are
                // visited and no notification is raised.
                if (_isSelected != value)
                {
                    _isSelected = value;

                    // subList must be non-null whenever the selection actually changes, or this
                    // loop throws.
                    foreach (ACSDistrictSummaryListItem s in subList)
                    {
                        s.isSelected = value;
                    }
                    // Listeners are told only after the whole subtree has been updated.
                    NotifyPropertyChanged("isSelected");
                }
            }
        }
        private string _name;

        /// <summary>
        /// This property and the ones below raise no notification, so bound views won't see later
        /// changes to them.
        /// </summary>
        public string name { get => _name; set => _name = value; }

        private string _subName;

        public string subName { get => _subName; set => _subName = value; }

        private string _tblID;

        public string tblID { get => _tblID; set => _tblID = value; }

        private int _dictionaryID;

        public int dictionaryID { get => _dictionaryID; set => _dictionaryID = value; }

        private ObservableCollection<ACSDistrictSummaryListItem> _subList;

        public ObservableCollection<ACSDistrictSummaryListItem> subList { get => _subList; set => _subList = value; }
    }
}
