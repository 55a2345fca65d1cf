/*
 * Shows the images queued for processing as thumbnails in a multi-select list bound to ItemsData,
 * switchable by two radio buttons between a wrapping tile view and a detailed list view. Each
 * ItemData loads its thumbnail once at construction and doubles as its own delete command, raising
 * "ExecuteDeleteCommand" on its PropertyChanged; the Delete key, DeleteSelected, the per-row
 * delete button and the file monitor all reach removal through that event, and nothing in this
 * control removes items from ItemsData itself. The header text comes from Label, whose count is
 * refreshed whenever ItemsData changes. StartFileMonitor polls once a second and signals every
 * item whose source file is gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Collections.ObjectModel;

using System.IO;

namespace WPFCommonCtrls.Batch
{
    /// <summary>
    /// Interaction logic for PhotoListView.xaml
    /// </summary>
    public partial class PhotoListView : UserControl, INotifyPropertyChanged
    {
        public static string sDeleteTip = "_Delete_";
        /// <summary>
        /// The list box's own panel as set up in XAML, kept so list view can return to it after
        /// tile view has swapped in the WrapPanel.
        /// </summary>
        private ItemsPanelTemplate originalPanelTemplate;
        public class ItemData : INotifyPropertyChanged, System.Windows.Input.ICommand
        {
            public IntPtr Cookie { get; set; }
            public string Filename { get; set; }
            public string ThumbnailFilename { get; set; }
            public string DeleteTip { get { return sDeleteTip; } }
            public string Label
            {
                get
                {
                    // Takes the text after the last backslash, so C:\pics\a.jpg gives a.jpg; with
                    // no backslash LastIndexOf returns -1 and Substring(0) yields the whole name.
                    int Pos = Filename.LastIndexOf('\\');
                    return Filename.Substring(Pos + 1);
                }
            }
            public string Date
            {
                get
                {
                    // Read from disk each time the binding asks, so it shows the file's current
                    // last write time.
                    var fi = new FileInfo(Filename);
                    return fi.LastWriteTime.ToShortDateString();
                }
            }
            public ICommand DeleteCommand { get { return this; } }
            public BitmapSource Thumbnail
            {
                get
                {
                    return _Thumbnail;
                }
                set
                {
                    _Thumbnail = value;
                }
            }

            public BitmapSource _Thumbnail = null;
            public ItemData(IntPtr cookie, string filename, string thumbnailName)
            {

                FileInfo file = new FileInfo(thumbnailName);
                // The whole thumbnail file is copied into memory and its stream closed before
                // decoding, so the bitmap reads only from the MemoryStream.
                var bytes = new byte[file.Length];
                var fs = File.OpenRead(thumbnailName);
                fs.Read(bytes, 0, (int)file.Length);
                MemoryStream ms = new MemoryStream();
                ms.Write(bytes, 0, (int)file.Length);
                fs.Close();
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                var bitmap = new BitmapImage();

                bitmap.BeginInit();
                // Only the width is set, so the decoder keeps the aspect ratio when choosing the
                // height.
                bitmap.DecodePixelWidth = 160; // resize on the fly

                // not lock the file 
                bitmap.StreamSource = ms;
                bitmap.EndInit();

                _Thumbnail = bitmap;

                Cookie = cookie;
                Filename = filename;
                ThumbnailFilename = thumbnailName;
            }
            #region  INotifyPropertyChanged Members
            public event PropertyChangedEventHandler PropertyChanged;
            #endregion
            #region ICommand Members
            // check can item execute or not, and we always enabled it 
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ExecuteDeleteCommand"));
                }
            }
            #endregion
        }
        public ObservableCollection<ItemData> ItemsData = new ObservableCollection<ItemData>();
        public int SelectionCount { get { return photoView.SelectedItems.Count; } }

        public string _Label = "{0} Images to process (Temp)";
        public string Label
        {
            get
            {
                // _Label is a format string whose {0} takes the item count, so three items give "3
                // Images to process (Temp)".
                return string.Format(_Label, ItemsData.Count);
            }
            set
            {
                _Label = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Label"));
                }
            }
        }

        public PhotoListView()
        {
            InitializeComponent();

            photoView.ItemsSource = ItemsData;
            // Must be captured before gridView_Click below replaces the panel with the WrapPanel.
            originalPanelTemplate = photoView.ItemsPanel;

            ImagesLabel.DataContext = this;

            ItemsData.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ItemsData_CollectionChanged);
            gridView.Click += new RoutedEventHandler(gridView_Click);
            listView.Click += new RoutedEventHandler(listView_Click);
            photoView.SelectionChanged += new SelectionChangedEventHandler(photoView_SelectionChanged);
            photoView.KeyDown += new KeyEventHandler(photoView_KeyDown);
            // Applies the tile view at start, matching gridView being checked in XAML.
            gridView_Click(null, null);

        }
        void photoView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                DeleteSelected();
            }
        }
        void photoView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnPropertyChanged("SelectionChanged");
        }
        void ItemsData_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The count inside Label changed, so the header binding is told to read it again.
            OnPropertyChanged("Label");
        }

        // handle view mode 
        void listView_Click(object sender, RoutedEventArgs e)
        {
            photoView.ItemContainerStyle = (Style)FindResource("PhotoListBoxItemStyle-ListView");
            photoView.ItemsPanel = originalPanelTemplate;
        }

        void gridView_Click(object sender, RoutedEventArgs e)
        {
            photoView.ItemContainerStyle = (Style)FindResource("PhotoListBoxItemStyle-TileView");
            photoView.ItemsPanel = (ItemsPanelTemplate)FindResource("ItemsPanelTemplate1");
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

        public void DeleteSelected()
        {
            if (photoView.SelectedItems.Count > 0)
            {
                // Selected items are copied out first so that items removed by listeners during
                // the loop do not change which entries get signalled.
                var ar = new ItemData[photoView.SelectedItems.Count];
                photoView.SelectedItems.CopyTo(ar, 0);
                for (int i = photoView.SelectedItems.Count - 1; i >= 0; i--)
                {// make a backup 
                    ar[i].Execute(null);
                }
            }
        }

        public void StartFileMonitor()
        {
            // The interval is in milliseconds, so the check runs once a second; a Windows Forms
            // timer raises Tick on the thread that started it, so the handler can touch ItemsData
            // and the list.
            fileMonitorTimer.Interval = 1000;
            fileMonitorTimer.Tick += new EventHandler(fileMonitorTimer_Tick);
            fileMonitorTimer.Start();
        }
        public void StoptFileMonitor()
        {
            // A new delegate for the same method compares equal, so this detaches the handler
            // added in StartFileMonitor.
            fileMonitorTimer.Tick -= new EventHandler(fileMonitorTimer_Tick);
            fileMonitorTimer.Stop();
        }
        public void SetSwitchButtonTips(string sGridViewTip, string sListViewTip)
        {
            gridView.ToolTip = sGridViewTip;
            listView.ToolTip = sListViewTip;
        }
        System.Windows.Forms.Timer fileMonitorTimer = new System.Windows.Forms.Timer();

        void fileMonitorTimer_Tick(object sender, EventArgs e)
        {// check if file still exist 
            // Missing files are collected first and signalled afterwards, since a listener
            // removing items from ItemsData inside the foreach would make the enumeration throw.
            List<ItemData> torevmove = new List<ItemData>();
            foreach (var item in ItemsData)
            {
                if (!File.Exists(item.Filename))
                {
                    torevmove.Add(item);
                }
            }
            foreach (var item in torevmove)
            {
                item.Execute(null);
            }
        }
    }
}
