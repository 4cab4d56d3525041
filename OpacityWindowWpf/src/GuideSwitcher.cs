/*
 * Holds the shared guide colors and dimming opacity, plus a static navigator that guide controls
 * use to change pages.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace OpacityWindowWpf
{
    public static class Skin
    {
        public const double Opacity = 0.7;

        public static Color
            TextColor = Colors.White,
            TextColorStress = Color.FromRgb(49, 155, 214),
            TextBlockUserControlBlack = Color.FromRgb(17, 53, 107),
            TextBlockUserControlBlue = Color.FromRgb(49, 155, 214);
    }

    public static class Switcher
    {
        /// <summary>
        /// Must be assigned before either Switch overload is called, or the call throws
        /// NullReferenceException.
        /// </summary>
        public static GuideMainMenu PageSwitcher;

        public static void Switch(UserControl newPage)
        {
            PageSwitcher.Navigate(newPage);
        }

        public static void Switch(UserControl newPage, object state)
        {
            PageSwitcher.Navigate(newPage, state);
        }
    }
}
