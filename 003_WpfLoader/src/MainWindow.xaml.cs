/*
 * Builds the window, adds a PhotoListView to its grid, keeps the window out of the taskbar and
 * from taking focus, then ends the process from the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WPFCommonCtrls.Batch;

namespace WpfLoader
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            PhotoListView photo_list_view = new PhotoListView();
           
            grid.Children.Add(photo_list_view);

            this.ShowInTaskbar = false;
            this.ShowActivated = false;

            // Ends the process with exit code 0 before the constructor returns.
            Environment.Exit(0);
        }
    }
}
