/*
 * Three radio buttons pick the current step of the batch tool: adding images, choosing actions and
 * output settings. Whenever one becomes checked, the control raises a PropertyChanged named
 * "Clicked" without saying which, so listeners read ActiveIndex to learn the step; setting
 * ActiveIndex checks a button and so raises the same event. The host sets the texts, column widths
 * and enabled states.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace WPFCommonCtrls.Batch
{
    /// <summary>
    /// Interaction logic for StepButtons.xaml
    /// </summary>
    public partial class StepButtons : UserControl, INotifyPropertyChanged
    {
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

        /// <summary>
        /// Ordered by grid column, not by XAML declaration order, so index 0 is addImages, 1 is
        /// batchActions and 2 is outputSettings.
        /// </summary>
        RadioButton[] stepButtons = new RadioButton[3];

        public StepButtons()
        {
            InitializeComponent();

            stepButtons[0] = addImages;
            stepButtons[1] = batchActions;
            stepButtons[2] = outputSettings;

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

        public void SetButtonTexts(String sTitle1, String sTitle2, String sTitle3)
        {
            addImages.Content = sTitle1;
            batchActions.Content = sTitle2;
            outputSettings.Content = sTitle3;
        }
        public void SetButtonWidths(String sWidth1, String sWidth2, String sWidth3)
        {
            double w=0;
            // A string that does not parse leaves that column at its star width; for example "120"
            // fixes the first column at 120 while "abc" changes nothing.
            if (double.TryParse(sWidth1, out w))
                grid.ColumnDefinitions[0].Width = new GridLength(w);
            if (double.TryParse(sWidth2, out w))
                grid.ColumnDefinitions[1].Width = new GridLength(w);
            if (double.TryParse(sWidth3, out w))
                grid.ColumnDefinitions[2].Width = new GridLength(w);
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
                int i = 0;
                // The buttons share one parent and so one group, which leaves at most one checked;
                // when none is, 0 is returned just as for the first step.
                for (i = 0; i < stepButtons.Count(); i ++ )
                {
                    if (stepButtons[i].IsChecked == true)
                        return i;
                }
                return 0;
            }
            set
            {
                // Setting a button that is already checked raises no Checked event; an index
                // outside 0 to 2 throws.
                stepButtons[value].IsChecked = true;
            }
        }
    }
}
