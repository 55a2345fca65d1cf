/*
 * Shows one image at a time from a semicolon-separated list of URLs and slides between them with
 * left and right arrow buttons. SetImageURL clears the control, splits the list and shows the
 * first entry, and Goto then moves to any index. After the first move, two Image elements take
 * turns as the outgoing and the incoming picture. The incoming one gets the new URL, and then both
 * slide over 0.3 seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace WPFCommonCtrls.Common
{
    /// <summary>
    /// Interaction logic for IPPImageViewer.xaml
    /// </summary>
    public partial class IPPImageViewer : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set only by SetImageURL, so that method must run before Goto. Each entry is passed to
        /// new Uri(string), which expects an absolute URI.
        /// </summary>
        private string[] sImages;
        private List<System.Windows.Controls.Image> ImageList = new List<Image>();

        /// <summary>
        /// ActiveImg indexes ImageList and is 0 or 1 once set, naming the element on screen.
        /// CurrentImg indexes sImages, and -1 means nothing has been shown yet.
        /// </summary>
        private int ActiveImg = -1;
        private int CurrentImg = -1;

        public IPPImageViewer()
        {
            InitializeComponent();
            right.Click += new RoutedEventHandler(right_Click);
            left.Click += new RoutedEventHandler(left_Click);
            // Both arrows start hidden; Goto shows each one once it knows a neighbouring image
            // exists.
            right.Visibility = System.Windows.Visibility.Hidden;
            left.Visibility = System.Windows.Visibility.Hidden;

        }

        void left_Click(object sender, RoutedEventArgs e)
        {
            Goto(CurrentImg - 1);
        }

        void right_Click(object sender, RoutedEventArgs e)
        {
            Goto(CurrentImg + 1);
        }

        public void SetImageURL(string sURL)
        {
            Reset();
            // For example "a;b" gives two entries. Split always returns at least one entry, so
            // Goto(0) passes its range check.
            sImages = sURL.Split(';');
            Goto(0);
        }

        private void Reset()
        {
            ImageList = new List<System.Windows.Controls.Image>();
            ActiveImg = -1;
            CurrentImg = -1;
            ImageGroup.Children.Clear();
        }

        private Image GetImage(int idx)
        {
            // Creates the element lazily and appends it, so idx can be at most ImageList.Count.
            if (ImageList.Count <= idx)
            {
                var tmp = new Image();
                tmp.Source = new BitmapImage(new Uri(sImages[idx]));
                tmp.RenderTransform = new TranslateTransform();
                ImageList.Add(tmp);
                ImageGroup.Children.Add(tmp);
            }
            return ImageList[idx];
        }

        public void Goto(int idx)
        {
            if (idx < 0 || idx >= sImages.Count())
            {
                return;
            }

            // First display: the image is created in list slot 0 straight from sImages[idx], with
            // no animation.
            if(CurrentImg == -1)
            {
                ActiveImg = 0;
                GetImage(idx);
            }
            else
            {
                DoubleAnimation currAnim = new DoubleAnimation();
                DoubleAnimation prevAnim = new DoubleAnimation();
                // Moving forward, the new picture enters from the right edge and the old one
                // leaves to the left; moving back mirrors this. Both distances use the ActualWidth
                // of ImageGroup, so the slide follows the current layout width.
                if (idx > CurrentImg)
                {
                    currAnim.From = ImageGroup.ActualWidth;
                    prevAnim.To = -ImageGroup.ActualWidth;
                }
                else
                {
                    currAnim.From = -ImageGroup.ActualWidth;
                    prevAnim.To = ImageGroup.ActualWidth;
                }
                currAnim.To = 0;
                prevAnim.From = 0;
                currAnim.Duration = new Duration(TimeSpan.FromSeconds(0.3));
                prevAnim.Duration = new Duration(TimeSpan.FromSeconds(0.3));

                int prevImage = this.ActiveImg;
                // Toggles between the two elements: 0 becomes 1 and 1 becomes 0. On the first move
                // GetImage(1) creates the second element from sImages[1], and its Source is then
                // replaced with the target URL.
                this.ActiveImg = (this.ActiveImg + 1) % 2;

                var prev = GetImage(prevImage);
                var curr = GetImage(this.ActiveImg);
                curr.Source = new BitmapImage(new Uri(sImages[idx]));

                prev.RenderTransform.BeginAnimation(TranslateTransform.XProperty, prevAnim);
                curr.RenderTransform.BeginAnimation(TranslateTransform.XProperty, currAnim);
                
            }

            this.CurrentImg = idx;
            
            // Arrows hide at the ends. With three URLs, index 0 shows only the right arrow and
            // index 2 shows only the left one.
            if(CurrentImg > 0)
            {
             left.Visibility = Visibility.Visible;
            }
            else
            {
                left.Visibility = Visibility.Hidden;
            }

            if (CurrentImg < (sImages.Count() - 1))
            {
                right.Visibility = Visibility.Visible;
            }
            else
            {
                right.Visibility = Visibility.Hidden;
            }
        }   
    }
}
