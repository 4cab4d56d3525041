using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf
{
    public partial class GuideTracking2Nd : ISwitchable
    {
        /// <summary>
        /// Dims the whole control except for a rectangular hole over the area being explained.
        /// </summary>
        private readonly Path
            PanelGridPath; // This sets the possitions of where the transparent hole will be on the blackish bacground.

        /// <summary>
        /// Set these before construction; the hole is fixed when the constructor runs, and the
        /// values are shared by all instances.
        /// </summary>
        public static int PunchHoleLocationX2Nd;
        public static int PunchHoleLocationY2Nd;
        public static int PunchHoleWidth2Nd;
        public static int PunchHoleHeight2Nd;

        /// <summary>
        /// Builds the second screen: a dimmed overlay with a rectangular hole, a dashed outline,
        /// and next and back navigation.
        /// </summary>
        public GuideTracking2Nd()
        {
            InitializeComponent();

            #region Set translations 

            #region Main screen translations

            TextBlockText.Text =
                Strings.ClickTheSwitchNextToEachWebBrowserToChangeBrowserExtensionState;

            TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;
            TextBlockBack.Text = Strings.TxtGoBack;

            #endregion

            #endregion

            TextBlockNext.Foreground = TextBlockBack.Foreground = TextBlockText.Foreground =
                new SolidColorBrush(Skin.TextColor);

            var drawingVisual = CreateDrawingVisualRectangle();
            //Host the DrawingVisual in a container.    
            PanelTracking2.Children.Add(new VisualHost() { Visual = drawingVisual });

            PanelGridPath = new System.Windows.Shapes.Path();
            PanelGridPath.Name = "GridTracking2";
            PanelGridPath.Stroke = Brushes.Black;
            PanelGridPath.Fill = Brushes.Black;
            PanelGridPath.Opacity = Skin.Opacity;

            PanelGridPath.Margin = new Thickness(0);
            PanelGridPath.Stretch = Stretch.Fill;
            PanelGridPath.Width = Width;
            PanelGridPath.Height = Height;

            var panelRectangle = new RectangleGeometry(new Rect(0, 0, Width, Height));
            // Rect takes a top-left corner plus a size, so the hole covers X to X plus width. For
            // example, 10, 20, 100, 30 covers x 10 to 110 and y 20 to 50.
            var punchHoleRectangle =
                new RectangleGeometry(new Rect(PunchHoleLocationX2Nd, PunchHoleLocationY2Nd, PunchHoleWidth2Nd,
                    PunchHoleHeight2Nd));

            //Combining the two rectangles into a grid view, with the first rectangle being removed in the the shape of the second rectangle.
            var combinedGeometry =
                Geometry.Combine(panelRectangle, punchHoleRectangle, GeometryCombineMode.Exclude, null);
            PanelGridPath.Data = combinedGeometry;

            PanelTracking2.Children.Add(PanelGridPath);

            #region Re-Order elements

            // Reversing the children moves the overlay path to the bottom of the Canvas drawing
            // order, so the XAML buttons stay above it and remain clickable.
            var list = new List<UIElement>();

            // add elements in list
            foreach (UIElement element in PanelTracking2.Children)
            {
                list.Add(element);
            }

            list.Reverse();

            PanelTracking2.Children.Clear();

            // add all elements in from list one by one;
            // second element will become on the top
            foreach (var element in list)
            {
                PanelTracking2.Children.Add(element);
            }

            #endregion
        }

        public event Next NextClicked;

        #region Events

        public delegate void Next(int step);

        public event Back BackClicked;

        public delegate void Back(int step);

        public event HidePanel HideClicked;

        public delegate void HidePanel();

        #endregion

        #region Action Events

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

        #endregion

        #region Code Events

        /// <summary>
        /// Dashed white border drawn on exactly the same rectangle as the hole in the overlay.
        /// </summary>
        private DrawingVisual CreateDrawingVisualRectangle()
        {
            var drawingVisual = new DrawingVisual();

            //Retrieve the DrawingContext in order to create new drawing content.
            var drawingContext = drawingVisual.RenderOpen();

            // Create a solid color brush pen for the border.
            var borderPen = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), 1.5);
            // Set the width of the border.
            borderPen.Thickness = 1.5;
            borderPen.DashStyle = DashStyles.Dash;

            var punchHole = new Rect(new Point(PunchHoleLocationX2Nd, PunchHoleLocationY2Nd),
                new Size(PunchHoleWidth2Nd, PunchHoleHeight2Nd));

            // Draw a rectangle.
            drawingContext.DrawRectangle(Brushes.Transparent, borderPen,
                punchHole); // You need to add the element to the visual parent.

            // Persist the drawing content.
            drawingContext.Close();

            return drawingVisual;
        }

        #endregion

        #region Interface implementation

        public void ForwardedObjectState(object state)
        {
        }

        #endregion

        /// <summary>
        /// Tags are offsets from this screen: -1 goes back one, and 1 or 2 go forward. All of them
        /// are raised through BackClicked with a signed step, so its handler must accept positive
        /// values too.
        /// </summary>
        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var image = (Image)sender;
            if (image?.Tag != null)
            {
                var tag = image.Tag;
                var step = 0;
                try
                {
                    // A tag that cannot be converted yields 0, which means staying on the current
                    // screen.
                    step = Convert.ToInt32(tag);
                }
                catch (Exception)
                {
                }

                BackClicked?.Invoke(step);
            }
        }
    }
}
