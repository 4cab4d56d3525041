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
    public partial class GuideTrackingSupport : ISwitchable
    {
        /// <summary>
        /// Dims the whole control at 0.7 black opacity except for the highlighted ellipse, so the
        /// control underneath stays visible through the hole.
        /// </summary>
        private readonly System.Windows.Shapes.Path
            PanelGridPath; // This sets the possitions of where the transparent hole will be on the blackish bacground.

        /// <summary>
        /// Read only when the constructor runs, so they must be set before the instance is created;
        /// later changes do not move the hole. They are shared by every instance.
        /// </summary>
        public static int PunchHoleLocationX;
        public static int PunchHoleLocationY;
        public static int PunchHoleWidth;
        public static int PunchHoleHeight;

        /// <summary>
        /// Builds the dimmed overlay with an elliptical hole, the dashed outline around it, and the
        /// final screen's texts.
        /// </summary>
        public GuideTrackingSupport()
        {
            InitializeComponent();
            TextBlockText.Text =
                Strings.UserGuide_SetScreenContent_For_more_information_and_instructions_in_our_Support_Center__;
            TextBlockNext.Text = Strings.ScreenTracking_MoveNext_Finish;
            TextBlockBack.Text = Strings.TxtGoBack;
            TextBlockClickHere.Text = Strings.UserGuide_SetScreenContent_click_here_;
            TextBlockText1.Text = Strings.EachScreenWillHaveThisHelpIconWithAdditionalInformation;
            TextBlockNext.Foreground = TextBlockBack.Foreground = TextBlockText.Foreground = TextBlockText1.Foreground =
                new SolidColorBrush(Skin.TextColor);
            TextBlockClickHere.Foreground = new SolidColorBrush(Skin.TextColorStress);

            // The outline visual is added before the dimming path, and the reversal below then
            // places the path ahead of the outline.
            var drawingVisual = CreateDrawingVisualRectangle();
            //Host the DrawingVisual in a container.    
            PanelTrackingSupport.Children.Add(new VisualHost() { Visual = drawingVisual });

            Name = "SupportTracking";

            PanelGridPath = new System.Windows.Shapes.Path();
            PanelGridPath.Name = "GridTrackingSupport";
            PanelGridPath.Stroke = Brushes.Black;
            PanelGridPath.Fill = Brushes.Black;
            PanelGridPath.Opacity = Skin.Opacity;

            PanelGridPath.Margin = new Thickness(0);
            PanelGridPath.Stretch = Stretch.Fill;
            // Width and Height are whatever the control has when the constructor runs; if they are
            // unset, they are NaN and the overlay has no usable size.
            PanelGridPath.Width = Width;
            PanelGridPath.Height = Height;

            var panelRectangle = new RectangleGeometry(new Rect(0, 0, Width, Height));
            // For an ellipse the width and height are radii around the centre, so the hole spans
            // twice each value. For example, a width of 40 gives an 80 pixel wide hole.
            var punchHoleRectangle = new EllipseGeometry(new Point(PunchHoleLocationX, PunchHoleLocationY),
                PunchHoleWidth, PunchHoleHeight);

            //Combining the rectangle and the ellipse into a grid view, with the rectangle being removed in the shape of the ellipse.
            var combinedGeometry =
                Geometry.Combine(panelRectangle, punchHoleRectangle, GeometryCombineMode.Exclude, null);
            PanelGridPath.Data = combinedGeometry;

            PanelTrackingSupport.Children.Add(PanelGridPath);

            #region Re-Order elements

            // Canvas draws later children on top. Reversing the children puts the overlay path
            // first and the XAML controls last, so the buttons and text draw above the dim layer
            // and still receive clicks.
            var list = new List<UIElement>();

            // add elements in list
            foreach (UIElement element in PanelTrackingSupport.Children)
            {
                list.Add(element);
            }

            list.Reverse();

            PanelTrackingSupport.Children.Clear();

            // add all elements in from list one by one;
            // second element will become on the top
            foreach (var element in list)
            {
                PanelTrackingSupport.Children.Add(element);
            }

            #endregion
        }

        #region Events

        /// <summary>
        /// Event for moving to the next screen.
        /// </summary>
        public event Next NextClicked;

        public delegate void Next(int step);

        /// <summary>
        /// Event for moving to the previous screen.
        /// </summary>
        public event Back BackClicked;

        public delegate void Back(int step);

        /// <summary>
        /// Event for closing the screen.
        /// </summary>
        public event HidePanel HideClicked;

        public delegate void HidePanel();

        /// <summary>
        /// Event raised when the support link is clicked.
        /// </summary>
        public event Support SupportClicked;

        public delegate void Support(UserControl userControl);

        #endregion

        #region Action Events

        // Events controlled when a user clicks on one of the controls.

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // No element in the layout is wired to this handler, since the last screen shows
            // Finish instead of Next.
            NextClicked?.Invoke(1); // Single plus as we need to go to the next screen.
        }

        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            BackClicked?.Invoke(-1); // Single minus as we need to go to the previoud screen.
        }

        /// <summary>
        /// Draws a white dashed outline around the same ellipse as the hole, so the highlighted
        /// area has a visible edge on the dark background.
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

            var punchHole = new GeometryGroup();
            var punchHoleRectangle = new EllipseGeometry(new Point(PunchHoleLocationX, PunchHoleLocationY),
                PunchHoleWidth, PunchHoleHeight);

            punchHole.FillRule = FillRule.Nonzero;
            punchHole.Children.Add(punchHoleRectangle);

            // Draw the ellipse outline.
            drawingContext.DrawGeometry(Brushes.Transparent, borderPen,
                punchHole); // You need to add the element to the visual parent.

            // Persist the drawing content.
            drawingContext.Close();

            return drawingVisual;
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        /// <summary>
        /// Passes this control so the handler knows which screen asked for the support link.
        /// </summary>
        private void OnSupportClicked(object sender, MouseButtonEventArgs e)
        {
            SupportClicked?.Invoke(this);
        }

        #endregion

        #region Interface implementation

        public void ForwardedObjectState(object state)
        {
        }

        #endregion

        /// <summary>
        /// Dot tags are offsets relative to this screen, not absolute screen numbers. For example,
        /// -3 goes from the fourth screen back to the first. The current screen's dot has no tag
        /// and does nothing.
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
                    // A tag that cannot be converted leaves the step at 0, which is still raised
                    // as a move of zero screens.
                    step = Convert.ToInt32(tag);
                }
                catch (Exception)
                {
                }

                // Dots on this screen only point backwards, so every dot is raised through
                // BackClicked.
                BackClicked?.Invoke(step);
            }
        }
    }
}
