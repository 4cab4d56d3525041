/*
 * Builds one guide step: a dark, semi-transparent overlay the size of the control with one
 * rectangular opening, a white dashed outline around that opening, and translated text. The
 * opening's position and size come from the static PunchHole fields. The constructor reads them
 * once, so the host must set them before creating the control. After adding the outline and the
 * overlay, the constructor reverses the panel's children so that the overlay is drawn lowest.
 * Mouse handlers raise NextClicked, BackClicked and HideClicked so the host can switch or hide
 * steps.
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
    /// User control, a guide step that dims the window except for one highlighted area and explains it.
    /// </summary>
    public partial class GuideUserPass : UserControl, ISwitchable
    {
        #region Fields

        /// <summary>
        /// Path holding the dark overlay; its geometry is the full control area minus the
        /// highlighted rectangle.
        /// </summary>
        private readonly Path PanelGridPath;

        /// <summary>
        /// Position and size of the highlighted area in the control's coordinates, shared by all
        /// instances; changing them later does not move the overlay of a control that already
        /// exists.
        /// </summary>
        public static int PunchHoleLocationX;
        public static int PunchHoleLocationY;
        public static int PunchHoleWidth;
        public static int PunchHoleHeight;

        #endregion

        #region Constructor

        public GuideUserPass()
        {
            InitializeComponent();

            TextBlockText.Text = Translation.Strings.ClickScanToSearchUsernamesAndPasswordsStoredInYourWebBrowsers;
            TextBlockNext.Text = Translation.Strings.ScreenTracking_ScreenTracking_Next;

            //Puts the textcolor on the labels
            TextBlockText.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);

            var drawingVisual = CreateDrawingVisualRectangle();
            //Adds a drawingvisual to a canvas
            PanelUserPass.Children.Add(new VisualHost { Visual = drawingVisual });

            // The outer rectangle uses the control's Width and Height as they stand after
            // InitializeComponent.
            var rectangle1 = new RectangleGeometry(new Rect(0, 0, Width, Height));
            var rectangle2 = new RectangleGeometry(new Rect(PunchHoleLocationX, PunchHoleLocationY, PunchHoleWidth, PunchHoleHeight));

            // Exclude cuts the hole out: for an 800 by 600 area with a hole at (100, 50) sized 200
            // by 40, everything is dark except x 100 to 300, y 50 to 90.
            var combine = Geometry.Combine(rectangle1, rectangle2, GeometryCombineMode.Exclude, null);

            //This is the window with black opacity in it
            PanelGridPath = new Path { Name = "GridLogins", Stroke = Brushes.Black, Fill = Brushes.Black, Opacity = Skin.Opacity, Margin = new Thickness(0), Stretch = Stretch.Fill, Width = Width, Height = Height };
            var path = PanelGridPath;
            path.Data = combine;

            PanelUserPass.Children.Add(PanelGridPath);

            // The children so far end with the dashed outline and then the overlay, and later
            // children draw on top; reversing puts the overlay first, beneath the outline and the
            // other elements, though it also flips the order among those.
            var newZOrder = new System.Collections.Generic.List<UIElement>();
            foreach (UIElement u in PanelUserPass.Children)
            {
                newZOrder.Add(u);
            }
            newZOrder.Reverse();

            // The children are copied first because the collection is cleared before they are
            // added back.
            PanelUserPass.Children.Clear();
            foreach (UIElement u in newZOrder)
            {
                PanelUserPass.Children.Add(u);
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
            // Always asks to move exactly one step forward.
            if (NextClicked != null)
                NextClicked(1);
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
            // The outline uses the same fields as the overlay's hole, so it frames the opening;
            // the transparent fill keeps the highlighted area visible.
            var drawingVisual = new DrawingVisual();
            var drawingContext = drawingVisual.RenderOpen();
            var pen = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), 1.5) { DashStyle = DashStyles.Dash };


            var outline = new GeometryGroup();
            var hole = new RectangleGeometry(new Rect(new Point(PunchHoleLocationX, PunchHoleLocationY), new Size(PunchHoleWidth, PunchHoleHeight)), 0, 0);
            outline.FillRule = FillRule.Nonzero;
            outline.Children.Add(hole);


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

                // If the tag cannot be converted the value stays 0 and BackClicked is still raised
                // with 0; a tag of "2" raises it with 2.
                int goBackNumber = 0;

                try
                {
                    goBackNumber = Convert.ToInt32(o);
                }
                catch (Exception)
                {
                }

                if (BackClicked != null)
                    BackClicked(goBackNumber);
            }
        }
    }
}
