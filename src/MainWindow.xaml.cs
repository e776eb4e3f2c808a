/*
 * Shows two pages in Frame1 and Frame2 and opens more pages in small owned tool windows when the
 * add buttons are clicked. Each page comes from the one shared ViewModel, and CreatePage registers
 * it so its named controls follow the shared state. Closing a tool window unregisters its page, so
 * the proxies stop driving a page that is gone.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MvvmTest {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {

        /// <summary>
        /// Created once in the constructor and shared by the frames and every tool window, so all
        /// pages show the same state.
        /// </summary>
        ViewModel viewModel ;

        public MainWindow() {
            InitializeComponent();

            viewModel = new ViewModel ();
            
            Frame1.Content = viewModel.CreatePage (typeof (Page1));
            Frame2.Content = viewModel.CreatePage (typeof (Page2));
        }

        void AddPage1_Click (object sender, RoutedEventArgs e) {
            AddPage (typeof (Page1));
        }
        void AddPage2_Click (object sender, RoutedEventArgs e) {
            AddPage (typeof (Page2));
        }

        /// <summary>
        /// The window is non-modal and owned by this window, so several extra pages can be open at
        /// once and stay above the main window.
        /// </summary>
        void AddPage (Type type) {
            Window window = new Window ();
            window.Title                   = "Add Page";
            window.Owner                   = this;
            window.WindowStartupLocation   = WindowStartupLocation . CenterOwner;
            window.WindowStyle             = WindowStyle. ToolWindow ;
            window.ShowInTaskbar           = false;
            window.ResizeMode              = ResizeMode.NoResize;
            window.SizeToContent           = SizeToContent.WidthAndHeight;

            window.Content                 = viewModel.CreatePage (type);
            window.Closed                 += Window_Closed;
            window.Show ();
        }

        /// <summary>
        /// The sender is a window built in AddPage, whose Content is the page from CreatePage;
        /// unregistering drops that page's proxy entries and detaches the Click and TextChanged
        /// handlers on its controls.
        /// </summary>
        void Window_Closed (object sender, EventArgs e) {
            Page page = (sender as Window).Content as Page;
            
            viewModel.Unregister (page);
        }

    }
}
