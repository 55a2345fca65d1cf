/*
 * Lists image files with decoded thumbnails, in a tile or a list layout, and raises delete
 * requests without removing items itself. Callers fill the public ItemsData collection, and each
 * change re-raises "Label" so the header shows the current count through the {0} in _Label.
 * Pressing Delete, calling DeleteSelected, an item's delete command and the file monitor all make
 * the affected ItemData raise "ExecuteDeleteCommand" on its PropertyChanged, and removal is up to
 * the listener. Once started, the monitor checks every second on the UI thread whether each listed
 * file still exists, and StoptFileMonitor ends it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace WPFCommonCtrls.Batch
{
    public partial class PhotoListView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The panel the list box had before the tile panel replaced it; the list layout restores
        /// it.
        /// </summary>
        private ItemsPanelTemplate originalPanelTemplate;

        public string Label
        {
            get
            {
                // _Label is a composite format string, and {0} receives the item count. With the
                // default text and three items it reads "3 Images to process (Temp)". Any
                // placeholder other than {0} makes string.Format throw.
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

        public int SelectionCount
        {
            get
            {
                return photoView.SelectedItems.Count;
            }
        }

        /// <summary>
        /// Tooltip text shared by all items of all PhotoListView instances, read on each get
        /// without change notification.
        /// </summary>
        public static string sDeleteTip = "_Delete_";

        public class ItemData : INotifyPropertyChanged, ICommand
        {
            public IntPtr Cookie { get; set; }
            public String Filename { get; set; }

            public string ThumbnailFilename { get; set; }

            public string DeleteTip
            {
                get
                {
                    return PhotoListView.sDeleteTip;
                }
            }

            public string Label
            {
                get
                {
                    // Takes the text after the last backslash, so "C:\photos\a.jpg" yields
                    // "a.jpg". A name without a backslash comes back whole, because LastIndexOf
                    // gives -1 and Substring(0) is the full string.
                    int i = this.Filename.LastIndexOf('\\');
                    return this.Filename.Substring(i + 1);
                }
            }

            public string Date
            {
                get
                {
                    // Reads the last write time from disk on every get and formats it with the
                    // current culture's short date pattern.
                    FileInfo fI = new FileInfo(Filename);
                    return fI.LastWriteTime.ToShortDateString();
                }
            }

            /// <summary>
            /// The item is its own delete command, so a bound delete button calls Execute below.
            /// </summary>
            public ICommand DeleteCommand
            {
                get { return this; }
            }

            public System.Windows.Media.Imaging.BitmapSource _Thumbnail;

            public System.Windows.Media.Imaging.BitmapSource Thumbnail
            {
                get { return _Thumbnail; }
                set { _Thumbnail = value; }
            }       

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Decodes the thumbnail from thumbnailName. filename is only stored; it is the path
            /// that Label, Date and the file monitor use.
            /// </summary>
            public ItemData(IntPtr cookie, string filename, string thumbnailName)
            {
                //This avoid file locking issue.
                FileInfo file = new FileInfo(thumbnailName);
                // The whole file is copied into memory and the file stream is closed before
                // decoding, so the image reads only from the MemoryStream.
                byte[] buffer = new byte[file.Length];
                FileStream fs = File.OpenRead(thumbnailName);
                fs.Read(buffer, 0, (int)file.Length);
                MemoryStream mStream = new MemoryStream();
                mStream.Write(buffer, 0, (int)file.Length);
                fs.Close();
                // The writes left the memory stream at its end, so it is rewound for decoding to
                // start at the first byte.
                mStream.Seek(0, SeekOrigin.Begin);

                BitmapImage bmpSrc = new BitmapImage();
                bmpSrc.BeginInit();
                // Only the width is set, so the image decodes at 160 pixels wide and its height is
                // scaled to keep the aspect ratio.
                bmpSrc.DecodePixelWidth = 160;
                bmpSrc.StreamSource = mStream;
                bmpSrc.EndInit();
                _Thumbnail = bmpSrc;

                Cookie = cookie;
                Filename = filename;
                ThumbnailFilename = thumbnailName;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;

            public void Execute(object parameter)
            {
                // Always raises "ExecuteDeleteCommand" whatever the parameter; the item's listener
                // does the deleting.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ExecuteDeleteCommand"));
                }
            }
        }

        /// <summary>
        /// Items source of the view; changes here update both the shown items and the count in
        /// Label.
        /// </summary>
        public ObservableCollection<ItemData> ItemsData = new ObservableCollection<ItemData>();
        public string _Label = "{0} Images to process (Temp)";
        /// <summary>
        /// A Windows Forms timer raises Tick on the thread that created it, here the UI thread, so
        /// the tick handler can read ItemsData and raise notifications directly.
        /// </summary>
        System.Windows.Forms.Timer fileMonitorTimer = new System.Windows.Forms.Timer();

        public PhotoListView()
        {
            InitializeComponent();

            photoView.ItemsSource = ItemsData;
            // Captured before gridView_Click swaps the panel; otherwise the list layout would
            // restore the tile panel.
            originalPanelTemplate = photoView.ItemsPanel;
            // Lets the header bind to Label on this control.
            ImagesLabel.DataContext = this;

            ItemsData.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ItemsData_CollectionChanged);
            gridView.Click += new RoutedEventHandler(gridView_Click);
            listView.Click += new RoutedEventHandler(listView_Click);
            photoView.SelectionChanged += new SelectionChangedEventHandler(photoView_SelectionChanged);
            photoView.KeyDown += new KeyEventHandler(photoView_KeyDown);

            // Starts in the tile layout. The handler ignores its arguments, so null works.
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
            // Raises "Label" so the count in the header follows adds and removes.
            OnPropertyChanged("Label");
        }

        void listView_Click(object sender, RoutedEventArgs e)
        {
            // FindResource throws when a key is missing, so both style resources must be
            // resolvable from this control.
            photoView.ItemContainerStyle = (Style)this.FindResource("PhotoListBoxItemStyle-ListView");
            photoView.ItemsPanel = originalPanelTemplate;
        }

        void gridView_Click(object sender, RoutedEventArgs e)
        {
            photoView.ItemContainerStyle = (Style)this.FindResource("PhotoListBoxItemStyle-TileView");
            photoView.ItemsPanel = (ItemsPanelTemplate)this.FindResource("ItemsPanelTemplate1");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string sName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sName));
            }
        }
        public void DeleteSelected()
        {
            if (photoView.SelectedItems.Count <= 0)
            {
                return;
            }
            // Copying the selection keeps the loop independent of items that listeners remove
            // during Execute.
            ItemData[] pkgItems = new ItemData[photoView.SelectedItems.Count];
            photoView.SelectedItems.CopyTo(pkgItems, 0);

            for (int i = photoView.SelectedItems.Count - 1; i >= 0; i--)
            {
                pkgItems[i].Execute(null);
            }
        }

        public void StartFileMonitor()
        {
            // Each call subscribes the tick handler again, so a second start without a stop in
            // between runs the check twice per tick.
            fileMonitorTimer.Interval = 1000;
            fileMonitorTimer.Tick += new EventHandler(fileMonitorTimer_Tick);
            fileMonitorTimer.Start();
        }

        public void StoptFileMonitor()
        {
            // A new delegate still detaches the handler, because delegates compare equal by target
            // and method; each call removes one subscription.
            fileMonitorTimer.Tick -= new EventHandler(fileMonitorTimer_Tick);
            fileMonitorTimer.Stop();
        }

        public void SetSwitchButtonTips(string sGridViewTip, string sListViewTip)
        {
            gridView.ToolTip = sGridViewTip;
            listView.ToolTip = sListViewTip;
        }

        void fileMonitorTimer_Tick(object sender, EventArgs e)
        {
            // Missing items are collected first and notified afterwards, since listeners may
            // remove them from ItemsData, and changing a collection during its foreach throws.
            List<ItemData> pkgItemsNotFound = new List<ItemData>();

            //Check the status of file that still in the list.
            foreach (var item in ItemsData)
            {
                // File.Exists returns false instead of throwing, so paths that cannot be reached
                // also count as missing.
                if (!File.Exists(item.Filename))
                {
                    pkgItemsNotFound.Add(item);
                }
            }

            foreach (var item in pkgItemsNotFound)
            {
                item.Execute(null);
            }
        }
    }
}
