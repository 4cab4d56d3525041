/*
 * Builds a guide step over the profile area: a translucent black layer with an elliptical hole at
 * the position taken from GuideProfile, a dashed white ring drawn on the hole's edge, and text
 * pointing to a support link. The constructor assembles both layers, sets the control's Name and
 * reorders the panel's children so the XAML content draws above them. Mouse handlers then forward
 * the arrows, dots, close image and support link as events. The support event hands over this
 * control so a subscriber can identify the step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf
{
    /// <summary>
    /// Interaction logic for GuideProfileSupport2Nd.xaml
    /// </summary>
    public partial class GuideProfileSupport2Nd : UserControl, ISwitchable
    {
        private readonly System.Windows.Shapes.Path PanelGridPath;

        /// <summary>
        /// Copied from GuideProfile once, when the type is initialized, so the cut-out and
        /// the dashed ring sit on the same spot. Later changes to either class's statics do not
        /// move this step's hole.
        /// </summary>
        public static int PunchHoleLocationX = (OpacityWindowWpf.GuideProfile.PunchHoleLocationX);
        /// <summary>
        /// These values feed an EllipseGeometry, so X and Y mark the center and Width and Height
        /// act as radii. With Width 25 and Height 15, the hole spans 50 by 30 units.
        /// </summary>
        public static int PunchHoleLocationY = (OpacityWindowWpf.GuideProfile.PunchHoleLocationY);
        public static int PunchHoleWidth = (OpacityWindowWpf.GuideProfile.PunchHoleWidth);
        public static int PunchHoleHeight = (OpacityWindowWpf.GuideProfile.PunchHoleHeight);

        public GuideProfileSupport2Nd()
        {
            InitializeComponent();

            TextBlockText.Text = Strings.UserGuide_SetScreenContent_For_more_information_and_instructions_in_our_Support_Center__;
            TextBlockNext.Text = Strings.ScreenTracking_MoveNext_Finish;
            TextBlockBack.Text = Strings.TxtGoBack;
            TextBlockClickHere.Text = Strings.UserGuide_SetScreenContent_click_here_;
            TextBlockText1.Text = Strings.EachScreenWillHaveThisHelpIconWithAdditionalInformation;

            // The four text blocks share one brush. The link text uses a separate brush in the
            // stress color so it stands out.
            TextBlockText.Foreground = TextBlockText1.Foreground = TextBlockBack.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);
            TextBlockClickHere.Foreground = new SolidColorBrush(Skin.TextColorStress);

            // Add opacity layer
            var drawingVisual = CreateDrawingVisualRectangle();
            PanelProfileSupport.Children.Add(new VisualHost{Visual = drawingVisual});

            //Create Opacity Mask for Panel       
            Name = "SupportProfile1";

            PanelGridPath = new System.Windows.Shapes.Path
            {
                Name = "GridProfileSupport",
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Opacity = Skin.Opacity,
                Margin = new Thickness(0, 0, 0, 0),
                Stretch = Stretch.Fill,
                Width = Width,
                Height = Height
            };

            // The result is the control-sized rectangle minus the ellipse, which leaves a
            // transparent oval in the dark layer. The outer rectangle fixes the geometry's bounds
            // at the Path's own size, so Stretch.Fill leaves the oval unscaled.
            var rectGeometry = new RectangleGeometry(new Rect(0, 0, Width, Height));
            var myCombinedGeometry = new EllipseGeometry(new Point(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth, PunchHoleHeight);
            var combineGeometry = System.Windows.Media.Geometry.Combine(rectGeometry, myCombinedGeometry, GeometryCombineMode.Exclude, null);

            PanelGridPath.Data = combineGeometry;

            PanelProfileSupport.Children.Add(PanelGridPath);
            // The mask and ring were added last, so without the reversal they would render over
            // every control. Reversing the list puts the mask first and the ring second, ahead of
            // the XAML elements, which then appear above both in reversed order.
            var tmpList = new System.Collections.Generic.List<UIElement>();
            foreach (UIElement uiElem in PanelProfileSupport.Children)
                tmpList.Add(uiElem);

            tmpList.Reverse();

            PanelProfileSupport.Children.Clear();
            foreach (UIElement uiElem in tmpList)
                PanelProfileSupport.Children.Add(uiElem);
        }

        public delegate void Next(int step);

        public event Next NextClicked;

        public delegate void Back(int step);

        public event Back BackClicked;

        public delegate void HidePanel();

        public event HidePanel HideClicked;

        public delegate void Support(UserControl userControl);

        public event Support SupportClicked;

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Always passes 1.
            NextClicked?.Invoke(1);
        }

        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Always passes -1. Dot clicks also raise this event with their Tag value, so handlers
            // must accept both kinds of value.
            BackClicked?.Invoke(-1);
        }

        private DrawingVisual CreateDrawingVisualRectangle()
        {
            var drawingVisual = new DrawingVisual();
            var drawingContext = drawingVisual.RenderOpen();

            var myPen = new Pen(
            new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255)), 1.5);

            myPen.DashStyle = DashStyles.Dash;

            // The ring's ellipse repeats the hole's center and radii, so the dashes follow the
            // cut-out's edge. A single-child group makes the fill rule irrelevant, and the
            // transparent brush keeps the hole clear.
            var myCombinedGeometry = new GeometryGroup();
            var myLineGeometry = new EllipseGeometry(new Point(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth, PunchHoleHeight);
            myCombinedGeometry.FillRule = System.Windows.Media.FillRule.Nonzero;
            myCombinedGeometry.Children.Add(myLineGeometry);

            drawingContext.DrawGeometry(Brushes.Transparent, myPen, myCombinedGeometry);

            drawingContext.Close();

            return drawingVisual;
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        private void OnSupportClicked(object sender, MouseButtonEventArgs e)
        {
            // Sends this instance so the subscriber receives the step that was showing when the
            // link was clicked.
            SupportClicked?.Invoke(this);
        }

        #region ISwitchable Members

        public void ForwardedObjectState(object state)
        {
            throw new NotImplementedException();
        }

        #endregion

        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only Image senders work here, because of the direct cast. Without a Tag, no event is
            // raised. A Tag of "1" raises BackClicked(1), while a Tag that cannot be converted
            // leaves ind at 0, so BackClicked(0) is raised.
            var img = (Image)sender;
            if (img?.Tag == null) return;
            var tag = img.Tag;
            var ind = 0;
            try
            {
                ind = Convert.ToInt32(tag);
            }
            catch (Exception)
            {
                // ignored
            }
            BackClicked?.Invoke(ind);
        }
    }
}
