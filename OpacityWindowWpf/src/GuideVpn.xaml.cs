/*
 * Displays one step of an on-screen guide. A semi-transparent black layer covers the control
 * except for a rectangular hole, a dashed white outline marks the hole, and localized instruction
 * text appears alongside. The hole's position and size come from the static Punch fields, which
 * the constructor reads once, so set them before creating an instance. Clicks on the arrows, close
 * image and dots only raise NextClicked, BackClicked or HideClicked; whoever holds the page reacts
 * to them.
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
    public partial class GuideVpn : ISwitchable
    {
        public GuideVpn()
        {
            InitializeComponent();

            TextBlockText.Text = Strings.ChooseAVirtualLocationFromTheList;
            TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;
            TextBlockText.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);

            // The dashed outline is added first and the overlay path after it; the order is
            // reversed at the end of the constructor.
            var rectangle = CreateDrawingVisualRectangle();
            PanelVpn.Children.Add(new VisualHost { Visual = rectangle });

            // Width and Height come from InitializeComponent and are read only here, so later size
            // changes do not reshape the overlay. The geometry's bounds start at 0,0 and span
            // Width by Height, so Stretch.Fill scales it by 1 and the hole stays under the
            // outline.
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
            // Exclude cuts the punch rectangle out of the full-size one. With Width 800, Height
            // 600 and punch 100,50,200,30, everything is dimmed except x 100 to 300 and y 50 to
            // 80.
            var geometryPath = Geometry.Combine(rectanglePathBorder, rectanglePathInside, GeometryCombineMode.Exclude, null);
            PanelGridPath.Data = geometryPath;
            PanelVpn.Children.Add(this.PanelGridPath);

            // A panel draws later children over earlier ones at equal ZIndex. Reversing the list
            // puts the overlay path below the dashed outline, so the outline is not dimmed.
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
        /// These are shared by every instance. Left at zero, they give no hole and a zero-size
        /// outline.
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

            // Closing the context commits what was drawn to the visual. The transparent fill keeps
            // whatever is behind the hole visible.
            drawingContext.Close();

            return drawingVisual;
        }

        public void ForwardedObjectState(object state)
        {
        }

        /// <summary>
        /// Raises BackClicked with the image's Tag as an int. A Tag of "2" gives step 2, a Tag that
        /// cannot be converted is logged and gives 0, and a null Tag raises nothing.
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
