/*
 * Switches the app between a light and a dark palette at run time by replacing brushes under fixed
 * keys in the application-wide resource dictionary. ToggleTheme flips IsDark first and then writes
 * the brush set for the new value, so reading IsDark afterward tells which palette is showing.
 */
using System.Windows;
using System.Windows.Media;

namespace DriverPulseNative
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Starts false, matching the light brush set; only ToggleTheme changes it.
        /// </summary>
        public static bool IsDark { get; private set; } = false;

        public static void ToggleTheme()
        {
            IsDark = !IsDark;
            // New brush objects are stored under the keys rather than existing ones being edited,
            // so only elements that look these keys up dynamically pick up the change.
            ResourceDictionary res = Application.Current.Resources;
            if (IsDark)
            {
                res["PrimaryLightBrush"] = new SolidColorBrush(Color.FromRgb(0x1A, 0x2B, 0x4C));
                res["BgPageBrush"] = new SolidColorBrush(Color.FromRgb(0x0B, 0x0F, 0x19));
                res["BgSurfaceBrush"] = new SolidColorBrush(Color.FromRgb(0x11, 0x18, 0x27));
                res["BgSubtleBrush"] = new SolidColorBrush(Color.FromRgb(0x1E, 0x29, 0x3B));
                res["TextMainBrush"] = new SolidColorBrush(Color.FromRgb(0xF9, 0xFA, 0xFB));
                res["TextMutedBrush"] = new SolidColorBrush(Color.FromRgb(0x9C, 0xA3, 0xAF));
                res["BorderBrush"] = new SolidColorBrush(Color.FromRgb(0x26, 0x30, 0x41));
                // The two status brushes in dark mode carry alpha values of 0x1E and 0x3C out of
                // 0xFF, so the surface shows through them, while the light branch uses opaque
                // colors.
                res["StatusBgBrush"] = new SolidColorBrush(Color.FromArgb(0x1E, 0x22, 0xC5, 0x5E));
                res["StatusBorderBrush"] = new SolidColorBrush(Color.FromArgb(0x3C, 0x22, 0xC5, 0x5E));
            }
            else
            {
                res["PrimaryLightBrush"] = new SolidColorBrush(Color.FromRgb(0xE6, 0xEC, 0xF5));
                res["BgPageBrush"] = new SolidColorBrush(Color.FromRgb(0xF4, 0xF7, 0xFB));
                res["BgSurfaceBrush"] = new SolidColorBrush(Color.FromRgb(0xFF, 0xFF, 0xFF));
                res["BgSubtleBrush"] = new SolidColorBrush(Color.FromRgb(0xEE, 0xF2, 0xF7));
                res["TextMainBrush"] = new SolidColorBrush(Color.FromRgb(0x0F, 0x17, 0x2A));
                res["TextMutedBrush"] = new SolidColorBrush(Color.FromRgb(0x64, 0x74, 0x8B));
                res["BorderBrush"] = new SolidColorBrush(Color.FromRgb(0xE2, 0xE8, 0xF0));
                res["StatusBgBrush"] = new SolidColorBrush(Color.FromRgb(0xF0, 0xFD, 0xF4));
                res["StatusBorderBrush"] = new SolidColorBrush(Color.FromRgb(0xBB, 0xF7, 0xD0));
            }
        }
    }
}
