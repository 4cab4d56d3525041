/*
 * Shows another guide step that darkens the whole control except a tall rectangular hole and
 * outlines that hole with a dashed white border. The constructor sets the localized texts and adds
 * the outline visual and then the mask Path to PanelStatus3Rd. It then reverses the children so
 * the outline ends up above the mask. The mask and the outline both read the static hole values,
 * so changing those values moves both together. Clicks on the arrows, the close image and the dot
 * images raise NextClicked, BackClicked or HideClicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System;
using Point = System.Windows.Point;

namespace OpacityWindowWpf
{
    /// <summary>
    /// Interaction logic for GuideStatus3Rd.xaml
    /// </summary>
    public partial class GuideStatus3Rd : UserControl, ISwitchable
    {
        private readonly System.Windows.Shapes.Path PanelGridPath;

        /// <summary>
        /// With these values the hole covers x 820 to 1110 and y 117 to 606.
        /// </summary>
        public static int PunchHoleLocationX = 480 + 340;
        public static int PunchHoleLocationY = 117;
        public static int PunchHoleWidth = 290;
        public static int PunchHoleHeight = 489;
        
        public delegate void Next(int step);
        public event Next NextClicked;
        public delegate void Back(int step);
        public event Back BackClicked;
        public delegate void HidePanel();
        public event HidePanel HideClicked;

        public GuideStatus3Rd()
        {
            InitializeComponent();

            TextBlockText.Text = Translation.Strings.NavigationMenu;
            TextBlockNext.Text = Translation.Strings.ScreenTracking_ScreenTracking_Next;
            TextBlockBack.Text = Translation.Strings.TxtGoBack;

            // All three text blocks share a single brush built from the skin's text color.
            TextBlockText.Foreground = TextBlockNext.Foreground = TextBlockBack.Foreground = new SolidColorBrush(Skin.TextColor);

            DrawingVisual myDrawingVisual = CreateDrawingVisualRectangle();
            // The outline is the first child here; the reordering at the end of the constructor
            // makes it the last child so it paints over the mask.
            PanelStatus3Rd.Children.Add(new VisualHost { Visual = myDrawingVisual });

            //create mask - method called InitializeComponent is defined in this class via partial keyword
            //and it can be extend with another piece of code. (only this method)
            //CreateMask via code doesn't work due to mouse selection problem
            //Create rectangle with punching.
            PanelGridPath = new System.Windows.Shapes.Path();
            PanelGridPath.Name = "GridMainStatus3";

            PanelGridPath.Stroke = Brushes.Black;
            PanelGridPath.Fill = Brushes.Black;
            PanelGridPath.Opacity = Skin.Opacity;
            PanelGridPath.Margin = new Thickness(0);
            PanelGridPath.Stretch = Stretch.Fill;

            // Width and Height are read after InitializeComponent, so the sizes set in XAML drive
            // both the Path and its base rectangle.
            PanelGridPath.Width = Width;
            PanelGridPath.Height = Height;

            RectangleGeometry baseRectGeo = new RectangleGeometry(new System.Windows.Rect(0, 0, Width, Height));
            RectangleGeometry punchRectGeo = new RectangleGeometry(new System.Windows.Rect(PunchHoleLocationX, PunchHoleLocationY, PunchHoleWidth, PunchHoleHeight));
            // Exclude keeps the base area minus the punch rectangle, so the darkened frame leaves
            // the hole clear.
            Geometry g = Geometry.Combine(baseRectGeo, punchRectGeo, GeometryCombineMode.Exclude, null);
            PanelGridPath.Data = g;

            PanelStatus3Rd.Children.Add(PanelGridPath);

            //keep in mind drawing visual has to be the after the path otherwise it will have black background over visual!!!!
            //Fix z-order
            List<UIElement> panelContent = new List<UIElement>();

            // The children are snapshotted because the collection is cleared before they are
            // re-added.
            foreach (UIElement item in PanelStatus3Rd.Children)
            {
                panelContent.Add(item);
            }
            // The reversal turns [outline, mask] into [mask, outline], so the mask is drawn first.
            panelContent.Reverse();

            //it would not work by just reverse order because element need to be removed first.
            //http://stackoverflow.com/questions/15261599/panel-z-index-and-children-order
            PanelStatus3Rd.Children.Clear();
            foreach (UIElement item in panelContent)
            {
                PanelStatus3Rd.Children.Add(item);
            }
        }

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            NextClicked?.Invoke(1);
        }

        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Back sends -1 as a relative step, whereas a dot click passes its own Tag value
            // through the same event.
            BackClicked?.Invoke(-1);
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        #region DrawingVisual
        //instead of Rectangle - no overhead
        //http://stackoverflow.com/questions/2176934/creating-a-transparent-window-in-wpf
        private DrawingVisual CreateDrawingVisualRectangle()
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext dc = drawingVisual.RenderOpen();

            Pen myPen = new System.Windows.Media.Pen(new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255)), 1.5);
            myPen.DashStyle = DashStyles.Dash;
            // The rectangle uses the same static values as the punch hole, so the dashed border
            // traces the hole's edge.
            System.Windows.Rect rect = new System.Windows.Rect(new Point(PunchHoleLocationX, PunchHoleLocationY), new System.Windows.Size(PunchHoleWidth, PunchHoleHeight));
            dc.DrawRectangle(Brushes.Transparent, myPen, rect);
            // Closing the context commits the drawn content to the DrawingVisual.
            dc.Close();
            return drawingVisual;
        }
        #endregion

        public void ForwardedObjectState(object state)
        {

        }

        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;
            if (img?.Tag != null)
            {
                object o = img.Tag;
                int step = 0;
                try
                {
                    // For example, a Tag of "3" gives 3. A value that fails to convert leaves step
                    // at 0, and that 0 is still sent through BackClicked.
                    step = Convert.ToInt32(o);
                }
                catch (Exception ex)
                {
                }
                BackClicked?.Invoke(step);
            }
        }
    }
}
