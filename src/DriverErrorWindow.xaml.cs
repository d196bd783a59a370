/*
 * Records which of its two buttons closed the window, so the caller can read FixNowClicked
 * afterward.
 */
using System.Windows;
using System.Windows.Controls;

namespace DriverPulseNative
{
    public partial class DriverErrorWindow : Window
    {
        /// <summary>
        /// Stays false unless the fix-now button closed the window.
        /// </summary>
        public bool FixNowClicked { get; private set; } = false;

        public DriverErrorWindow()
        {
            InitializeComponent();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            FixNowClicked = false;
            this.Close();
        }

        private void FixNowBtn_Click(object sender, RoutedEventArgs e)
        {
            FixNowClicked = true;
            this.Close();
        }
    }
}
