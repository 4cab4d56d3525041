/*
 * Shows a further guide step that dims the control with a black layer, leaves a rectangular hole
 * outlined by a white dashed frame, and shows a two-line localized message with Next and Back
 * labels. The constructor reads this class's own static Punch fields once to place the hole and
 * the frame, so callers must assign them first. User clicks are turned into the NextClicked,
 * BackClicked and HideClicked events and are handled by the page's host.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf
{
    public partial class GuideVpn3Rd : ISwitchable
    {
        public GuideVpn3Rd()
        {
            InitializeComponent();

            // Clearing removes any inlines loaded from markup, so the message consists of exactly
            // the two strings with a line break between them.
            TextBlockText.Inlines.Clear();
            this.TextBlockText.Inlines.Add(new Run(Strings.ToTerminateVPNConnection));
            this.TextBlockText.Inlines.Add(new Run(Environment.NewLine));
            this.TextBlockText.Inlines.Add(new Run(Strings.ClickDisconnect));

            TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;
            TextBlockBack.Text = Strings.TxtGoBack;
            TextBlockText.Foreground = TextBlockNext.Foreground = TextBlockBack.Foreground = new SolidColorBrush(Skin.TextColor);

            // The dashed frame is added ahead of the overlay; the reversal at the end puts the
            // overlay underneath it.
            var rectangle = CreateDrawingVisualRectangle();
            PanelVpn.Children.Add(new VisualHost { Visual = rectangle });

            // Width and Height are read here after InitializeComponent and are not tracked
            // afterwards. Because the geometry spans 0,0 to Width,Height, Stretch.Fill maps it at
            // scale 1, keeping the cut-out aligned with the frame.
            PanelGridPath = new Path
            {
                Name = "GridVpn",
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Opacity = Skin.Opacity,
                Margin = new Thickness(0),
                Stretch = Stretch.Fill,
                Width = Width,
                Height = Height,
            };

            var rectanglePathBorder = new RectangleGeometry(new Rect(0, 0, Width, Height));
            var rectanglePathInside = new RectangleGeometry(new Rect(PunchLocationX, PunchLocationY, PunchWidth, PunchHeight));
            // Exclude subtracts the punch area from the whole control. A 900 by 500 control with
            // punch 700,10,150,35 stays dark everywhere but x 700 to 850 and y 10 to 45.
            var geometryPath = Geometry.Combine(rectanglePathBorder, rectanglePathInside, GeometryCombineMode.Exclude, null);
            PanelGridPath.Data = geometryPath;
            PanelVpn.Children.Add(this.PanelGridPath);

            // Children added later paint on top at equal ZIndex. Reversing the collection leaves
            // the overlay at the bottom and the frame above it.
            var renderingOrder = new List<UIElement>();
            foreach (UIElement item in PanelVpn.Children)
            {
                renderingOrder.Add(item);
            }
            renderingOrder.Reverse();
            PanelVpn.Children.Clear();
            foreach (UIElement item in renderingOrder)
            {
                PanelVpn.Children.Add(item);
            }
        }

        /// <summary>
        /// These are static and shared by all GuideVpn3Rd instances. Zero width or height means
        /// nothing is cut out.
        /// </summary>
        public static int PunchLocationX;
        public static int PunchLocationY;
        public static int PunchWidth;
        public static int PunchHeight;

        public delegate void Next(int step);
        public event Next NextClicked;

        public delegate void Back(int step);
        public event Back BackClicked;

        public delegate void HidePanel();
        public event HidePanel HideClicked;
        private Path PanelGridPath;

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            NextClicked?.Invoke(1);
        }

        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            BackClicked?.Invoke(-1);
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        private DrawingVisual CreateDrawingVisualRectangle()
        {
            var drawingVisual = new DrawingVisual();

            var drawingContext = drawingVisual.RenderOpen();

            var pen = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), 1.5) {DashStyle = DashStyles.Dash};
            var rect = new Rect(new Point(PunchLocationX, PunchLocationY), new Size(PunchWidth, PunchHeight));
            drawingContext.DrawRectangle(Brushes.Transparent, pen, rect);

            // Closing commits the dashed rectangle. The transparent fill lets the content under
            // the hole show through.
            drawingContext.Close();

            return drawingVisual;
        }

        /// <summary>
        /// Accepts any state and ignores it.
        /// </summary>
        public void ForwardedObjectState(object state)
        {
        }

        /// <summary>
        /// Passes the image's Tag, converted to int, to BackClicked. Tag 1 gives 1, an
        /// unconvertible Tag logs the exception and gives 0, and a null Tag raises no event.
        /// </summary>
        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var dot = (Image)sender;

            if (dot?.Tag != null)
            {
                var objTag = dot.Tag;

                int tag = 0;
                try
                {
                    tag = Convert.ToInt32(objTag);
                }
                catch (Exception exception)
                {
                    Debug.WriteLine("Exception when converting tag to int" + exception);
                }

                BackClicked?.Invoke(tag);
            }
        }
    }
}
