/*
 * Collects one system snapshot when the window is built and binds it as the data context. Once the
 * window has first rendered, it looks for an outdated driver and may show an alert, then an update
 * window, both modal. The printer buttons refresh that snapshot's printer list in place, and the
 * grid is told to redraw it.
 */
using System.Linq;
using System.Windows;

namespace DriverPulseNative
{
    public partial class MainWindow : Window
    {
        private readonly SystemSnapshot _snapshot;

        public MainWindow()
        {
            InitializeComponent();
            // This is the only collect; later printer refreshes write into this same snapshot's
            // Printers list, so the bindings keep pointing at live data.
            _snapshot = SystemInfoCollector.Collect();
            DataContext = _snapshot;

            // Deferred to ContentRendered so the main window is already on screen when it owns the
            // modal dialogs.
            this.ContentRendered += (s, e) => CheckDrivers();
        }

        private void CheckDrivers()
        {
            // Only the first outdated driver is passed on; with none there is no alert at all.
            DriverItem outdated = _snapshot.InstalledDrivers.FirstOrDefault(d => d.IsOutdated);
            if (outdated == null) return;

            DriverErrorWindow alert = new DriverErrorWindow { Owner = this };
            alert.ShowDialog();
            // The update window opens only if the alert, once closed, reports that Fix Now was
            // chosen.
            if (alert.FixNowClicked)
            {
                new DriverUpdateWindow(outdated.DeviceName) { Owner = this }.ShowDialog();
            }
        }

        private void ThemeBtn_Click(object sender, RoutedEventArgs e)
        {
            App.ToggleTheme();
        }

        private void RefreshPrintersBtn_Click(object sender, RoutedEventArgs e)
        {
            SystemInfoCollector.CollectPrinters(_snapshot.Printers);
            // The list object stays the same, so the grid is asked to re-read its items to show
            // the changed entries.
            PrintersGrid.Items.Refresh();
        }

        private void SetDefaultBtn_Click(object sender, RoutedEventArgs e)
        {
            PrinterItem selected = PrintersGrid.SelectedItem as PrinterItem;
            // With nothing selected a null name is passed, which returns false and leads to the
            // warning.
            if (SystemInfoCollector.SetDefaultPrinter(selected?.Name))
                RefreshPrintersBtn_Click(sender, e);
            else
                MessageBox.Show(this, "The printer could not be made the default.", "DriverPulse",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
