/*
 * Shows the next guide step in the same form as the first: a dimmed black layer with a rectangular
 * hole, a dashed white frame around the hole, and localized text with both Next and Back labels.
 * The constructor builds the frame and overlay from the static Punch fields of this class, which
 * are separate from the first step's fields and must be set before construction. The mouse
 * handlers report navigation only through the NextClicked, BackClicked and HideClicked events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf
{
    public partial class GuideVpn2Nd : ISwitchable
    {
        public GuideVpn2Nd()
        {
            InitializeComponent();

            TextBlockText.Text = Strings.ClickConnect;
            TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;
            TextBlockBack.Text = Strings.TxtGoBack;
            TextBlockText.Foreground = TextBlockNext.Foreground = TextBlockBack.Foreground = new SolidColorBrush(Skin.TextColor);

            // The frame goes in before the overlay, and the final reversal swaps their drawing
            // order.
            var rectangle = CreateDrawingVisualRectangle();
            PanelVpn.Children.Add(new VisualHost { Visual = rectangle });

            // The size is copied from the control once, right after InitializeComponent has
            // applied it. Since the excluded geometry's bounds are 0,0,Width,Height, Stretch.Fill
            // leaves it unscaled and the hole lines up with the dashed frame.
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
            // The overlay keeps the full rectangle minus the punch area. For a 1000 by 700 control
            // with punch 40,600,120,40, only x 40 to 160 and y 600 to 640 stay undimmed.
            var geometryPath = Geometry.Combine(rectanglePathBorder, rectanglePathInside, GeometryCombineMode.Exclude, null);
            PanelGridPath.Data = geometryPath;
            PanelVpn.Children.Add(this.PanelGridPath);

            // Reversal changes the order of all children in PanelVpn. The path, added last, now
            // draws first, beneath the dashed frame.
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
        /// These are static, so every GuideVpn2Nd instance uses the same punch area. Values of zero
        /// produce an empty hole.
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
            // The right arrow always reports +1; the left arrow below reports -1.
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

            // The drawing becomes the visual's content only once the context is closed.
            drawingContext.Close();

            return drawingVisual;
        }

        public void ForwardedObjectState(object state)
        {
        }

        /// <summary>
        /// Converts the clicked image's Tag to an int and raises BackClicked with it. A Tag of 3
        /// yields 3, a failed conversion logs and yields 0, and a null Tag skips the event.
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
