/*
 * Lists the available scripts in a single-select list box bound to ItemsData, which the host
 * fills. Each entry keeps its cookie and label as given and has an Enabled flag that raises
 * PropertyChanged when set, while SelectionCount reports how many entries are selected.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace WPFCommonCtrls.Batch
{
    /// <summary>
    /// Interaction logic for ScriptSelectionListBox.xaml
    /// </summary>
    public partial class ScriptSelectionListBox : UserControl
    {
        public class ItemData : INotifyPropertyChanged
        {
            public IntPtr Cookie { get; set; }
            public string Label { get; set; }

            /// <summary>
            /// The constructor writes this field directly, so the initial value raises no
            /// notification.
            /// </summary>
            bool _Enabled = false;
            public bool Enabled
            {
                get { return _Enabled; }
                set
                {
                    _Enabled = value;
                    OnPropertyChanged("Enabled");
                }
            }
            public ItemData(IntPtr cookie, string label, bool enable)
            {
                Cookie = cookie;
                Label = label;
                _Enabled = enable;
            }
            #region implements INotifyPropertyChanged interface 
            public event PropertyChangedEventHandler PropertyChanged;
            public void OnPropertyChanged(string sName)
            {
                if (PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(sName));
                }
            }
            #endregion
        }

        // provide data from worklist 
        public ObservableCollection<ItemData> ItemsData = new ObservableCollection<ItemData>();
        public int SelectionCount { get { return listBox.SelectedItems.Count; } }

        public ScriptSelectionListBox()
        {
            InitializeComponent();
            // WPF refuses to set ItemsSource while Items holds entries, so Items is emptied first.
            listBox.Items.Clear();
            listBox.ItemsSource = ItemsData;
        }
    }
}
