/*
 * Shows a guide step that darkens the control with a black overlay at the skin opacity and cuts an
 * elliptical hole in it, outlined by a dashed white ellipse. The static punch-hole fields give the
 * ellipse's centre and its two radii. They are read in the constructor, so they must be set before
 * the control is created. After the outline and overlay are added, the panel's children are
 * reversed so the outline draws above the dark layer. Mouse handlers raise NextClicked with 1,
 * BackClicked with -1 or with a step from an image's Tag, HideClicked, and SupportClicked carrying
 * this control.
 */
using System;
using OpacityWindowWpf.Translation;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace OpacityWindowWpf
{
    public partial class GuideDarkWebSupport : UserControl, ISwitchable
    {
        /// <summary>
        /// The dark layer: the control's full area with the elliptical hole removed.
        /// </summary>
        private readonly Path PanelGridPath;

        public GuideDarkWebSupport()
        {
            InitializeComponent();

            TextBlockText.Text = Strings.UserGuide_SetScreenContent_For_more_information_and_instructions_in_our_Support_Center__;
            TextBlockNext.Text = Strings.ScreenTracking_MoveNext_Finish;
            TextBlockBack.Text = Strings.TxtGoBack;
            TextBlockClickHere.Text = Strings.UserGuide_SetScreenContent_click_here_;
            TextBlockText1.Text = Strings.EachScreenWillHaveThisHelpIconWithAdditionalInformation;

            // The chained assignment shares one brush among four text blocks; only the click-here
            // text gets the stress colour.
            TextBlockText1.Foreground = TextBlockText.Foreground = TextBlockBack.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);
            TextBlockClickHere.Foreground = new SolidColorBrush(Skin.TextColorStress);

            #region Control Navigation

            // The outline's host is added first and ends up last after the reversal below.
            var visual = CreateDrawingVisualRectangle();
            var hostVisual = new VisualHost
            {
                Visual = visual
            };
            PanelDarkWebSupport.Children.Add(hostVisual);


            #endregion

            #region Control Navigation Part2

            // This sets the Name of the control itself, not of the path below.
            Name = "SupportDarkWeb";

            PanelGridPath = new Path
            {
                Name = "GridDArkWebSupport",
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Opacity = Skin.Opacity,
                Margin = new Thickness(0),
                Stretch = Stretch.Fill
            };

            // The control's size after InitializeComponent decides how large the overlay is.
            PanelGridPath.Width = Width;
            PanelGridPath.Height = Height;

            var squareGeometry = new RectangleGeometry(new Rect(0, 0, Width, Height));

            // EllipseGeometry takes a centre and radii, not a corner and size. X=100, Y=50,
            // Width=20, Height=10 gives a hole spanning x 80..120 and y 40..60.
            var circleGeometry = new EllipseGeometry(new Point(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth, PunchHoleHeight);
            var combinedGeometry = Geometry.Combine(squareGeometry, circleGeometry, GeometryCombineMode.Exclude, null);

            PanelGridPath.Data = combinedGeometry;

            PanelDarkWebSupport.Children.Add(PanelGridPath);

            // this hack is required to move layer behind visual host
            List<UIElement> l = new List<UIElement>();

            foreach (UIElement ui in PanelDarkWebSupport.Children)
            {
                l.Add(ui);
            }
            // Later panel children draw on top, so [host, path] becomes [path, host] and the
            // dashed ellipse shows over the overlay. Any children already in the panel are
            // reversed as well.
            l.Reverse();

            PanelDarkWebSupport.Children.Clear();

            foreach (UIElement ui in l)
            {
                PanelDarkWebSupport.Children.Add(ui);
            }

            #endregion

        }

        public event Next NextClicked;
        public delegate void Next(int step);
        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Always one step forward.
            NextClicked?.Invoke(1);
        }

        public event Back BackClicked;
        public delegate void Back(int step);
        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A fixed -1, unlike ImageDot_MouseDown, which sends the value taken from the image's
            // Tag.
            BackClicked?.Invoke(-1);
        }

        public event HidePanel HideClicked;
        public delegate void HidePanel();

        /// <summary>
        /// OnSupportClicked raises this with the control itself, so a subscriber can tell which
        /// screen sent it.
        /// </summary>
        public event Support SupportClicked;
        public delegate void Support(UserControl userControl);

        /// <summary>
        /// The centre and radii of the hole, shared by every instance; their default of zero leaves
        /// no visible hole.
        /// </summary>
        public static int PunchHoleLocationX;
        public static int PunchHoleLocationY;
        public static int PunchHoleWidth;
        public static int PunchHoleHeight;

        private DrawingVisual CreateDrawingVisualRectangle()
        {
            var drawingVisual = new DrawingVisual();

            // Retrieve the DrawingContext in order to create new drawing content.
            var drawingContext = drawingVisual.RenderOpen();

            const double penWidth = 1.5;
            var pen = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), penWidth);
            pen.DashStyle = DashStyles.Dash;

            var myGeometryGroup = new GeometryGroup();
            // Built from the same static values as the cut-out, so the dashed outline follows the
            // hole's edge.
            var myEllipseGeometry = new EllipseGeometry(new Point(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth, PunchHoleHeight);
            myGeometryGroup.FillRule = FillRule.Nonzero;
            myGeometryGroup.Children.Add(myEllipseGeometry);
            // The transparent fill leaves the hole clear, and only the dashed border is painted.
            drawingContext.DrawGeometry(Brushes.Transparent, pen, myGeometryGroup);

            // Persist the drawing content.
            drawingContext.Close();

            return drawingVisual;
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }
        private void OnSupportClicked(object sender, MouseButtonEventArgs e)
        {
            SupportClicked?.Invoke(this);
        }
        /// <summary>
        /// Required by ISwitchable; the state is not used here.
        /// </summary>
        public void ForwardedObjectState(object state)
        {
        }

        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var image = (Image)sender;
            if (image?.Tag != null)
            {
                var tag = image.Tag;
                var step = 0;
                try
                {
                    // A Tag of "2" becomes 2. A Tag that cannot convert throws, the exception is
                    // caught, and BackClicked still fires with 0.
                    step = Convert.ToInt32(tag);
                }
                catch (Exception)
                {
                    // ignored
                }
                BackClicked?.Invoke(step);
            }
        }
    }
}
