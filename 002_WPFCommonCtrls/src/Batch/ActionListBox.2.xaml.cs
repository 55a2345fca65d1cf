/*
 * Shows a list of action items in a list box and reports user actions by raising PropertyChanged
 * with event names, without changing the data itself. The public ItemsData collection is the list
 * box's items source, and its changes enable the clear-all button only while it holds items. The
 * control raises "SelectionChanged" when the selection moves and "ClearAll" when the button is
 * clicked. The Delete key and DeleteSelected make each selected ItemData raise
 * "ExecuteDeleteCommand" on its own PropertyChanged, and removing the rows is left to whoever
 * listens to those events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WPFCommonCtrls.Batch
{
    public partial class ActionListBox : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Counts the list box's selected items, so it reads 0 when nothing is selected; it can be
        /// read after a "SelectionChanged" notification.
        /// </summary>
        public int SelectionCount
        {
            get
            {
                return listBox.SelectedItems.Count;
            }
        }

        /// <summary>
        /// Tooltip texts shared by every ItemData of every ActionListBox. Items read them on each
        /// get without raising a change, so a new value reaches only bindings evaluated afterwards.
        /// </summary>
        public static string sDeleteTip = "_Delete_";
        public static string sEditTip = "_Edit_";
        /// <summary>
        /// One row of the list that is also its own edit command. Execute turns the command
        /// parameter into a PropertyChanged event name, so a listener on the item learns which
        /// action was asked for.
        /// </summary>
        public class ItemData : INotifyPropertyChanged, ICommand
        {

            /// <summary>
            /// Handle stored with the row and not used by this control.
            /// </summary>
            public IntPtr Cookie { get; set; }
            public string Label { get; set; }

            public string EditTip
            {
                get
                {
                    return ActionListBox.sEditTip;
                }
            }

            public string DeleteTip
            {
                get
                {
                    return ActionListBox.sDeleteTip;
                }
            }

            bool _Enabled;
            public bool Enabled
            {
                get
                {
                    return _Enabled;
                }
                set
                {
                    _Enabled = value;

                    // Raising the change lets a bound row update when a caller toggles the flag.
                    OnPropertyChanged("Enabled");
                }
            }

            bool _Editable;
            /// <summary>
            /// _Editable is set only by the constructor and no change is ever raised for it, so
            /// Visibility is fixed per item: Collapsed when the item is not editable, Visible
            /// otherwise.
            /// </summary>
            public Visibility Visibility
            {
                get
                {
                    return !_Editable ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                }
            }
            /// <summary>
            /// Returns the item itself, so a button bound to it routes clicks into Execute below.
            /// </summary>
            public ICommand EditCommand
            {
                get { return this; }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            public ItemData(IntPtr cookie, string label, bool enable, bool editable)
            {
                Cookie = cookie;
                Label = label;

                _Enabled = enable;
                _Editable = editable;
            }

            /// <summary>
            /// Always true, and CanExecuteChanged is never raised, so the command is always
            /// available.
            /// </summary>
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;

            public void OnPropertyChanged(string sName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(sName));
                }
            }

            /// <summary>
            /// The parameter becomes the property name. A non-string parameter yields a null name,
            /// which WPF treats as "all properties changed".
            /// </summary>
            public void Execute(object parameter)
            {
                OnPropertyChanged(parameter as string);
            }
        }

        /// <summary>
        /// Public field that serves as the list box's ItemsSource; rows are added and removed here,
        /// not through listBox.Items.
        /// </summary>
        public ObservableCollection<ItemData> ItemsData = new ObservableCollection<ItemData>();

        public ActionListBox()
        {
            InitializeComponent();

            // WPF refuses to set ItemsSource while Items holds entries, so they are cleared first.
            listBox.Items.Clear();
            listBox.ItemsSource = ItemsData;
            listBox.SelectionChanged += new SelectionChangedEventHandler(listBox_SelectionChanged);
            listBox.KeyDown += new KeyEventHandler(listBox_KeyDown);
            // This fires on every add, remove or reset of ItemsData, which keeps the clear-all
            // button in step without callers doing anything.
            ItemsData.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ItemsData_CollectionChanged);
            
            clearAll.Click += new RoutedEventHandler(clearAll_Click);
        }

        void ItemsData_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // This only runs on a collection change, so the constructor leaves the button's
            // enabled state unchanged until the first change.
            clearAll.IsEnabled = ItemsData.Count > 0;
        }

        private void listBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                DeleteSelected();
            }
        }

        void clearAll_Click(object sender, RoutedEventArgs e)
        {
            // The control does not clear ItemsData itself; the "ClearAll" name tells listeners to
            // do it.
            OnPropertyChanged("ClearAll");
        }

        private void OnPropertyChanged(string sName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sName));
            }
        }

        void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnPropertyChanged("SelectionChanged");
        }

        /// <summary>
        /// Reads listBox.Items, which mirrors ItemsData once that is the items source, so it gives
        /// the same result as the collection handler.
        /// </summary>
        public void updateClearAllState()
        {
            clearAll.IsEnabled = this.listBox.Items.Count > 0;
        }

        public void DeleteSelected()
        {
            if (listBox.SelectedItems.Count <= 0)
            {
                return;
            }
            // The selection is copied into an array because listeners may remove items during the
            // notifications, and that would change SelectedItems while it is being walked.
            ItemData[] pkgItems = new ItemData[listBox.SelectedItems.Count];
            listBox.SelectedItems.CopyTo(pkgItems, 0);

            // The count is read only once, to start the index, so later changes to the selection
            // do not affect the loop. With three selected items the order is index 2, then 1, then
            // 0.
            for (int i = listBox.SelectedItems.Count - 1; i >= 0; i--)
            {
                pkgItems[i].OnPropertyChanged("ExecuteDeleteCommand");   
            }
            // Refreshes the button in case the listeners removed every item.
            updateClearAllState();
        }


        /// <summary>
        /// Gives callers direct access to the inner list box.
        /// </summary>
        public System.Windows.Controls.ListBox ListBox
        {
            get { return listBox; }
        }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Sets the header text and the caption of the clear-all button.
        /// </summary>
        public void SetLabel(string sLabel, string sClearAll)
        {
            actionsLabel.Text = sLabel;
            clearAll.Content = sClearAll;
        }

    }
}
