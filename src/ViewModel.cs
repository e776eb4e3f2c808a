/*
 * Holds a running or stopped state and pushes it onto every registered page through proxies named
 * after the pages' controls. The proxies are built in the constructor before any page exists,
 * because registration only reaches proxies that already exist. CreatePage builds and registers a
 * page; from the second page on, Synchronize replays the current state so all pages match. A
 * one-second timer flashes the Stop border while running.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Threading;

namespace MvvmTest {
// Define the ViewModel object.
    class ViewModel {
        ProxyButton        btnStart, btnStop;
        ProxyBorder        bdrStop;
        ProxyTextBlock     tbStatus;
        ProxyProgressBar   pbWorking;
        ProxyTextBox       tbCommand;
        ProxyBrush         brushHighlight, brushNormal;
        
        /// <summary>
        /// Until Running is assigned, no state is pushed, so the first page keeps its XAML values.
        /// </summary>
        bool running = false;

        public ViewModel () {
            btnStart  = new ProxyButton       ("btnStart");
            btnStart.Click += btnStart_Click ;
            btnStop   = new ProxyButton       ("btnStop") ;
            btnStop.Click += btnStop_Click ;
            bdrStop   = new ProxyBorder       ("bdrStop");
            tbStatus  = new ProxyTextBlock    ("tbStatus" );
            pbWorking = new ProxyProgressBar  ("pbWorking");
            tbCommand = new ProxyTextBox      ("tbCommand");
            
            // Pages without these resources get MistyRose for the highlight and Transparent for
            // normal.
            brushHighlight = new ProxyBrush   ("brushHighlight", Brushes.MistyRose);
                brushNormal    = new ProxyBrush ("brushNormal");

            // A DispatcherTimer raises Tick on the UI thread, so the tick handler can set control
            // properties directly.
            FlashTimer = new DispatcherTimer ();
            FlashTimer.Tick += FlashTimer_Tick ;
            FlashTimer.Interval = TimeSpan.FromMilliseconds (1000);
            FlashTimer.Start ();
        }

        /// <summary>
        /// Returns null for any type that does not derive from Page; Activator needs a public
        /// parameterless constructor.
        /// </summary>
        public Page CreatePage (Type type) {
            if (!type.IsSubclassOf (typeof (Page)))
                return null;

            Page page = (Page) Activator.CreateInstance (type);
                Register (page);
                return page;
        }

        public void Register (Page page) {
            ProxyFrameworkElement.Register (page);
                    ProxyBrush         .Register (page);
            // MainWindow registers Page1 (count 1, no sync), then Page2 (count 2), and this pushes
            // the Stopped state to both.
            if (ProxyFrameworkElement.RegisteredPageCount > 1)
                Synchronize ();
        }

        public void Unregister (Page page) {
            ProxyFrameworkElement.Unregister (page);
                    ProxyBrush         .Unregister (page);
        }

        /// <summary>
        /// Assigning each property to itself reruns its setter, which writes the value to every
        /// stored control. The text read comes from the earliest page, and a focused box is left
        /// alone.
        /// </summary>
        public void Synchronize () {
            Running   = Running;
            tbCommand.Text = tbCommand.Text;
        }

        public bool Running {
            get { return running; }
            // Every property is written on each assignment, not just the changed ones, which
            // Synchronize relies on. Only the stopped branch resets the border; while running, the
            // timer drives it.
            set {
                running = value;
                if (running) {
                    tbStatus.Text = "Started";

                    pbWorking.IsIndeterminate = true;

                    btnStart.IsEnabled = false;
                    btnStart.SetLabel ("Start");
                    
                    btnStop.IsEnabled = true;
                    btnStop.SetLabel ("STOP", "HALT!");
                    
                    tbCommand.Visibility = Visibility.Visible;
                }
                else {
                    tbStatus.Text = "Stopped";

                    pbWorking.IsIndeterminate = false;

                    btnStart.IsEnabled = true;
                    btnStart.SetLabel ("START");
                    
                    btnStop.IsEnabled = false;
                    btnStop.SetLabel ("Stop", "Halt");
                    
                    bdrStop.Background = brushNormal;

                    tbCommand.Visibility = Visibility.Hidden;
                }
            }
        }


        void btnStart_Click (object sender, RoutedEventArgs e) {
            Running = true;
        }

        void btnStop_Click (object sender, RoutedEventArgs e) {
            Running = false;
        }

        DispatcherTimer FlashTimer;
        bool highlighted = false;

        /// <summary>
        /// Toggles only while running. highlighted survives a stop, so the next start may begin on
        /// either brush.
        /// </summary>
        void FlashTimer_Tick (object sender, EventArgs e) {
            if (Running) {
                highlighted = !highlighted;
                bdrStop.Background = highlighted ? brushHighlight : brushNormal;
            }
        }
    }
}
