/*
 * Builds one step of an on-screen guide: translated text laid over a semi-transparent black sheet
 * with an elliptical hole cut out of it, and a white dashed ellipse drawn around that hole. The
 * hole's center and radii come from the four static PunchHole fields. The constructor reads them
 * once, so they must be set before an instance is created. Mouse handlers turn clicks on the
 * arrows, dots, close image and support link into events that the host handles to change step or
 * hide the guide.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace OpacityWindowWpf
{
    public partial class GuideDocumentsSupport : UserControl, ISwitchable
    {
        #region delegates

        public delegate void Next(int step);
        public delegate void Back(int step);
        public delegate void HidePanel();
        public delegate void Support(UserControl userControl);
        #endregion

        #region events

        public event Next NextClicked;
        public event Back BackClicked;
        public event HidePanel HideClicked;
        public event Support SupportClicked;

        #endregion

        #region variables

        /// <summary>
        /// Dark overlay built in the constructor; its geometry is fixed then and is not rebuilt if
        /// Width, Height or the static PunchHole values change later.
        /// </summary>
        private readonly Path PanelGridPath;
        /// <summary>
        /// Static, so shared by every instance: X and Y are the center of the elliptical hole, and
        /// Width and Height are its horizontal and vertical radii. For example, 100, 50, 30, 20
        /// gives a hole spanning x 70 to 130 and y 30 to 70.
        /// </summary>
        public static int PunchHoleLocationX;
        public static int PunchHoleLocationY;
        public static int PunchHoleWidth;
        public static int PunchHoleHeight;

        #endregion

        #region constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public GuideDocumentsSupport()
        {
            InitializeComponent();
            
            TextBlockText.Text = Translation.Strings.UserGuide_SetScreenContent_For_more_information_and_instructions_in_our_Support_Center__;
            TextBlockNext.Text = Translation.Strings.ScreenTracking_MoveNext_Finish;
            TextBlockBack.Text = Translation.Strings.TxtGoBack;
            TextBlockClickHere.Text = Translation.Strings.UserGuide_SetScreenContent_click_here_;
            TextBlockText1.Text = Translation.Strings.EachScreenWillHaveThisHelpIconWithAdditionalInformation;

            // The chained assignment gives all four text blocks one shared brush.
            TextBlockText1.Foreground = TextBlockText.Foreground = TextBlockBack.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);
            TextBlockClickHere.Foreground = new SolidColorBrush(Skin.TextColorStress);

            // The dashed outline is added before the overlay, so after the reversal below it is
            // drawn above the dark sheet.
            DrawingVisual visual1 = CreateDrawingVisualRectangle();
            PanelDocumentsSupport.Children.Add(new VisualHost { Visual = visual1 });

            Name = "SupportDocuments";

            // Width and Height here are the control's own values after InitializeComponent, so the
            // sheet is sized to the control.
            PanelGridPath = new Path
            {
                Name = "GridDocumentsSupport4",
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Opacity = Skin.Opacity,
                Margin = new Thickness(0),
                Stretch = Stretch.Fill,
                Width = Width,
                Height = Height
            };

            var screenRectangle = new RectangleGeometry(new Rect(0, 0, Width, Height));
            var punchHole = new EllipseGeometry(new System.Windows.Point(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth, PunchHoleHeight);
            // Exclude subtracts the ellipse from the rectangle, leaving a transparent hole through
            // which the content beneath shows unshaded; any part of the ellipse outside the
            // rectangle has no effect.
            var completeGeometry = Geometry.Combine(screenRectangle, punchHole, GeometryCombineMode.Exclude, null);

            PanelGridPath.Data = completeGeometry;
            PanelDocumentsSupport.Children.Add(PanelGridPath);


            // reverse z order for correct layering
            var children = new List<UIElement>();
            // Later panel children draw on top. Reversing puts the overlay at the bottom, the
            // outline next, and the markup's own controls above both, though it also inverts the
            // order of those markup controls among themselves.
            foreach (UIElement child in PanelDocumentsSupport.Children)
            {
                children.Add(child);
            }
            children.Reverse();
            PanelDocumentsSupport.Children.Clear();
            foreach (UIElement child in children)
            {
                PanelDocumentsSupport.Children.Add(child);
            }
        }

        #endregion

        #region event handling

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Steps are relative: +1 here and -1 for the back arrow; with no subscriber nothing
            // happens.
            NextClicked?.Invoke(1);
        }

        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            BackClicked?.Invoke(-1);
        }

        #endregion

        #region private methods

        private DrawingVisual CreateDrawingVisualRectangle()
        {
            var drawingVisual = new DrawingVisual();

            var drawingContext = drawingVisual.RenderOpen();
            // With a transparent fill, only the 1.5-wide white dashed stroke is visible.
            var pen = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), 1.5) { DashStyle = DashStyles.Dash };

            var compositeGeometry = new GeometryGroup { FillRule = FillRule.Nonzero };
            // Same center and radii as the hole cut in the constructor, so the outline traces its
            // edge.
            var punchHole = new EllipseGeometry(new System.Windows.Point(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth, PunchHoleHeight);
            compositeGeometry.Children.Add(punchHole);

            drawingContext.DrawGeometry(Brushes.Transparent, pen, compositeGeometry);
            // Closing the context commits the drawing to the visual; until then the visual has no
            // content.
            drawingContext.Close();

            return drawingVisual;
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        private void OnSupportClicked(object sender, MouseButtonEventArgs e)
        {
            // Passes the control itself, so the handler receives this guide page.
            SupportClicked?.Invoke(this);
        }

        /// <summary>
        /// Accepts any state and ignores it.
        /// </summary>
        public void ForwardedObjectState(object state)
        {
        }

        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The explicit cast throws if the sender is not an Image; a null sender passes the
            // cast and is skipped by the null check.
            var img = (Image)sender;
            if (img?.Tag != null)
            {
                var tag = img.Tag;
                var index = 0;
                try
                {
                    // A numeric Tag such as "3" becomes 3; a Tag that cannot be converted or
                    // overflows is swallowed, leaving index at 0.
                    index = Convert.ToInt32(tag);
                }
                catch (Exception)
                {
                }
                // The dot's absolute index, not a relative step, is passed through BackClicked.
                BackClicked?.Invoke(index);
            }
        }

        #endregion
    }

}
