/*
 * Presents three numbered step buttons and reports which one is selected. The constructor stores
 * the buttons in a fixed order, and that order defines the step index used by ActiveIndex.
 * Whenever any button becomes checked, a PropertyChanged notification named "Clicked" is raised,
 * and listeners can then read ActiveIndex. The public setters change button captions, grid column
 * widths and enabled state independently.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WPFCommonCtrls.Batch
{
    /// <summary>
    /// Interaction logic for StepButtons.xaml
    /// </summary>
    public partial class StepButtons : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Index order is 0 addImages, 1 batchActions, 2 outputSettings; ActiveIndex reads and
        /// writes through this mapping.
        /// </summary>
        private RadioButton[] stepButtons = new RadioButton[3];

        public StepButtons()
        {
            // Must run before filling the array, because the named buttons exist only after the
            // markup loads.
            InitializeComponent();
            stepButtons[0] = addImages;
            stepButtons[1] = batchActions;
            stepButtons[2] = outputSettings;

            // All three handlers raise the same "Clicked" name, so listeners learn that the
            // selection changed, not which button changed it.
            addImages.Checked += new RoutedEventHandler(addImages_Checked);
            batchActions.Checked += new RoutedEventHandler(batchActions_Checked);
            outputSettings.Checked += new RoutedEventHandler(outputSettings_Checked);
        }

        void outputSettings_Checked(object sender, RoutedEventArgs e)
        {
            OnPropertyChanged("Clicked");
        }

        void batchActions_Checked(object sender, RoutedEventArgs e)
        {
            OnPropertyChanged("Clicked");
        }

        void addImages_Checked(object sender, RoutedEventArgs e)
        {
            OnPropertyChanged("Clicked");
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string sName)
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(sName));
        }
        #endregion

        public void SetButtonTexts(string sTitle1, string sTitle2, string sTitle3)
        {
            addImages.Content = sTitle1;
            batchActions.Content = sTitle2;
            outputSettings.Content = sTitle3;
        }

        /// <summary>
        /// Each width is parsed separately with the current culture; an unparseable value leaves
        /// its column unchanged. For example, "120", "x", "80" sets only columns 0 and 2.
        /// </summary>
        public void SetButtonWidths(string sWidth1, string sWidth2, string sWidth3)
        {
            double dValue = 0;

            if (Double.TryParse(sWidth1, out dValue))
            {
                this.grid.ColumnDefinitions[0].Width = new GridLength(dValue);
            }

            if (Double.TryParse(sWidth2, out dValue))
            {
                this.grid.ColumnDefinitions[1].Width = new GridLength(dValue);
            }

            if (Double.TryParse(sWidth3, out dValue))
            {
                this.grid.ColumnDefinitions[2].Width = new GridLength(dValue);
            }
        }

        public void EnableButtons(bool bEnable1, bool bEnable2, bool bEnable3)
        {
            addImages.IsEnabled = bEnable1;
            batchActions.IsEnabled = bEnable2;
            outputSettings.IsEnabled = bEnable3;
        }


        public int ActiveIndex
        {
            get
            {
                for (int i = 0; i < stepButtons.Count(); i++)
                {
                    // IsChecked is nullable, so comparing with true treats null and false alike.
                    if (stepButtons[i].IsChecked == true)
                        return i;
                }

                // Also returned when nothing is checked, so that case cannot be told apart from
                // the first step being checked.
                return 0;
            }

            set
            {
                // Values outside 0 to 2 throw IndexOutOfRangeException.
                stepButtons[value].IsChecked = true;
            }
        }

    }
}
