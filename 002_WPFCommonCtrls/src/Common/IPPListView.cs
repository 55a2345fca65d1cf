/*
 * Hosts a list box whose entries are a mixed collection of section titles, product entries,
 * template entries, image tiles and separators, built from JSON strings passed to the public Add
 * methods. Every added object goes into ItemsData, which the constructor binds as the list's
 * source. The nested selectors then pick a template and container style for each object by its
 * runtime type. Product and template entries wrap the parsed dictionary and read display values
 * from it on demand, so UpdateItem changes state by writing back into that same dictionary. Mouse
 * handlers turn hover and click into PropertyChanged events whose sender is the item id and whose
 * property name names the action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime;
using System.Windows.Interop;
using System.Threading;
using System.Web.Script.Serialization;
using System.Web;

namespace WPFCommonCtrls.Common
{
    /// <summary>
    /// IPPListView.xaml 的交互逻辑
    /// </summary>
    public partial class IPPListView : UserControl, INotifyPropertyChanged
    {
        public enum BuyDisplayType
        {
            ID_IS_FREE,
            ID_BUY_BUTTON,
            ID_UP_ARROW,
        }

        public static string sFree = "Free";

        /// <summary>
        /// Chooses the data template for each entry by its runtime type, and plain strings are
        /// section headers whose template depends on whether EnableWrapPanel has been called.
        /// Resources are looked up through the owning control, and FindResource throws if a name is
        /// not found there.
        /// </summary>
        public class IPPListItemDataTemplateSelector : DataTemplateSelector
        {
            System.Windows.Controls.UserControl userControl;

            public IPPListItemDataTemplateSelector(System.Windows.Controls.UserControl _userControl)
            {
                userControl = _userControl;
            }

            public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
            {
                if (item is IPPItem)
                {
                    return userControl.FindResource("IPPItemDataTemplate") as DataTemplate;
                }
                else if (item is String)
                {
                    // The cast assumes the selector was built with an IPPListView; any other
                    // UserControl makes it throw.
                    if (((IPPListView)userControl).bEnableWrapPanel)
                        return userControl.FindResource("IPPSectionDataTemplate2") as DataTemplate;
                    else
                        return userControl.FindResource("IPPSectionDataTemplate") as DataTemplate;
                }
                else if (item is RawLabItem)
                {
                    return userControl.FindResource("IPPItemDataTemplate") as DataTemplate;
                }
                else if (item is IPPSeparatorItem)
                {
                    return userControl.FindResource("IPPSeparatorTemplate") as DataTemplate;
                }
                else if (item is IPPNewFromTemplateCategorySeparatorItem)
                {
                    return userControl.FindResource("IPPNewFromTemplateCategorySeparatorTemplate") as DataTemplate;
                }
                else if (item is IPPNewTemplateCategoryItem)
                {
                    // Category items also pass the IPPNewTemplateItem test below because they
                    // derive from it, so this branch has to come first to give them their own
                    // template.
                    return userControl.FindResource("IPPNewFromTemplateCategory") as DataTemplate;
                }
                else if (item is IPPNewTemplateItem)
                {
                    return userControl.FindResource("IPPNewFromTemplate") as DataTemplate;
                }
                // Any other type falls back to the base selector, which supplies no template.
                return base.SelectTemplate(item, container);
            }
        }

        /// <summary>
        /// Chooses the container style by runtime type in the same way; product entries, section
        /// titles and plain separators share one style.
        /// </summary>
        public class IPPListItemStyleSelector : StyleSelector
        {
            System.Windows.Controls.UserControl userControl;

            public IPPListItemStyleSelector(System.Windows.Controls.UserControl _userControl)
            {
                userControl = _userControl;
            }

            public override System.Windows.Style SelectStyle(object item, System.Windows.DependencyObject container)
            {
                if ((item is IPPItem)
                    || (item is String)
                    || (item is IPPSeparatorItem))
                {
                    return userControl.FindResource("IPPItemStyle") as Style;
                }
                else if (item is RawLabItem)
                {
                    return userControl.FindResource("RawLabItemStyle") as Style;
                }
                else if ((item is IPPNewFromTemplateCategorySeparatorItem))
                {
                    return userControl.FindResource("IPPNewFromTemplateCategorySeparatorItemStyle") as Style;
                }
                else if (item is IPPNewTemplateCategoryItem)
                {
                    // Tested before IPPNewTemplateItem for the same inheritance reason as in the
                    // template selector.
                    return userControl.FindResource("NewTemplateCategoryItemStyle") as Style;
                }
                else if (item is IPPNewTemplateItem)
                {
                    return userControl.FindResource("NewTemplateItemStyle") as Style;
                }
                return base.SelectStyle(item, container);
            }
        }

        #region IPH Data Template
        /// <summary>
        /// Read-only view over one product's parsed JSON dictionary; each property looks its key up
        /// on every read, so a missing key throws KeyNotFoundException when the property is read,
        /// not at construction.
        /// </summary>
        public class IPPItem : INotifyPropertyChanged
        {
            System.Collections.Generic.IDictionary<String, Object> attributes;
            /// <summary>
            /// Cache for Thumbnail; stays null until the first read.
            /// </summary>
            public System.Windows.Media.Imaging.BitmapSource _Thumbnail;

            public IPPItem(System.Collections.Generic.IDictionary<String, Object> _attributes)
            {
                attributes = _attributes;
            }

            public System.Windows.Media.Imaging.BitmapSource Thumbnail
            {
                get
                {
                    if (_Thumbnail == null)
                    {
                        // Built once from the absolute URI in "thumbnail" and cached, so later
                        // reads return the same image even if the dictionary entry changes.
                        _Thumbnail = new BitmapImage(new Uri(attributes["thumbnail"] as String));
                    }

                    return _Thumbnail;
                }
            }

            public String ListPrice
            {
                get
                {
                    return attributes["listPrice_Formatted"] as String;
                }
            }

            /// <summary>
            /// A salePrice of -1 means no sale, so the list price is used instead; a price of "0"
            /// on whichever side is used shows sFree. Example: salePrice 5 shows
            /// salePrice_Formatted; salePrice -1 with listPrice 0 shows Free; salePrice -1 with
            /// listPrice 10 shows listPrice_Formatted. Prices are compared as text after ToString,
            /// so a value whose text is "0.00" is not treated as free.
            /// </summary>
            public String SalePrice
            {
                get
                {
                    String sSalePrice = attributes["salePrice"].ToString();
                    String sListPrice = attributes["listPrice"].ToString();

                    if (sSalePrice != "-1")
                    {
                        if (sSalePrice == "0")
                            return sFree;
                        else
                            return attributes["salePrice_Formatted"] as String;
                    }
                    else
                    {
                        if (sListPrice == "0")
                            return sFree;
                        else
                            return attributes["listPrice_Formatted"] as String;
                    }
                }
            }

            /// <summary>
            /// Collapsed when there is no sale, because SalePrice already shows the list price in
            /// that case.
            /// </summary>
            public Visibility ListPriceVisibility
            {
                get
                {
                    if (attributes["salePrice"].ToString() == "-1")
                    {
                        return Visibility.Collapsed;
                    }
                    else
                    {
                        return Visibility.Visible;
                    }
                }
            }

            /// <summary>
            /// The getter's cast throws if the key is missing or does not hold a Boolean.
            /// </summary>
            public Boolean IsPurchased
            {
                get
                {
                    return (Boolean)attributes["isPurchased"];
                }

                set
                {
                    // Stored in the dictionary so every later read sees the new state, then
                    // bindings are told to refresh.
                    attributes["isPurchased"] = value;
                    OnPropertyChanged(this, "IsPurchased");
                }
            }

            public String PurchasedText
            {
                get
                {
                    return SharedResource.sPurchased;
                }
            }

            public String Id
            {
                get
                {
                    return attributes["id"] as String;
                }
            }

            public String ProductTitle
            {
                get
                {
                    return attributes["title"] as String;
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            private void OnPropertyChanged(object sender, String eventName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(sender, new PropertyChangedEventArgs(eventName));
            }
        }
        #endregion

        #region
        /// <summary>
        /// Image tile addressed by ItemIndex that serves as its own command: ClickCommand returns
        /// the tile, and Execute reports the click through PropertyChanged with the name
        /// SelectionChanged and the tile as sender.
        /// </summary>
        public class RawLabItem : INotifyPropertyChanged, ICommand
        {
            /// <summary>
            /// Used by UpdateRawLabItem both to find the tile and as its position in ItemsData, so
            /// it has to equal that position.
            /// </summary>
            public int ItemIndex { get; set; }
            public string Filename { get; set; }
            public string ThumbnailFilename { get; set; }
            public string Label
            {
                get
                {
                    if (Filename == null)
                        return "";
                    // Takes the text after the last backslash; with no backslash LastIndexOf gives
                    // -1 and the whole name is returned. Example: C:\shots\img.jpg gives img.jpg.
                    int sLastIndex = Filename.LastIndexOf('\\');
                    return Filename.Substring(sLastIndex + 1);
                }
            }

            public ICommand ClickCommand
            {
                get
                {
                    return this;
                }
            }

            public System.Windows.Media.Imaging.BitmapSource _Thumbnail;

            public System.Windows.Media.Imaging.BitmapSource Thumbnail
            {
                get
                {
                    return _Thumbnail;
                }
                // This setter raises no change event, so a tile already on screen does not refresh
                // from it alone.
                set
                {
                    _Thumbnail = value;
                }
            }

            public RawLabItem(int index)
            {
                ItemIndex = index;
                // Every new tile starts with a plain grey image until ReadThumbnail or
                // CreatePreviewThumbnail replaces it.
                CreatePreviewThumbnail(PreviewThumbnailType.NoIcon);
            }

            /// <summary>
            /// Copies the whole file into a memory stream and closes the file before decoding;
            /// setting only DecodePixelWidth decodes at 160 pixels wide with the height scaled to
            /// keep the aspect ratio.
            /// </summary>
            public void ReadThumbnail(string thumbnailName)
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(thumbnailName);
                byte[] fileData = new byte[fileInfo.Length];
                System.IO.FileStream fStream = System.IO.File.OpenRead(thumbnailName);
                fStream.Read(fileData, 0, (int)fileInfo.Length);
                MemoryStream ms = new MemoryStream();
                ms.Write(fileData, 0, (int)fileInfo.Length);
                fStream.Close();
                // Rewinds so the decoder reads from the start of the copied data; after the Write
                // the position sits at the end.
                ms.Seek(0, SeekOrigin.Begin);
                System.Windows.Media.Imaging.BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.DecodePixelWidth = 160;
                bitmapImage.StreamSource = ms;
                bitmapImage.EndInit();
                _Thumbnail = bitmapImage;
            }

            public enum PreviewThumbnailType
            {
                AddIcon,
                NoIcon
            }

            /// <summary>
            /// Draws a 160x160 tile filled with light grey; AddIcon adds a dark plus sign made of
            /// two 30-pixel strokes, 5 pixels thick, crossing at the centre (80, 80), while NoIcon
            /// leaves it blank. The GDI+ bitmap is then turned into a WPF BitmapSource through an
            /// HBITMAP.
            /// </summary>
            public void CreatePreviewThumbnail(PreviewThumbnailType type)
            {
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(160, 160);
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);
                System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255, 192, 192, 192));
                g.FillRectangle(brush, 0, 0, 160, 160);
                brush.Dispose();

                switch (type)
                {
                    case PreviewThumbnailType.AddIcon:
                        int x = bitmap.Width / 2;
                        int y = bitmap.Height / 2;
                        System.Drawing.Pen BPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(255, 83, 88, 95), 5);
                        g.DrawLine(BPen, x - 15, y, x + 15, y);
                        g.DrawLine(BPen, x, y - 15, x, y + 15);
                        BPen.Dispose();
                        break;

                    default:
                        break;
                }

                IntPtr hBitmap = bitmap.GetHbitmap();
                _Thumbnail = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                // GetHbitmap creates a new GDI handle that the caller must free, so it is deleted
                // here once the BitmapSource has been created from it.
                DeleteObject(hBitmap);
                g.Dispose();
                bitmap.Dispose();
            }

            [System.Runtime.InteropServices.DllImport("gdi32.dll")]
            private static extern bool DeleteObject(IntPtr hObject);

            public event PropertyChangedEventHandler PropertyChanged;

            #region ICommand Members

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;

            public void Execute(object parameter)
            {
                // SelectionChanged names no property of this class; listeners take it as the click
                // signal.
                PropertyChanged(this, new PropertyChangedEventArgs("SelectionChanged"));
            }

            #endregion ICommand Members
        }
        #endregion

        #region IPP Separator Template
        /// <summary>
        /// Carries no data; its type alone selects the separator template and style.
        /// </summary>
        public class IPPSeparatorItem
        {
            public IPPSeparatorItem()
            {

            }
        }
        #endregion

        #region New From Template Category Separator Template
        /// <summary>
        /// Carries no data; its type alone selects the category separator template and style.
        /// </summary>
        public class IPPNewFromTemplateCategorySeparatorItem
        {
            public IPPNewFromTemplateCategorySeparatorItem()
            {

            }
        }
        #endregion

        #region IPP New Template Category Item
        /// <summary>
        /// Adds nothing to its base; its type alone gives it the category template and style, while
        /// IsFirstCategory still depends on its categoryType value.
        /// </summary>
        public class IPPNewTemplateCategoryItem : IPPNewTemplateItem
        {
            public IPPNewTemplateCategoryItem(System.Collections.Generic.IDictionary<String, Object> _attributes)
                : base(_attributes)
            {
                
            }
        }
        #endregion

        #region IPP New Template Item
        /// <summary>
        /// View over one template's dictionary that also sizes its own cell: items whose
        /// categoryType is "first" keep a fixed height, others resize to the loaded thumbnail.
        /// </summary>
        public class IPPNewTemplateItem : INotifyPropertyChanged
        {
            System.Collections.Generic.IDictionary<String, Object> attributes;
            public System.Windows.Media.Imaging.BitmapSource _Thumbnail;
            /// <summary>
            /// Defaults that stay in effect until a loaded thumbnail reports a usable size.
            /// </summary>
            double _GridHeight = 20;
            double _ThumbWidth = 64;
            double _ThumbHeight = 64;

            public IPPNewTemplateItem(System.Collections.Generic.IDictionary<String, Object> _attributes)
            { 
                attributes = _attributes;
            }
            /// <summary>
            /// The thumbnail attribute may hold a list of thumbnail URLs separated by ';'; the first one is used.
            /// </summary>
            private String ThumbnailURL
            {
                get
                {
                    return (attributes["thumbnail"] as String).Split(';')[0];
                }
            }
            public System.Windows.Media.Imaging.BitmapSource Thumbnail
            {
                get
                {
                    if (_Thumbnail == null)
                    {
                        // An existing local path is loaded as a file URI; anything else is parsed
                        // as an absolute URI, which throws UriFormatException if the text is not
                        // one.
                        if (File.Exists(ThumbnailURL))
                        {
                            var bitmap = new BitmapImage();
                            bitmap.BeginInit();
                            bitmap.UriSource = new Uri(ThumbnailURL, System.UriKind.Absolute);
                            bitmap.EndInit();
                            _Thumbnail = bitmap;
                        }
                        else
                        {
                            _Thumbnail = new BitmapImage(new Uri(ThumbnailURL));

                        }

                        // adjust the dimensions of thumbnail after the image is downloaded.
                        if (!IsFirstCategory())
                        {
                            // The handler covers images that finish downloading later, and the
                            // direct call covers images already available; the PixelHeight check
                            // decides whether that direct call has anything to apply.
                            _Thumbnail.DownloadCompleted += _Thumbnail_DownloadCompleted;
                            _Thumbnail_DownloadCompleted(null, null);
                        }
                    }

                    return _Thumbnail;
                }
            }

            /// <summary>
            /// Each setter raises its change event, so the bound cell follows the new size.
            /// Example: a 240x180 image gives ThumbHeight 180 * (120 / 240) = 90 and GridHeight 90
            /// + 20 = 110.
            /// </summary>
            void _Thumbnail_DownloadCompleted(object sender, EventArgs e)
            {
                if (_Thumbnail != null)
                {
                    if (_Thumbnail.PixelHeight > 1     // check whether the height value is valid ad greater than 1
                        )
                    {
                        // keep the thumbnail's width at 120px, while adjust the height accordingly
                        double newHeight = _Thumbnail.PixelHeight * (120.0 / _Thumbnail.PixelWidth);
                        ThumbWidth = 120;
                        ThumbHeight = newHeight;
                        GridHeight = newHeight + 20;
                    }
                }
            }

            /// <summary>
            /// First-category items report 98 regardless of what the setter stored.
            /// </summary>
            public double GridHeight
            {
                get
                {
                    if (IsFirstCategory())
                    {
                        return 98.0;
                    }
                    else
                    {
                        return _GridHeight;
                    }
                }

                set
                {
                    _GridHeight = value;
                    OnPropertyChanged(this, "GridHeight");
                }
            }

            public double ThumbWidth
            {
                get
                {
                    return _ThumbWidth;
                }

                set
                {
                    _ThumbWidth = value;
                    OnPropertyChanged(this, "ThumbWidth");
                }
            }

            public double ThumbHeight
            {
                get
                {
                    return _ThumbHeight;
                }

                set
                {
                    _ThumbHeight = value;
                    OnPropertyChanged(this, "ThumbHeight");
                }
            }

            /// <summary>
            /// Visible only when isPurchased is present and false; a missing key hides the
            /// indicator instead of throwing. The setter discards its value.
            /// </summary>
            public Visibility IndicatorVisibility
            {
                get
                {
                    if (attributes.ContainsKey("isPurchased"))
                    {
                        if ((Boolean)attributes["isPurchased"])
                        {
                            return Visibility.Hidden;
                        }
                        else
                        {
                            return Visibility.Visible;
                        }
                    }
                    else
                    {
                        return Visibility.Hidden;
                    }
                }
                set
                {

                }
            }

            public String ListPrice
            {
                get
                {
                    return attributes["listPrice_Formatted"] as String;
                }
            }

            public String SalePrice
            {
                get
                {
                    String sSalePrice = attributes["salePrice"].ToString();
                    String sListPrice = attributes["listPrice"].ToString();

                    if (sSalePrice != "-1")
                    {
                        if (sSalePrice == "0")
                            return sFree;
                        else
                            return attributes["salePrice_Formatted"] as String;
                    }
                    else
                    {
                        if (sListPrice == "0")
                            return sFree;
                        else
                            return attributes["listPrice_Formatted"] as String;
                    }
                }
            }

            public Visibility ListPriceVisibility
            {
                get
                {
                    if (attributes["salePrice"].ToString() == "-1")
                    {
                        return Visibility.Collapsed;
                    }
                    else
                    {
                        return Visibility.Visible;
                    }
                }
            }

            public Boolean IsPurchased
            {
                get
                {
                    return (Boolean)attributes["isPurchased"];
                }

                set
                {
                    attributes["isPurchased"] = value;
                    OnPropertyChanged(this, "IsPurchased");
                    // IndicatorVisibility is computed from the same key, so it is announced too;
                    // otherwise the indicator would keep its old state.
                    OnPropertyChanged(this, "IndicatorVisibility");
                }
            }

            public String PurchasedText
            {
                get
                {
                    return SharedResource.sPurchased;
                }
            }

            public String Id
            {
                get
                {
                    // Unlike most readers here, a missing key yields null, so items without an id
                    // still work in click handling.
                    try 
                    {
                        return attributes["id"] as String;
                    }
                    catch (KeyNotFoundException)
                    {
                        return null;
                    }
                }
            }

            public String CategoryType
            {
                get
                {
                    // IsFirstCategory relies on this returning null rather than throwing when the
                    // key is absent.
                    try 
                    {
                        return attributes["categoryType"] as String;
                    }
                    catch (KeyNotFoundException)
                    {
                        return null;
                    }
                }
            }

            public String ProductTitle
            {
                get
                {
                    return attributes["title"] as String;
                }
            }

            public String NewFromTemplateItemTextColor
            {
                get
                {
                    return attributes["NewFromTemplateItemTextColor"] as String;
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            private void OnPropertyChanged(object sender, String eventName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(sender, new PropertyChangedEventArgs(eventName));
            }

            /// <summary>
            /// True only for categoryType exactly "first", compared case-sensitively; a missing key
            /// gives null and so false.
            /// </summary>
            public Boolean IsFirstCategory()
            {
                if(CategoryType == "first")
                {
                    return true;
                }else
                {
                    return false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Backing list for the list box, holding section titles as strings alongside item objects;
        /// because it is observable, adding or replacing entries here updates the view.
        /// </summary>
        public ObservableCollection<object> ItemsData = new ObservableCollection<object>();
        /// <summary>
        /// Read by the template selector when it picks a section template; cleared in the
        /// constructor and set by EnableWrapPanel.
        /// </summary>
        public Boolean bEnableWrapPanel;

        public IPPListView()
        {
            // Has to run first so ippListView and the resources looked up below exist.
            InitializeComponent();

            // bind the item source of the list view
            ippListView.ItemsSource = ItemsData;

            // set the data template selector
            ippListView.ItemTemplateSelector = new IPPListItemDataTemplateSelector(this);
            ippListView.ItemContainerStyleSelector = new IPPListItemStyleSelector(this);

            bEnableWrapPanel = false;

            // bind the style of the list view to define its layout            
            ippListView.Style = this.FindResource("LisBoxStyle_Normal") as Style;
        }

        /// <summary>
        /// Switches to a wrapping items panel with its matching style and flags the selector to use
        /// the second section template.
        /// </summary>
        public void EnableWrapPanel()
        {
            this.ippListView.ItemsPanel = this.FindResource("ItemsPanelTemplate2") as ItemsPanelTemplate;
            ippListView.Style = this.FindResource("LisBoxStyle_ADJ") as Style;
            bEnableWrapPanel = true;
        }

        public void EnableBrushPanel()
        {
            ippListView.Style = this.FindResource("LisBoxStyle_BRUSH") as Style;
        }

        public void UpdateStyle()
        {
            // refresh the style to avoid the layout bug
            var temp = ippListView.Style;
            // Assigning the same Style again would not count as a change, so clearing it first
            // forces the list to reapply the style.
            ippListView.Style = null;
            ippListView.Style = temp;
        }

        /// <summary>
        /// Exists only between MouseEnter and MouseLeave; a WinForms timer raises Tick on the
        /// thread that created it, here the UI thread.
        /// </summary>
        System.Windows.Forms.Timer timer;

        IPPItem hoverItem;

        /// <summary>
        /// The hover report fires 500 ms after the pointer comes to rest on an item. Only one timer
        /// exists at a time, so a second enter before a leave is ignored.
        /// </summary>
        private void IPPItem_MouseEnter(object sender, MouseEventArgs e)
        {
            // The mouse has entered the item arae. Now we start a timer.
            if (timer == null)
            {
                nStartTick = System.Environment.TickCount;

                timer = new System.Windows.Forms.Timer();
                timer.Interval = 500;
                timer.Tick += new EventHandler(timer_Tick);
                timer.Start();
                // Content that is not an IPPItem gives null here, and the tick then reports
                // nothing.
                hoverItem = (sender as ContentControl).Content as IPPItem;
            }
        }

        private int nStartTick;

        private int nDuration;

        private void IPPItem_MouseMove(object sender, MouseEventArgs e)
        {
            if (timer != null)
            {
                // During the first second of a hover each move restarts the 500 ms wait; after
                // that, moves are ignored so the report still fires while the pointer keeps
                // moving. Example: entering at 0 and moving steadily, the report comes at most
                // about 1500 ms in.
                nDuration = System.Environment.TickCount - nStartTick;
                if (nDuration > 1000)
                {
                    return;
                }

                timer.Stop();
                timer.Start();
            }
        }

        /// <summary>
        /// After the first tick, nStartTick is 0, so TickCount minus it is normally far above 1000
        /// and later moves no longer restart the timer. The timer stops, so HoverIPPItem is raised
        /// once until MouseLeave.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (hoverItem != null)
            {
                timer.Stop();
                // The item id goes out as the event sender and the action as the property name;
                // listeners read both from the event.
                OnPropertyChanged(hoverItem.Id, "HoverIPPItem");
                nStartTick = nDuration = 0;
            }
        }

        private void IPPItem_MouseLeave(object sender, MouseEventArgs e)
        {
            if (timer != null)
            {
                // Unhooks and drops the timer and hover state so the next MouseEnter starts a new
                // countdown.
                timer.Stop();
                timer.Tick -= timer_Tick;
                timer = null;
                hoverItem = null;

                nStartTick = nDuration = 0;
            }
        }

        private void IPPItem_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            hoverItem = (sender as ContentControl).Content as IPPItem;
            if (hoverItem != null)
            {
                // Clicks are reported the same way as hover, with ClickIPPItem as the name.
                OnPropertyChanged(hoverItem.Id, "ClickIPPItem");
                // Zeroing nStartTick makes later moves see a large elapsed time, so they no longer
                // restart a running hover timer.
                nStartTick = nDuration = 0;
            }
        }

        IPPNewTemplateItem NewItem;
        private void IPPNewTemplateItem_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            NewItem = (sender as ContentControl).Content as IPPNewTemplateItem;
            if (NewItem != null)
            {
                // First-category entries report ClickCategorieItem and all others ClickIPPItem,
                // each with the item id as sender; category items reach this handler through their
                // base type.
                if (NewItem.IsFirstCategory())
                {
                    OnPropertyChanged(NewItem.Id, "ClickCategorieItem");
                }
                else
                {
                    OnPropertyChanged(NewItem.Id, "ClickIPPItem");
                }
            }
        }

        /// <summary>
        /// Handler for the RequestBringIntoView requests raised by the list items; the request is left unhandled.
        /// </summary>
        private void ListBox_OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = false;
        }

        #region Public Methods
        /// <summary>
        /// Parses one JSON object: a record whose IPP_TYPE is "section" adds only its title string
        /// as a header, anything else becomes an IPPItem holding the parsed dictionary. Returns
        /// true whenever it does not throw; malformed JSON or a JSON value that is not an object
        /// throws.
        /// </summary>
        public bool AddItem(String item_json)
        {
            JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
            System.Collections.Generic.IDictionary<String, Object> dict = javaScriptSerializer.Deserialize<dynamic>(item_json);

            if (dict.ContainsKey("IPP_TYPE") && ((dict["IPP_TYPE"] as String) == "section"))
            {
                ItemsData.Add(dict["title"] as String);
            }
            else
            {
                ItemsData.Add(new IPPItem(dict));
            }

            return true;
        }
        /// <summary>
        /// Same parsing as AddItem, wrapping non-section records as IPPNewTemplateItem.
        /// </summary>
        public bool AddNewTemplateItem(String item_json)
        {
            JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
            System.Collections.Generic.IDictionary<String, Object> dict = javaScriptSerializer.Deserialize<dynamic>(item_json);

            if (dict.ContainsKey("IPP_TYPE") && ((dict["IPP_TYPE"] as String) == "section"))
            {
                ItemsData.Add(dict["title"] as String);
            }
            else
            {
                ItemsData.Add(new IPPNewTemplateItem(dict));
            }

            return true;
        }
        /// <summary>
        /// Same parsing as AddItem, wrapping non-section records as IPPNewTemplateCategoryItem so
        /// they receive the category template and style.
        /// </summary>
        public bool AddNewTemplateCategoryItem(String item_json)
        {
            JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
            System.Collections.Generic.IDictionary<String, Object> dict = javaScriptSerializer.Deserialize<dynamic>(item_json);
            
            if (dict.ContainsKey("IPP_TYPE") && ((dict["IPP_TYPE"] as String) == "section"))
            {
                ItemsData.Add(dict["title"] as String);
            }
            else
            {
                ItemsData.Add(new IPPNewTemplateCategoryItem(dict));
            }

            return true;
        }
        /// <summary>
        /// Finds the first entry whose Id equals the JSON id and copies its isPurchased flag, which
        /// raises that entry's change events; returns false for a section record or when nothing
        /// matches. The id is read before the section check, so even a section record must carry an
        /// "id" key.
        /// </summary>
        public Boolean UpdateItem(String item_json)
        {
            JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
            System.Collections.Generic.IDictionary<String, Object> dict = javaScriptSerializer.Deserialize<dynamic>(item_json);

            String ID = (dict["id"] as String);

            if (dict.ContainsKey("IPP_TYPE") && ((dict["IPP_TYPE"] as String) == "section"))
                return false;

            // Only the first match is updated; later entries with the same id keep their old
            // state.
            foreach (var item in ItemsData)
            {
                if (item is IPPItem)
                {
                    var IPPItem = item as IPPItem;
                    if (IPPItem.Id != ID)
                        continue;
                    IPPItem.IsPurchased = (Boolean)dict["isPurchased"];
                    return true;
                }
                else if (item is IPPNewTemplateItem)
                {
                    var IPPNewItem = item as IPPNewTemplateItem;
                    if (IPPNewItem.Id != ID)
                        continue;
                    IPPNewItem.IsPurchased = (Boolean)dict["isPurchased"];
                    return true;
                }
                else if (item is IPPNewTemplateCategoryItem)
                {
                    var IPPNewTemplateCategoryItem = item as IPPNewTemplateCategoryItem;
                    if (IPPNewTemplateCategoryItem.Id == ID)
                    {
                        IPPNewTemplateCategoryItem.IsPurchased = (Boolean)dict["isPurchased"];
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Replaces the tile whose ItemIndex matches, using ItemIndex as the position in ItemsData,
        /// so tiles must sit at the position equal to their index. Example: a new tile with
        /// ItemIndex 3 replaces whatever is at ItemsData[3]. Returns true whether or not a match
        /// was found.
        /// </summary>
        public Boolean UpdateRawLabItem(ref RawLabItem newRawLabItem)
        {
            var rawLabItems = from item in ItemsData
                              where (item is RawLabItem)
                              select (item as RawLabItem);

            foreach (var item in rawLabItems)
            {
                if (item.ItemIndex == newRawLabItem.ItemIndex)
                {
                    ItemsData.RemoveAt(newRawLabItem.ItemIndex);
                    ItemsData.Insert(newRawLabItem.ItemIndex, newRawLabItem);
                    // Leaving the loop at once matters: the query reads ItemsData lazily, and
                    // advancing it after the collection changed would make the enumerator throw.
                    break;
                }
            }

            return true;
        }

        public void SelectItem(int index)
        {
            // Setting -1 clears the selection.
            ippListView.SelectedIndex = index;
        }

        #endregion Public Methods

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Shared by hover and click reporting, whose callers pass the item id as sender rather
        /// than this control.
        /// </summary>
        private void OnPropertyChanged(object sender, String eventName)
        {
            if (PropertyChanged != null)
                PropertyChanged(sender, new PropertyChangedEventArgs(eventName));
        }
    }
}
