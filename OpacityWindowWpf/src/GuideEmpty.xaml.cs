/*
 * Builds a guide panel that lays one black Path, at the skin's opacity, over the whole control
 * area inside PanelEmpty, with no hole cut out. Only the constructor does work; it runs after
 * InitializeComponent so that the XAML-defined PanelEmpty and the control's Width and Height are
 * already set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Point = System.Windows.Point;

namespace OpacityWindowWpf
{
    /// <summary>
    /// Interaction logic for GuideEmpty.xaml
    /// </summary>
    public partial class GuideEmpty : UserControl, ISwitchable
    {
        private System.Windows.Shapes.Path PanelGridPath;

        public static int PunchHoleLocationX = 480;
        public static int PunchHoleLocationY = 145;
        public static int PunchHoleWidth = 217;
        public static int PunchHoleHeight = 350;
        public delegate void Next(int step);
        public event Next NextClicked;
        public delegate void Back();
        public event Back BackClicked;
        public delegate void HidePanel();
        public event HidePanel HideClicked;

        public GuideEmpty()
        {
            InitializeComponent();

            //CreateMask via code doesn't work due to mouse selection problem
            //Create rectangle with punching.
            PanelGridPath = new System.Windows.Shapes.Path();
            PanelGridPath.Name = "GridEmpty";
            PanelGridPath.Stroke = Brushes.Black;
            PanelGridPath.Fill = Brushes.Black;
            PanelGridPath.Opacity = Skin.Opacity;
            PanelGridPath.Margin = new Thickness(0);
            // Fill scales the geometry's bounds to the Path's Width and Height; the base rectangle
            // below has exactly those bounds, so the scale is one.
            PanelGridPath.Stretch = Stretch.Fill;
            PanelGridPath.Width = Width;
            PanelGridPath.Height = Height;

            // Only the full-size rectangle is used here, with no punch rectangle excluded, so the
            // entire area is dimmed.
            RectangleGeometry baseRectGeo = new RectangleGeometry(new System.Windows.Rect(0, 0, Width, Height));
            PanelGridPath.Data = baseRectGeo;

            PanelEmpty.Children.Add(PanelGridPath);
        }

        public void ForwardedObjectState(object state)
        {

        }
    }
}
