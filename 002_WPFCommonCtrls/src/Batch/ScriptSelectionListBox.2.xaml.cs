/*
 * Shows a list of item records in a WPF list box bound to an observable collection, so adding or
 * removing records updates the rows. Each record raises change notification only for its enabled
 * flag.
 */
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System;
namespace WPFCommonCtrls.Batch
{
    public partial class ScriptSelectionListBox : UserControl
    {
        public class ItemData : INotifyPropertyChanged
        {
            /// <summary>
            /// Cookie and Label raise no notification, so changing them after binding does not
            /// refresh a row.
            /// </summary>
            public IntPtr Cookie { get; set; }
            public string Label { get; set; }
            private bool _Enabled;
            public bool Enabled
            {
                get { return _Enabled; }
                set { _Enabled = value; OnPropertyChanged("Enabled"); }
            }
            public event PropertyChangedEventHandler PropertyChanged;
            public void OnPropertyChanged(string sName)
            {
                if(PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(sName));
            }
            public ItemData(IntPtr cookie, string label, bool enable)
            {
                Cookie = cookie;
                Label = label;
                // Sets the field directly, so construction raises no PropertyChanged.
                _Enabled = enable;
            }
        }
        public int SelectionCount { get { return listBox.SelectedItems.Count; } }
        public ObservableCollection<ItemData> ItemsData = new ObservableCollection<ItemData>();
        public ScriptSelectionListBox()
        {
            InitializeComponent();
            // WPF throws if Items is not empty when ItemsSource is set.
            listBox.Items.Clear();
            listBox.ItemsSource = ItemsData;
        }
    }
}
