/*
 * Builds a guide step that darkens the panel except for an elliptical hole placed from
 * GuideLoginsVault, and circles that hole with a dashed white ring. It shows text pointing the
 * user to a support link. The constructor builds the layers once and sets the control's Name.
 * Clicks on the arrows, the dots, the close image and the link are then turned into events, and
 * the link's event carries this control so a handler can tell which step asked for support.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf
{
    /// <summary>
    /// Interaction logic for GuideLoginsVaultSupport3Rd.xaml
    /// </summary>
    public partial class GuideLoginsVaultSupport3Rd : UserControl, ISwitchable
    {
        private readonly System.Windows.Shapes.Path PanelGridPath;

        /// <summary>
        /// Copied from GuideLoginsVault once, when the type is initialized, so the hole and
        /// the ring match. Later changes there do not move this step's hole.
        /// </summary>
        public static int PunchHoleLocationX = (GuideLoginsVault.PunchHoleLocationX);
        /// <summary>
        /// EllipseGeometry reads these as a center point and two radii. X and Y are therefore the
        /// hole's center, and Width and Height are half its extent: a Width of 40 gives an ellipse
        /// 80 units wide.
        /// </summary>
        public static int PunchHoleLocationY = (GuideLoginsVault.PunchHoleLocationY);
        public static int PunchHoleWidth = (GuideLoginsVault.PunchHoleWidth);
        public static int PunchHoleHeight = (GuideLoginsVault.PunchHoleHeight);

        public GuideLoginsVaultSupport3Rd()
        {
            InitializeComponent();

            TextBlockText.Text = Strings.UserGuide_SetScreenContent_For_more_information_and_instructions_in_our_Support_Center__;
            TextBlockNext.Text = Strings.ScreenTracking_MoveNext_Finish;
            TextBlockBack.Text = Strings.TxtGoBack;
            TextBlockClickHere.Text = Strings.UserGuide_SetScreenContent_click_here_;
            TextBlockText1.Text = Strings.EachScreenWillHaveThisHelpIconWithAdditionalInformation;

            // One brush instance is shared by all four text blocks. The link text gets its own
            // brush in the stress color.
            TextBlockText.Foreground = TextBlockText1.Foreground = TextBlockBack.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);
            TextBlockClickHere.Foreground = new SolidColorBrush(Skin.TextColorStress);

            // Add opacity layer
            var drawingVisual = CreateDrawingVisualRectangle();
            PanelLoginsVaultSupport.Children.Add(new VisualHost{Visual = drawingVisual});

            //Create Opacity Mask for Panel           
            Name = "SupportVaultLogins";

            PanelGridPath = new System.Windows.Shapes.Path
            {
                Name = "GridMainStatus4",
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Opacity = Skin.Opacity,
                Margin = new Thickness(0, 0, 0, 0),
                Stretch = Stretch.Fill,
                Width = Width,
                Height = Height
            };

            // Excluding the ellipse from a full-size rectangle leaves the dark region with an oval
            // gap. Because the outer rectangle defines the geometry's bounds and equals the Path
            // size, Stretch.Fill keeps the ellipse where the coordinates put it.
            var rectGeometry = new RectangleGeometry(new Rect(0, 0, Width, Height));
            var myCombinedGeometry = new EllipseGeometry(new Point(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth, PunchHoleHeight);
            var combineGeometry = System.Windows.Media.Geometry.Combine(rectGeometry, myCombinedGeometry, GeometryCombineMode.Exclude, null);

            PanelGridPath.Data = combineGeometry;

            PanelLoginsVaultSupport.Children.Add(PanelGridPath);

            // After the reversal, the mask comes first and the ring second, ahead of the
            // XAML-defined elements. Panel children draw in collection order, so the ring lies
            // over the mask and the controls lie over both. The XAML elements also end up in
            // reversed order among themselves.
            var tmpList = new System.Collections.Generic.List<UIElement>();
            foreach (UIElement uiElem in PanelLoginsVaultSupport.Children)
                tmpList.Add(uiElem);

            tmpList.Reverse();

            PanelLoginsVaultSupport.Children.Clear();
            foreach (UIElement uiElem in tmpList)
                PanelLoginsVaultSupport.Children.Add(uiElem);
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
            // Always passes -1, while ImageDot_MouseDown sends a dot's Tag value through this same
            // event. A handler therefore receives both the -1 and the dot indexes on BackClicked.
            BackClicked?.Invoke(-1);
        }

        private DrawingVisual CreateDrawingVisualRectangle()
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            Pen myPen = new Pen(
                new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255)), 1.5);

            myPen.DashStyle = DashStyles.Dash;

            // The ring uses the same center and radii as the excluded ellipse, so it traces the
            // edge of the hole. Because the group holds a single ellipse, the Nonzero fill rule
            // has no visible effect, and the fill is transparent anyway.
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
            // Passes this control itself, so the handler knows which guide step the support
            // request came from.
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
            // The sender must be an Image, because the cast is direct. A null Tag stops the
            // handler without an event. A Tag that Convert.ToInt32 rejects, such as "x", is
            // swallowed and BackClicked(0) is raised, while a Tag of "3" raises BackClicked(3).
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
