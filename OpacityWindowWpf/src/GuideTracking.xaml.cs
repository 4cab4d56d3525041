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
    public partial class GuideTracking : ISwitchable
    {
        /// <summary>
        /// Dark overlay covering the control, with a rectangular hole over the highlighted area.
        /// </summary>
        private readonly Path
            PanelGridPath; // This sets the possitions of where the transparent hole will be on the blackish bacground.

        /// <summary>
        /// Must be assigned before the constructor runs, because the hole and outline are computed
        /// only there. They are static and shared by all instances.
        /// </summary>
        public static int PunchHoleLocationX;
        public static int PunchHoleLocationY;
        public static int PunchHoleWidth;
        public static int PunchHoleHeight;

        /// <summary>
        /// Builds the first screen: a dimmed overlay with a hole, and next navigation only, with no
        /// back button.
        /// </summary>
        public GuideTracking()
        {
            InitializeComponent();

            #region Set translations 

            #region Main screen translations

            TextBlockText.Text =
                Strings.ClickTheNotInstalledSwitchNextToEachWebBrowserToInstallThatBrowserExtension;

            TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;

            #endregion

            #endregion

            TextBlockNext.Foreground = TextBlockText.Foreground = new SolidColorBrush(Skin.TextColor);

            // The outline is added before the overlay, and the reversal below keeps the outline
            // drawn above the path.
            var drawingVisual = CreateDrawingVisualRectangle();
            //Host the DrawingVisual in a container.    
            PanelTracking.Children.Add(new VisualHost() { Visual = drawingVisual });

            PanelGridPath = new System.Windows.Shapes.Path();
            PanelGridPath.Name = "GridTracking";
            PanelGridPath.Stroke = Brushes.Black;
            PanelGridPath.Fill = Brushes.Black;
            PanelGridPath.Opacity = Skin.Opacity;

            PanelGridPath.Margin = new Thickness(0);
            PanelGridPath.Stretch = Stretch.Fill;
            PanelGridPath.Width = Width;
            PanelGridPath.Height = Height;

            // Uses the control's Width and Height at construction time; the overlay does not
            // follow later resizes.
            var panelRectangle = new RectangleGeometry(new Rect(0, 0, Width, Height));
            var punchHoleRectangle =
                new RectangleGeometry(new Rect(PunchHoleLocationX, PunchHoleLocationY, PunchHoleWidth,
                    PunchHoleHeight));

            //Combining the two rectangles into a grid view, with the first rectangle being removed in the the shape of the second rectangle.
            var combinedGeometry =
                Geometry.Combine(panelRectangle, punchHoleRectangle, GeometryCombineMode.Exclude, null);
            PanelGridPath.Data = combinedGeometry;

            PanelTracking.Children.Add(PanelGridPath);

            #region Re-Order elements

            // Canvas draws children in insertion order, so after the reversal the path draws first
            // and every XAML element sits on top of it and can be clicked.
            var list = new List<UIElement>();

            // add elements in list
            foreach (UIElement element in PanelTracking.Children)
            {
                list.Add(element);
            }

            list.Reverse();

            PanelTracking.Children.Clear();

            // add all elements in from list one by one;
            // second element will become on the top
            foreach (var element in list)
            {
                PanelTracking.Children.Add(element);
            }

            #endregion
        }

        #region Events

        public event Next NextClicked;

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

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        #endregion

        #region Code Events

        /// <summary>
        /// Draws a white dashed outline at the same position and size as the hole.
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

            var punchHole = new Rect(new Point(PunchHoleLocationX, PunchHoleLocationY),
                new Size(PunchHoleWidth, PunchHoleHeight));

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
        /// Tags are forward offsets from the first screen, so 3 jumps to the fourth screen, yet
        /// they are raised through BackClicked. The first dot has no tag and is ignored.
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
                    // A tag that cannot be converted gives a step of 0.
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
