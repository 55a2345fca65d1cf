/*
 * Drives a store-style ListBox whose single ObservableCollection mixes section headings (plain
 * strings), store items, "new from template" items, separator markers and locally generated
 * thumbnail items. The host passes JSON objects to AddItem, AddNewTemplateItem and UpdateItem.
 * Each object is deserialized into a dictionary that the item classes keep and read through
 * properties on demand, so a missing key surfaces only when a binding reads it. The two selectors
 * choose a data template and a container style from each object's runtime type. Mouse handlers
 * attached by those styles report hovers and clicks through the control's PropertyChanged event.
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
using System.Windows.Interop;
using System.Web.Script.Serialization;
using System.Drawing;
using System.Collections;
using System.Linq;

namespace WPFCommonCtrls.Common
{
	/// <summary>
	/// Interaction logic for IPPListView.xaml
	/// </summary>
	public partial class IPPListView : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// The template selector reads this to choose the section-heading template. Only
		/// EnableWrapPanel sets it to true, and nothing sets it back.
		/// </summary>
		public bool bEnableWrapPanel;
		public IPPListView()
		{
			InitializeComponent();

			// ItemsData is a field initializer, so it already exists when the constructor body
			// runs. Because the collection itself is bound, later Add, Insert and RemoveAt calls
			// show up in the list.
			ippListView.ItemsSource = ItemsData;
			ippListView.ItemTemplateSelector = new IPPListItemDataTemplateSelector(this);
			ippListView.ItemContainerStyleSelector = new IPPListItemStyleSelector(this);

			bEnableWrapPanel = false;
			// FindResource throws if the key is not in the resources, so these style keys must
			// stay in step with the XAML.
			ippListView.Style = (Style)FindResource("LisBoxStyle_Normal");
		}

		/// <summary>
		/// Switches the list to a wrapping layout. Because bEnableWrapPanel is read when templates
		/// are chosen, section headings created after this call use IPPSectionDataTemplate2.
		/// </summary>
		public void EnableWrapPanel()
		{
			ippListView.ItemsPanel = (ItemsPanelTemplate)FindResource("ItemsPanelTemplate2");
			ippListView.Style = (Style)FindResource("LisBoxStyle_ADJ");
			bEnableWrapPanel = true;
		}

		public void EnableBrushPanel()
		{
			ippListView.Style = (Style)FindResource("LisBoxStyle_BRUSH");
		}

		/// <summary>
		/// Assigning the same Style instance again would not count as a change, so clearing it
		/// first forces WPF to reapply the style.
		/// </summary>
		public void UpdateStyle()
		{
			Style tmp = ippListView.Style;
			ippListView.Style = null;
			ippListView.Style = tmp;
		}

		/// <summary>
		/// Hover state: the timer exists only while the pointer is over an item, nStartTick marks
		/// when the pointer entered, and hoverItem is the item the next tick reports.
		/// </summary>
		private System.Windows.Forms.Timer timer;

		private int nStartTick;
		private int nDuration;
		private IPPItem hoverItem;
		private IPPNewTemplateItem NewItem;
		/// <summary>
		/// The timer is created only when none is running, so entering again before a MouseLeave
		/// keeps the first item and its start time.
		/// </summary>
		private void IPPItem_MouseEnter(object sender, MouseEventArgs e)
		{
			if (timer == null)
			{
				nStartTick = System.Environment.TickCount;
				timer = new System.Windows.Forms.Timer();
				timer.Interval = 500;
				timer.Tick += new System.EventHandler(timer_Tick);
				timer.Start();

				hoverItem = (sender as ContentControl).Content as IPPItem;
			}
		}

		/// <summary>
		/// Each move in the first 1000 ms after entry restarts the 500 ms countdown, so the hover
		/// fires only once the pointer rests. Example: enter at 0 ms, move at 300 ms, then no more
		/// moves; the tick comes at about 800 ms. Moves after 1000 ms no longer restart it.
		/// </summary>
		private void IPPItem_MouseMove(object sender, MouseEventArgs e)
		{
			if (timer != null)
			{
				nDuration = System.Environment.TickCount - nStartTick;
				if (nDuration <= 1000)
				{
					timer.Stop();
					timer.Start();
				}
			}
		}

		/// <summary>
		/// Zeroing nStartTick makes later MouseMove durations equal the full TickCount, which is
		/// normally far above 1000. After the hover has been reported, further moves therefore stop
		/// restarting the timer, which stops here, so the hover is reported once.
		/// </summary>
		private void timer_Tick(object sender, EventArgs e)
		{
			if (hoverItem != null)
			{
				timer.Stop();
				OnPropertyChanged(hoverItem.Id, "HoverIPPItem");
				nStartTick = nDuration = 0;
			}
		}

		/// <summary>
		/// Drops the timer entirely so the next MouseEnter starts a fresh hover cycle. Removing a
		/// newly created delegate works because delegates compare by target and method.
		/// </summary>
		private void IPPItem_MouseLeave(object sender, MouseEventArgs e)
		{
			if (timer != null)
			{
				timer.Stop();
				timer.Tick -= new System.EventHandler(timer_Tick);
				timer = null;
				hoverItem = null;
				nStartTick = nDuration = 0;
			}
		}

		/// <summary>
		/// Clicks are reported at once, without the hover delay. Section headings and separators
		/// share this style and also reach this handler, but their Content as IPPItem is null, so
		/// nothing is raised for them.
		/// </summary>
		private void IPPItem_MouseLeftButtonDown(object sender, MouseEventArgs e)
		{
			hoverItem = (sender as ContentControl).Content as IPPItem;
			if (hoverItem != null)
			{
				OnPropertyChanged(hoverItem.Id, "ClickIPPItem");
				nStartTick = nDuration = 0;
			}
		}

        /// <summary>
        /// First-category template items are reported as category clicks and all others as ordinary
        /// item clicks, so the host can tell them apart through the same event.
        /// </summary>
        private void IPPNewTemplateItem_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            NewItem = (sender as ContentControl).Content as IPPNewTemplateItem;
            if (NewItem != null)
            {
                if (NewItem.IsFirstCategory())
                    OnPropertyChanged(NewItem.Id, "ClickCategorieItem");
                else
                    OnPropertyChanged(NewItem.Id, "ClickIPPItem");
            }
        }

		/// <summary>
		/// Handled stays false, so the request keeps bubbling and the ScrollViewer still scrolls
		/// the item into view.
		/// </summary>
		private void ListBox_OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
		{
			e.Handled = false;
		}

		/// <summary>
		/// Public and writable, so the host can replace the text that both item types show for zero
		/// prices.
		/// </summary>
		public static string sFree = "Free";
		/// <summary>
		/// Chooses a template by runtime type; RawLabItem reuses IPPItemDataTemplate. A type not
		/// listed falls through to the base selector, which returns null and leaves WPF's default
		/// presentation.
		/// </summary>
		public class IPPListItemDataTemplateSelector : DataTemplateSelector
		{
			UserControl userControl;
			public IPPListItemDataTemplateSelector(UserControl _userControl)
			{
				this.userControl = _userControl;
			}

			public override DataTemplate SelectTemplate(object item, DependencyObject container)
			{
				if (item is IPPItem)
				{
					return userControl.FindResource("IPPItemDataTemplate") as DataTemplate;
				}
				if (item is string)
				{
					if ((userControl as IPPListView).bEnableWrapPanel)
					{
						return userControl.FindResource("IPPSectionDataTemplate2") as DataTemplate;
					}
					else
					{
						return userControl.FindResource("IPPSectionDataTemplate") as DataTemplate;
					}
				}
				if (item is RawLabItem)
				{
					return userControl.FindResource("IPPItemDataTemplate") as DataTemplate;
				}
				if (item is IPPSeparatorItem)
				{
					return userControl.FindResource("IPPSeparatorTemplate") as DataTemplate;
				}
				if (item is IPPNewTemplateItem)
				{
					return userControl.FindResource("IPPNewFromTemplate") as DataTemplate;
				}
				return base.SelectTemplate(item, container);
			}
		}

		/// <summary>
		/// Items, headings and separators share IPPItemStyle, so all of them get the hover and
		/// click handlers. RawLabItem and template items get their own styles with different
		/// handlers.
		/// </summary>
		public class IPPListItemStyleSelector : StyleSelector
		{
			UserControl userControl;
			public IPPListItemStyleSelector(UserControl _userControl)
			{
				this.userControl = _userControl;
			}

			public override System.Windows.Style SelectStyle(object item, DependencyObject container)
			{
				if ((item is IPPItem) ||
					(item is string) ||
					(item is IPPSeparatorItem))
				{
					return userControl.FindResource("IPPItemStyle") as System.Windows.Style;
				}
				if (item is RawLabItem)
					return userControl.FindResource("RawLabItemStyle") as System.Windows.Style;

				if (item is IPPNewTemplateItem)
					return userControl.FindResource("NewTemplateItemStyle") as System.Windows.Style;

				return base.SelectStyle(item, container);
			}
		}

		/// <summary>
		/// Order matters: UpdateRawLabItem treats a RawLabItem's ItemIndex as its position in this
		/// collection.
		/// </summary>
		public ObservableCollection<object> ItemsData = new ObservableCollection<object>();
		/// <summary>
		/// Store item that keeps the deserialized JSON dictionary it is given. Each property reads
		/// its key on demand, and a missing key throws KeyNotFoundException when a binding reads
		/// it.
		/// </summary>
		public class IPPItem : INotifyPropertyChanged
		{
			IDictionary<string, object> attributes;
			public BitmapSource _Thumbnail;
			public IPPItem(IDictionary<string, object> _attributes)
			{
				this.attributes = _attributes;
			}

			public BitmapSource Thumbnail
			{
				get
				{
					if (_Thumbnail == null)
					{
						// Built once, on the first read, from the "thumbnail" URI, and then cached
						// for later bindings.
						_Thumbnail = new BitmapImage(new Uri(attributes["thumbnail"] as string));
					}
					return _Thumbnail;
				}
			}

			public string ListPrice
			{
				get { return attributes["listPrice_Formatted"] as string; }
			}

			/// <summary>
			/// Prices are compared as text. A salePrice of "-1" means no sale: a listPrice of "0"
			/// gives sFree, and any other list price gives the formatted list price. A sale price
			/// of "0" also gives sFree, and any other sale price gives salePrice_Formatted.
			/// Example: salePrice -1 and listPrice 299 give listPrice_Formatted.
			/// </summary>
			public string SalePrice
			{
				get
				{
					string sSalePrice = attributes["salePrice"].ToString();
					string sListPrice = attributes["listPrice"].ToString();
					if (sSalePrice == "-1")
					{
						if (sListPrice == "0")
						{
							return sFree;
						}
						else
						{
							return attributes["listPrice_Formatted"] as string;
						}
					}
					else if (sSalePrice == "0")
					{
						return sFree;
					}
					else
					{
						return attributes["salePrice_Formatted"] as string;
					}
				}
			}

			/// <summary>
			/// The list price line appears next to the sale price only when a sale exists, that is,
			/// when salePrice is not "-1".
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

			public bool IsPurchased
			{
				// Throws if the key is missing or holds something other than a bool.
				get { return (bool)attributes["isPurchased"]; }
				set
				{
					// Writes the value back into the held dictionary, then notifies so the
					// purchased binding refreshes.
					attributes["isPurchased"] = value;
					OnPropertyChanged(this, "IsPurchased");
				}
			}

			public string PurchasedText
			{
				get { return SharedResource.sPurchased; }
			}

			public string Id
			{
				get { return attributes["id"] as string; }
			}

			public string ProductTitle
			{
				get { return attributes["title"] as string; }
			}

			public event PropertyChangedEventHandler PropertyChanged;
			void OnPropertyChanged(object sender, string eventName)
			{
				if (PropertyChanged != null)
				{
					PropertyChanged(sender, new PropertyChangedEventArgs(eventName));
				}
			}
		}

		/// <summary>
		/// Local item that is also its own command: ClickCommand returns this, CanExecute is always
		/// true, and Execute reports "SelectionChanged" through PropertyChanged.
		/// </summary>
		public class RawLabItem : INotifyPropertyChanged, ICommand
		{
			public enum PreviewThumbnailType
			{
				AddIcon,
				NoIcon
			}

			public BitmapSource _Thumbnail;
			public int ItemIndex { get; set;}
			public string Filename { get; set;}

			/// <summary>
			/// Returns the text after the last backslash. With no backslash, LastIndexOf gives -1
			/// and the whole name is returned. Example: C:\raw\a.jpg gives a.jpg.
			/// </summary>
			public string Label
			{
				get 
				{
					int i = this.Filename.LastIndexOf('\\');
					return this.Filename.Substring(i+1);
				}
			}

			public string ThumbnailFilename { get; set; }

			public ICommand ClickCommand
			{
				get { return this; }
			}

			public BitmapSource Thumbnail { get { return this._Thumbnail; } 
											set { this._Thumbnail = value;} }

			/// <summary>
			/// Starts with a plain gray placeholder until ReadThumbnail or the host supplies an
			/// image.
			/// </summary>
			public RawLabItem(int index)
			{
				this.ItemIndex = index;

				this.CreatePreviewThumbnail(PreviewThumbnailType.NoIcon);
			}

			/// <summary>
			/// Copies the file into memory and closes it before decoding, so the file is not held
			/// open. Only DecodePixelWidth is set, so the image is scaled to 160 px wide with its
			/// aspect ratio kept. No change notification is raised; the list shows the new image
			/// when the item is swapped in through UpdateRawLabItem.
			/// </summary>
			public void ReadThumbnail(string thumbnailName)
			{
				FileInfo fi = new FileInfo(thumbnailName);
				byte[] bytes = new byte[fi.Length];

				FileStream fs = File.OpenRead(thumbnailName);
				fs.Read(bytes, 0, (int)fi.Length);
				
				System.IO.MemoryStream ms = new MemoryStream();
				ms.Write(bytes, 0, (int)fi.Length);
				fs.Close();

				ms.Seek(0, SeekOrigin.Begin);
				BitmapImage bi = new BitmapImage();
				bi.BeginInit();
				bi.DecodePixelWidth = 160;
				bi.StreamSource = ms;
				bi.EndInit();
				this._Thumbnail = bi;
			}

			/// <summary>
			/// Draws a 160x160 gray square, optionally with a cross, then converts the GDI+ bitmap
			/// to a WPF BitmapSource through an HBITMAP. AddIcon example: with the center at (80,
			/// 80), each 5 px stroke runs from 65 to 95.
			/// </summary>
			public void CreatePreviewThumbnail(PreviewThumbnailType type)
			{
				int width = 160;
				int height = 160;

				// create gray image
				Bitmap bitmapThumbnail = new Bitmap(width, height);
				Graphics g = System.Drawing.Graphics.FromImage(bitmapThumbnail);
				SolidBrush grayBrush = new SolidBrush(Color.FromArgb(255, 192, 192, 192));
				g.FillRectangle(grayBrush, 0, 0, width, height);
				grayBrush.Dispose();

				if (type == PreviewThumbnailType.AddIcon)
				{
					// draw cross
					int width2 = bitmapThumbnail.Width / 2;
					int height2 = bitmapThumbnail.Height / 2;
					System.Drawing.Pen crossPen = new Pen(Color.FromArgb(255, 83, 88, 95), 5);
					g.DrawLine(crossPen, width2 - 15, height2, width2 + 15, height2);
					g.DrawLine(crossPen, width2, height2 - 15, width2, height2 + 15);
					crossPen.Dispose();
				}

				// convert the bitmap to BitmapSource
				IntPtr hBitmap = bitmapThumbnail.GetHbitmap();
				this._Thumbnail = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
					hBitmap,
					IntPtr.Zero, Int32Rect.Empty,
					BitmapSizeOptions.FromEmptyOptions());
				DeleteObject(hBitmap);
				g.Dispose();
				bitmapThumbnail.Dispose();
			}

			[System.Runtime.InteropServices.DllImport("gdi32.dll")]
			private static extern bool DeleteObject(IntPtr hObject);

			public event PropertyChangedEventHandler PropertyChanged;
			public bool CanExecute(object parameter)
			{
				return true;
			}

			public event EventHandler CanExecuteChanged;
			/// <summary>
			/// The event is invoked without a null check, so a PropertyChanged subscriber must be
			/// attached before the command executes.
			/// </summary>
			public void Execute(object parameter)
			{
				PropertyChanged(this, new PropertyChangedEventArgs("SelectionChanged"));
			}
		}

		/// <summary>
		/// Marker type with no data; its type alone selects the separator template and
		/// IPPItemStyle.
		/// </summary>
		public class IPPSeparatorItem
		{
		}

		/// <summary>
		/// Template item shown at 64x64 in a grid 20 high until its thumbnail reports a real size.
		/// First-category items keep a fixed grid height of 98.
		/// </summary>
		public class IPPNewTemplateItem : INotifyPropertyChanged
		{
			private double _GridHeight = 20;
			private double _ThumbWidth = 64;
			private double _ThumbHeight = 64;

			IDictionary<string, object> attributes;
			public BitmapSource _Thumbnail;
			public IPPNewTemplateItem(IDictionary<string, object> _attributes)
			{
				this.attributes = _attributes;
			}

			private string ThumbnailURL
			{
				get
				{
					// The thumbnail value may hold several entries separated by ';'. Only the
					// first is loaded, and a value without ';' is used whole.
					string[] toks = (attributes["thumbnail"] as string).Split(';');
					return toks[0];
				}
			}

			public BitmapSource Thumbnail
			{
				get
				{
					if (_Thumbnail == null)
					{
						_Thumbnail = new BitmapImage(new Uri(ThumbnailURL));

                        // Items that are not first-category resize when the download finishes. The
                        // immediate call covers a bitmap whose size is already known, and the
                        // PixelHeight check keeps the defaults while it is not.
                        if (!IsFirstCategory())
                        {
                            _Thumbnail.DownloadCompleted += new EventHandler(_Thumbnail_DownloadCompleted);
                            _Thumbnail_DownloadCompleted(null, null);
                        }
					}
					return _Thumbnail;
				}
			}

			private void _Thumbnail_DownloadCompleted(object sender, EventArgs e)
			{
				if ((_Thumbnail != null) && (_Thumbnail.PixelHeight > 1))
				{
					// Scales the thumbnail to 120 px wide, keeping its aspect ratio, and adds 20
					// px for the grid. Example: a 240x180 image gives a height of 180 * 0.5 = 90
					// and a grid height of 110.
					double newHeight = _Thumbnail.PixelHeight * (120.0 / _Thumbnail.PixelWidth);
					ThumbWidth = 120;
					ThumbHeight = newHeight;
					GridHeight = newHeight + 20;
				}		
			}

			public double GridHeight
			{
				get
				{
                    // First-category items return this fixed height and ignore any value set
                    // through the setter.
                    if (IsFirstCategory())
						return 98;

					return _GridHeight;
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

			public Visibility IndicatorVisibility
			{
				get
				{
					// Hidden when the key is absent or the item is purchased; visible only when
					// the value is explicitly false. The setter discards its value.
					bool hasPurchased = attributes.ContainsKey("isPurchased");
					if (!hasPurchased || (bool)attributes["isPurchased"])
					return Visibility.Hidden;
					else
						return Visibility.Visible;
				}

				set
				{
				}
			}

			public string ListPrice
			{
				get { return attributes["listPrice_Formatted"] as string; }
			}

			public string SalePrice
			{
				get
				{
					string sSalePrice = attributes["salePrice"].ToString();
					string sListPrice = attributes["listPrice"].ToString();
					if (sSalePrice == "-1")
					{
						if (sListPrice == "0")
						{
							return sFree;
						}
						else
						{
							return attributes["listPrice_Formatted"] as string;
						}
					}
					else if (sSalePrice == "0")
					{
						return sFree;
					}
					else
					{
						return attributes["salePrice_Formatted"] as string;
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

			public bool IsPurchased
			{
				get { return (bool)attributes["isPurchased"]; }
				set
				{
					attributes["isPurchased"] = value;
					OnPropertyChanged(this, "IsPurchased");
					// IndicatorVisibility is computed from isPurchased, so it needs its own
					// notification.
					OnPropertyChanged(this, "IndicatorVisibility");
				}
			}

			public string PurchasedText
			{
				get { return SharedResource.sPurchased; }
			}

			/// <summary>
			/// Unlike IPPItem, this returns null instead of throwing when the key is absent. A null
			/// CategoryType makes IsFirstCategory false.
			/// </summary>
			public string Id
			{
				get 
				{ 
					try
					{
						return attributes["id"] as string;
					}
					catch (KeyNotFoundException)
					{
						return null;
					}
				}
            }

            public string CategoryType
            {
                get
                {
                    try
                    {
                        return attributes["categoryType"] as string;
                    }
                    catch (KeyNotFoundException)
                    {
                        return null;
                    }
                }
            }

			public string ProductTitle
			{
				get { return attributes["title"] as string; }
			}

			public event PropertyChangedEventHandler PropertyChanged;
			void OnPropertyChanged(object sender, string eventName)
			{
				if (PropertyChanged != null)
				{
					PropertyChanged(sender, new PropertyChangedEventArgs(eventName));
				}
			}

            public bool IsFirstCategory() { return CategoryType == "first"; }
		}

		/// <summary>
		/// Host-facing event: the sender is the item id, and PropertyName is the event kind
		/// ("HoverIPPItem", "ClickIPPItem" or "ClickCategorieItem").
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(object sender, string eventName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(sender, new PropertyChangedEventArgs(eventName));
			}
		}

		/// <summary>
		/// The JSON must be an object. Anything else deserializes to a non-dictionary, the as-cast
		/// yields null, and ContainsKey throws. A "section" entry adds only its title string, which
		/// the selectors treat as a heading. Always returns true.
		/// </summary>
		public bool AddItem(string item_json)
		{
			JavaScriptSerializer serializer = new JavaScriptSerializer();
			IDictionary<string, object> itemDictionary = serializer.Deserialize<object>(item_json) as IDictionary<string, object>;


			if (itemDictionary.ContainsKey("IPP_TYPE") && (itemDictionary["IPP_TYPE"] as string == "section"))
			{
				ItemsData.Add(itemDictionary["title"] as string);
			}
			else
			{
				ItemsData.Add(new IPPItem(itemDictionary));
			}

			return true;
		}

        /// <summary>
        /// Same flow as AddItem, except that non-section entries become template items.
        /// </summary>
        public bool AddNewTemplateItem(string item_json)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            IDictionary<string, object> itemDictionary = serializer.Deserialize<object>(item_json) as IDictionary<string, object>;


            if (itemDictionary.ContainsKey("IPP_TYPE") && (itemDictionary["IPP_TYPE"] as string == "section"))
            {
                ItemsData.Add(itemDictionary["title"] as string);
            }
            else
            {
                ItemsData.Add(new IPPNewTemplateItem(itemDictionary));
            }

            return true;
        }

		/// <summary>
		/// Requires an "id" key, and throws if it is missing. On a match it also needs a bool
		/// "isPurchased". The first store or template item with that id is updated and true is
		/// returned; section entries and unmatched ids return false.
		/// </summary>
		public bool UpdateItem(string item_json)
		{
			JavaScriptSerializer serializer = new JavaScriptSerializer();
			IDictionary<string, object> itemDictionary = serializer.Deserialize<object>(item_json) as IDictionary<string, object>;

			string Id = itemDictionary["id"] as string;
            if (!itemDictionary.ContainsKey("IPP_TYPE") || !(itemDictionary["IPP_TYPE"] as string == "section"))
            {
                foreach (var item in ItemsData)
                {
                    if (item is IPPItem)
                    {
                        IPPItem ippItem = item as IPPItem;
                        if (ippItem.Id == Id)
                        {
                            ippItem.IsPurchased = (bool)itemDictionary["isPurchased"];
                            return true;
                        }
                    }
                    if (item is IPPNewTemplateItem)
                    {
                        IPPNewTemplateItem newtemplateItem = item as IPPNewTemplateItem;
                        if (newtemplateItem.Id == Id)
                        {
                            newtemplateItem.IsPurchased = (bool)itemDictionary["isPurchased"];
                            return true;
                        }
                    }
                }
            }
			return false;
		}

		/// <summary>
		/// ItemIndex serves both as identity and as position in ItemsData, so it must equal the
		/// item's index there. Removing and reinserting makes the ListBox rebuild the row, which is
		/// how a new thumbnail appears, since the Thumbnail setter raises no change. The break is
		/// required because changing the collection during the lazy OfType enumeration would throw
		/// on the next step. Returns true even when nothing matched.
		/// </summary>
		public bool UpdateRawLabItem(ref RawLabItem newRawLabItem)
		{
			IEnumerable<RawLabItem> sourceList = ItemsData.OfType<RawLabItem>();
			foreach (RawLabItem existingItem in sourceList)
			{
				if (existingItem.ItemIndex == newRawLabItem.ItemIndex)
				{
					this.ItemsData.RemoveAt(newRawLabItem.ItemIndex);
					this.ItemsData.Insert(newRawLabItem.ItemIndex, newRawLabItem);
					break;
				}
			}

			return true;
		}

		/// <summary>
		/// An index of -1 clears the selection.
		/// </summary>
		public void SelectItem(int index)
		{
			ippListView.SelectedIndex = index;
		}
	}
}
