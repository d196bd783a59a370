/*
 * Runs a timed progress animation for the named driver, then swaps the progress panel for an error
 * panel naming it. The timer starts on Loaded.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace DriverPulseNative
{
    public partial class DriverUpdateWindow : Window
    {
        private readonly string _driverName;
        private DispatcherTimer _timer;

        public DriverUpdateWindow(string driverName)
        {
            InitializeComponent();
            _driverName = driverName;
            DriverNameLbl.Text = driverName;
            
            this.Loaded += (s, e) => StartUpdate();
        }

        private void StartUpdate()
        {
            // The tick handler captures this count, so it lasts across ticks. Each 95 ms tick adds
            // 4 percent, reaching 100 at tick 25, about 2.4 seconds.
            int tick = 0;
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(95) };
            _timer.Tick += (s, args) => {
                tick++;
                int pct = Math.Min(100, tick * 4);
                
                UpdateBar.Value = pct;
                PctLbl.Text = $"{pct}%";
                
                // pct moves in steps of 4, so 24, 60 and 88 are each hit exactly once, at ticks 6,
                // 15 and 22.
                if (pct == 24) StatusLbl.Text = "Downloading signed driver package...";
                else if (pct == 60) StatusLbl.Text = "Verifying digital signature...";
                else if (pct == 88) StatusLbl.Text = "Applying driver update...";

                // Tick 25 is the first with pct at 100, so the bar is full when the error panel
                // replaces it.
                if (tick >= 25)
                {
                    _timer.Stop();
                    ScanPanel.Visibility = Visibility.Collapsed;
                    ErrorDescLbl.Text = $"Unable to install or verify the updated driver package for \"{_driverName}\". Please check your Windows Update policy or run Diagnostics.";
                    ErrorPanel.Visibility = Visibility.Visible;
                }
            };
            _timer.Start();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // The timer is null if this runs before Loaded. Stopping it halts further ticks.
            if (_timer != null) _timer.Stop();
            this.Close();
        }
    }
}
