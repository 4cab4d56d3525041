/*
 * Builds a guide step like the single-hole one but with two highlighted areas: a dark,
 * semi-transparent overlay the size of the control with two rectangular openings, white dashed
 * outlines around both, and translated text. Both openings come from the static PunchHole fields,
 * which the constructor reads once, so the host must set all eight of them before creating the
 * control. The constructor adds the outlines and the overlay, then reverses the panel's children
 * so that the overlay lies lowest. Mouse handlers raise NextClicked with 1, BackClicked with -1 or
 * with a dot's tag, and HideClicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace OpacityWindowWpf
{
    /// <summary>
    /// User control, a guide step that dims the window except for two highlighted areas and explains them.
    /// </summary>
    public partial class GuideUserPass3Rd : UserControl, ISwitchable
    {
        #region Fields

        /// <summary>
        /// Overlay path; its geometry is the full area minus both highlighted rectangles.
        /// </summary>
        private readonly Path PanelGridPath;

        public static int PunchHoleLocationX;
        public static int PunchHoleLocationY;
        public static int PunchHoleWidth;
        public static int PunchHoleHeight;

        /// <summary>
        /// Second highlighted area, in the same coordinates as the first and shared by all
        /// instances.
        /// </summary>
        public static int PunchHoleLocationX2Nd;
        public static int PunchHoleLocationY2Nd;
        public static int PunchHoleWidth2Nd;
        public static int PunchHoleHeight2Nd;

        #endregion

        #region Constructor

        public GuideUserPass3Rd()
        {
            InitializeComponent();

            TextBlockText.Text = Translation.Strings.DoubleClickOnAnItemToViewItOrSelectTheCheckboxToDeleteThePasswordOrMoveItToTheVault;
            TextBlockNext.Text = Translation.Strings.ScreenTracking_ScreenTracking_Next;
            TextBlockBack.Text = Translation.Strings.TxtGoBack;

            TextBlockText.Foreground = TextBlockNext.Foreground = TextBlockBack.Foreground = new SolidColorBrush(Skin.TextColor);

            var drawingVisual = CreateDrawingVisualRectangle();
            //Adds a drawingvisual to a canvas
            PanelUserPass2Nd.Children.Add(new VisualHost { Visual = drawingVisual });

            // The outer rectangle takes Width and Height as they stand after InitializeComponent.
            var rectangle1 = new RectangleGeometry(new Rect(0, 0, Width, Height));
            var rectangle2 = new RectangleGeometry(new Rect(PunchHoleLocationX, PunchHoleLocationY, PunchHoleWidth, PunchHoleHeight));
            //Takes rectangle 2 away from rectangle 1
            var combine = Geometry.Combine(rectangle1, rectangle2, GeometryCombineMode.Exclude, null);

            // Wrapping the second hole in a Nonzero group does not change its area; excluding it
            // from the first result leaves one dark region with two openings, and if the holes
            // overlap, the overlap simply belongs to the opening.
            var rectangle3 = new RectangleGeometry(new Rect(PunchHoleLocationX2Nd, PunchHoleLocationY2Nd, PunchHoleWidth2Nd, PunchHoleHeight2Nd));

            var g1 = new GeometryGroup();
            g1.FillRule = FillRule.Nonzero;
            g1.Children.Add(rectangle3);

            //Takes rectangle 3 away from the combined geometry
            var secondPath = Geometry.Combine(combine, g1, GeometryCombineMode.Exclude, null);

            //This is the window with black opacity in it
            PanelGridPath = new Path { Name = "GridLogins3", Stroke = Brushes.Black, Fill = Brushes.Black, Opacity = Skin.Opacity, Margin = new Thickness(0), Stretch = Stretch.Fill, Width = Width, Height = Height };
            // Stretch.Fill maps the geometry's bounds onto the same Width and Height; while the
            // dark area still reaches every edge, those bounds are the outer rectangle, so the
            // openings stay at their given coordinates.
            var path = PanelGridPath;
            path.Data = secondPath;

            PanelUserPass2Nd.Children.Add(PanelGridPath);

            //Brings the border and the other elements in front of the dark layer
            var newZOrder = new System.Collections.Generic.List<UIElement>();
            // The children are copied because the collection is cleared before they are re-added;
            // reversing also flips the order among the elements defined in XAML.
            foreach (UIElement u in PanelUserPass2Nd.Children)
            {
                newZOrder.Add(u);
            }
            newZOrder.Reverse();

            PanelUserPass2Nd.Children.Clear();
            foreach (UIElement u in newZOrder)
            {
                PanelUserPass2Nd.Children.Add(u);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// The delegate and event for when the next,back or finish arrow is clicked.
        /// </summary>
        public delegate void Next(int step);
        public event Next NextClicked;

        public delegate void Back(int step);
        public event Back BackClicked;

        public delegate void HidePanel();
        public event HidePanel HideClicked;

        #endregion

        #region Event methods

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (NextClicked != null)
                NextClicked(1);
        }

        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The back arrow always asks for one step backward with -1, while the dots pass an
            // explicit step number from their tag.
            if (BackClicked != null)
                BackClicked(-1);
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (HideClicked != null)
                HideClicked();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a rectangle with white dotted lines.
        /// </summary>
        private DrawingVisual CreateDrawingVisualRectangle()
        {
            var drawingVisual = new DrawingVisual();
            var drawingContext = drawingVisual.RenderOpen();
            var pen = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), 1.5) { DashStyle = DashStyles.Dash };

            var outline = new GeometryGroup();
            // Both outlines go into one group so a single DrawGeometry call strokes them with the
            // same dashed pen; they line up with the overlay's openings because they read the same
            // fields.
            var firstHole = new RectangleGeometry(new Rect(new Point(PunchHoleLocationX, PunchHoleLocationY), new Size(PunchHoleWidth, PunchHoleHeight)), 0, 0);
            var secondHole = new RectangleGeometry(new Rect(new Point(PunchHoleLocationX2Nd, PunchHoleLocationY2Nd), new Size(PunchHoleWidth2Nd, PunchHoleHeight2Nd)), 0, 0);

            outline.FillRule = FillRule.Nonzero;
            outline.Children.Add(firstHole);
            outline.Children.Add(secondHole);

            drawingContext.DrawGeometry(Brushes.Transparent, pen, outline);
            drawingContext.Close();

            return drawingVisual;
        }

        public void ForwardedObjectState(object state)
        {
        }

        #endregion

        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var image = (Image)sender;
            if (image?.Tag != null)
            {
                var o = image.Tag;

                // A tag that cannot be converted leaves 0, and 0 is still passed to BackClicked;
                // the null-conditional invoke below has the same effect as the null checks in the
                // other handlers.
                var goBackNumber = 0;

                try
                {
                    goBackNumber = Convert.ToInt32(o);
                }
                catch (Exception)
                {
                }

                BackClicked?.Invoke(goBackNumber);
            }
        }
    }
}
