/*
 * Builds one step of an on-screen guide. It dims the whole control with a black overlay that has a
 * rectangular hole cut in it, and draws a dashed white rectangle around that hole. The hole's
 * position and size come from the static punch-hole fields, which the constructor reads, so
 * callers must set them before creating the control. With their default of zero, the hole and its
 * outline have no size. The mouse handlers only raise NextClicked, HideClicked or BackClicked with
 * a step number and leave the navigation to the subscriber.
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
    public partial class GuideDarkWebEmailResult : UserControl, ISwitchable
    {
        /// <summary>
        /// The overlay shape: the control's full area minus the punch hole, filled black at the
        /// skin opacity.
        /// </summary>
        private readonly Path PanelGridPath;

        public GuideDarkWebEmailResult()
        {
            InitializeComponent();

            TextBlockText.Text = Strings.IfBreachesAreIdentifiedChangeYourPasswordToAValueThatYouHaveNotUsedInThePast;
            TextBlockNext.Text = Strings.ScreenTracking_MoveNext_Finish;

            // The chained assignment gives both text blocks the same brush instance.
            TextBlockText.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);

            #region Control Navigation

            // The dashed outline's host is added to the panel first; the reversal below moves it
            // after the overlay.
            var visual = CreateDrawingVisualRectangle();
            var hostVisual = new VisualHost
            {
                Visual = visual
            };
            PanelDarkWeb.Children.Add(hostVisual);

            #endregion

            #region Control Navigation Part2

            PanelGridPath = new Path
            {
                Name = "GridWeb",
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Opacity = Skin.Opacity,
                Margin = new Thickness(0),
                Stretch = Stretch.Fill
            };

            // Uses the control's own Width and Height as they stand after InitializeComponent, so
            // the overlay matches whatever size the markup gives.
            PanelGridPath.Width = Width;
            PanelGridPath.Height = Height;

            var squareGeometry = new RectangleGeometry(new Rect(0, 0, Width, Height));

            // Exclude subtracts this rectangle from the full area. An 800x600 area with a hole at
            // 100,50 sized 200x40 stays dark everywhere except x 100..300, y 50..90.
            var circleGeometry = new RectangleGeometry(new Rect(PunchHoleLocationX, PunchHoleLocationY, PunchHoleWidth, PunchHoleHeight));
            var combinedGeometry = Geometry.Combine(squareGeometry, circleGeometry, GeometryCombineMode.Exclude, null);

            PanelGridPath.Data = combinedGeometry;

            PanelDarkWeb.Children.Add(PanelGridPath);

            // this hack is required to move layer behind visual host
            List<UIElement> l = new List<UIElement>();

            foreach (UIElement ui in PanelDarkWeb.Children)
            {
                l.Add(ui);
            }
            // Later children of a panel draw on top, so turning [host, path] into [path, host]
            // puts the dashed outline above the dark overlay. Any children that were already in
            // the panel are reversed too.
            l.Reverse();

            PanelDarkWeb.Children.Clear();

            foreach (UIElement ui in l)
            {
                PanelDarkWeb.Children.Add(ui);
            }

            #endregion

        }

        /// <summary>
        /// ArrowRight_MouseDown always raises this with 1.
        /// </summary>
        public event Next NextClicked;
        public delegate void Next(int step);
        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            NextClicked?.Invoke(1);
        }

        public event Back BackClicked;
        public delegate void Back(int step);
        public event HidePanel HideClicked;
        public delegate void HidePanel();
        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        /// <summary>
        /// These are shared by every instance and read only while a control is being built, so
        /// changing them later does not move an existing hole.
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
            // A white pen, 1.5 wide and dashed. The transparent fill keeps the hole see-through,
            // so only the border shows.
            var pen = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), penWidth);
            pen.DashStyle = DashStyles.Dash;
            var rect = new Rect(new Point(PunchHoleLocationX, PunchHoleLocationY), new Size(PunchHoleWidth, PunchHoleHeight));
            // Create a rectangle and draw it in the DrawingContext.
            drawingContext.DrawRectangle(Brushes.Transparent, pen, rect);

            // Persist the drawing content.
            drawingContext.Close();

            return drawingVisual;
        }

        /// <summary>
        /// Required by ISwitchable; the state passed in is not kept.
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
                    // A Tag of "2" becomes 2. A Tag such as "x" throws, the exception is caught,
                    // and step stays 0, so BackClicked still fires with 0.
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
