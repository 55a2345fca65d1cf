/*
 * Shows the chosen batch actions in a multi-select list bound to ItemsData and reports user
 * gestures to the host through PropertyChanged names instead of editing the list itself. The
 * Delete key and DeleteSelected raise "ExecuteDeleteCommand" on each selected item, the Clear All
 * button raises "ClearAll" on the control, and selection changes raise "SelectionChanged"; the
 * host is expected to act on these and change ItemsData. ItemsData's CollectionChanged keeps the
 * Clear All button enabled only while the list holds items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace WPFCommonCtrls.Batch
{
    /// <summary>
    /// Interaction logic for ActionListBox.xaml
    /// </summary>
    public partial class ActionListBox : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Both tip strings are static, so one assignment changes the text returned by EditTip or
        /// DeleteTip on every item at once.
        /// </summary>
        public static string sDeleteTip = "_Delete_";
        public static string sEditTip = "_Edit_";

        /// <summary>
        /// Each item is its own edit command: EditCommand returns the item, and Execute turns the
        /// command parameter into a PropertyChanged name so the host hears which action was asked
        /// for.
        /// </summary>
        public class ItemData : INotifyPropertyChanged, System.Windows.Input.ICommand
        {
            public IntPtr Cookie { get; set; }
            public string Label { get; set; }
            public string EditTip { get { return sEditTip; } }
            public string DeleteTip { get { return sDeleteTip; } }
            bool _Enabled = false, _Editable = false;
            public bool Enabled
            {
                get { return _Enabled; }
                set
                {
                    _Enabled = value;
                    OnPropertyChanged("Enabled");
                }
            }
            /// <summary>
            /// Derived from the editable flag fixed in the constructor; it has no setter and never
            /// changes, so it raises no notification.
            /// </summary>
            public Visibility Visibility
            {
                get
                {
                    return _Editable ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            public ICommand EditCommand { get { return this; } }
          
            public ItemData(IntPtr cookie, string label, bool enable, bool editable)
            {
                Cookie = cookie;
                Label = label;
                _Enabled = enable;
                _Editable = editable;
            }
            #region implements INotifyPropertyChanged interface 
            public event PropertyChangedEventHandler PropertyChanged;
            #endregion
            #region ICommand Members
            // check can item execute or not, and we always enabled it 
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void OnPropertyChanged(string sName)
            {
                if (PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(sName));
                }
            }
            /// <summary>
            /// A parameter that is not a string becomes a null property name.
            /// </summary>
            public void Execute(object parameter)
            {
                this.OnPropertyChanged(parameter as string);
            }
            #endregion
        }

        // provide data from worklist 
        public ObservableCollection<ItemData> ItemsData = new ObservableCollection<ItemData>();
        public int SelectionCount { get { return listBox.SelectedItems.Count; } }

        public ActionListBox()
        {
            InitializeComponent();
            // WPF refuses to set ItemsSource while Items holds entries, so Items is emptied first.
            listBox.Items.Clear();
            listBox.ItemsSource = ItemsData;
            listBox.SelectionChanged += new SelectionChangedEventHandler(listBox_SelectionChanged);
            listBox.KeyDown += new KeyEventHandler(listBox_KeyDown);
            ItemsData.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ItemsData_CollectionChanged);
            clearAll.Click += new RoutedEventHandler(clearAll_Click);
        }

        void ItemsData_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            clearAll.IsEnabled = ItemsData.Count > 0;
        }
        void listBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                DeleteSelected();
            }
        }

        void clearAll_Click(object sender, RoutedEventArgs e)
        {
            OnPropertyChanged("ClearAll");
        }
        #region  INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string sName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(sName));
            }
        }
        #endregion
        // handle list box items 
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnPropertyChanged("SelectionChanged");
        }

        public void updateClearAllState()
        {
            // listBox.Items mirrors ItemsData through ItemsSource, so this gives the same answer
            // as the CollectionChanged check; it lets callers refresh the button after deleting.
            clearAll.IsEnabled = listBox.Items.Count > 0;
        }

        public void DeleteSelected()
        {
            if (listBox.SelectedItems.Count > 0)
            {
                // Selected items are copied out first so that items removed by listeners during
                // the loop do not change which entries get signalled.
                var ar = new ItemData[listBox.SelectedItems.Count];
                listBox.SelectedItems.CopyTo(ar, 0);
                for (int i = listBox.SelectedItems.Count - 1; i >= 0; i--)
                {// make a backup 
                    ar[i].OnPropertyChanged("ExecuteDeleteCommand");
                }
                // Runs after every signal has been handled, so the button reflects any items
                // listeners removed.
                updateClearAllState();
            }
        }
        public ListBox ListBox
        {
            get { return listBox; }
        }

        public void SetLabel(String sLabel, String sClearAll)
        {
            actionsLabel.Text = sLabel;
            clearAll.Content = sClearAll;
        }
    }
}
