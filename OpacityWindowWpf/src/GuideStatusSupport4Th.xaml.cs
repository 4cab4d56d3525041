/*
 * Builds one step of an on-screen guide, where a black layer at Skin.Opacity covers the control
 * except for an elliptical hole, a dashed white outline marks that hole, and localized texts
 * explain the step. The hole comes from the static PunchHole fields. The constructor reads them
 * once, so they must be set before each instance is created. Clicks on the arrows, dots, close
 * image and support link become events, and navigation is left to the subscriber.
 */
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
    public partial class GuideStatusSupport4Th : UserControl, ISwitchable
    {
        /// <summary>
        ///     Events
        /// </summary>
        public delegate void Back(int step);

        /// <summary>
        /// Dimming layer: the control's rectangle with the hole cut out, built once in the
        /// constructor.
        /// </summary>
        private readonly Path PanelGridPath;

        /// <summary>
        /// Shared by every instance. X and Y give the hole's center, and Width and Height are
        /// passed as the ellipse's two radii, so a value of 40 makes the hole 80 units across.
        /// </summary>
        public static int PunchHoleLocationX,
            PunchHoleLocationY,
            PunchHoleWidth,
            PunchHoleHeight;

        public GuideStatusSupport4Th()
        {
            InitializeComponent();

            TextBlockText.Text = Strings.UserGuide_SetScreenContent_For_more_information_and_instructions_in_our_Support_Center__;
            TextBlockNext.Text = Strings.ScreenTracking_MoveNext_Finish;
            TextBlockBack.Text = Strings.TxtGoBack;
            TextBlockClickHere.Text = Strings.UserGuide_SetScreenContent_click_here_;
            TextBlockText1.Text = Strings.EachScreenWillHaveThisHelpIconWithAdditionalInformation;

            TextBlockNext.Foreground = TextBlockBack.Foreground = TextBlockText.Foreground = TextBlockText1.Foreground = new SolidColorBrush(Skin.TextColor);
            TextBlockClickHere.Foreground = new SolidColorBrush(Skin.TextColorStress);

            // The dashed outline is added first and the dimming path second; the reversal below
            // then decides which one draws on top.
            var myDrawingVisual = CreateDrawingVisualRectangle();
            PanelStatus4Th.Children.Add(new VisualHost { Visual = myDrawingVisual });

            Name = "SupportStatus";

            PanelGridPath = new Path
            {
                Name = "GridMainStatus4",
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Opacity = Skin.Opacity,
                Margin = new Thickness(0),
                Stretch = Stretch.Fill,
                Width = Width,
                Height = Height
            };

            var rectangle = new RectangleGeometry(new Rect(0, 0, Width, Height));
            var circle = new EllipseGeometry(new Point(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth, PunchHoleHeight);
            // Exclude subtracts the ellipse from the rectangle, leaving a see-through hole.
            // Stretch.Fill scales the result's bounds to the path size, and while the hole stays
            // inside the rectangle those bounds are the full rectangle, so the hole keeps its
            // coordinates.
            var combined = Geometry.Combine(rectangle, circle, GeometryCombineMode.Exclude, null);
            PanelGridPath.Data = combined;

            PanelStatus4Th.Children.Add(PanelGridPath);

            var newListOfChilds = new List<UIElement>();

            foreach (UIElement elementTemp in PanelStatus4Th.Children)
                newListOfChilds.Add(elementTemp);

            // A panel draws later children over earlier ones. Reversing puts the dimming path at
            // the bottom with the outline and markup children above it, and it also reverses the
            // order of the markup children.
            newListOfChilds.Reverse();

            PanelStatus4Th.Children.Clear();

            foreach (UIElement elementTemp in newListOfChilds)
                PanelStatus4Th.Children.Add(elementTemp);
        }

        /// <summary>
        ///     Events
        /// </summary>
        public delegate void HidePanel();

        /// <summary>
        ///     Events
        /// </summary>
        public delegate void Next(int step);

        /// <summary>
        ///     Events
        /// </summary>
        public delegate void Support(UserControl userControl);

        public event Next NextClicked;

        public event Back BackClicked;

        public event HidePanel HideClicked;

        public event Support SupportClicked;

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Next always reports a step of +1, while Back reports -1.
            NextClicked?.Invoke(1);
        }

        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            BackClicked?.Invoke(-1);
        }

        private DrawingVisual CreateDrawingVisualRectangle()
        {
            var drawingVisual = new DrawingVisual();

            var drawingContext = drawingVisual.RenderOpen();

            var semicircle_border = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), 1.5);
            semicircle_border.DashStyle = DashStyles.Dash;

            var group = new GeometryGroup();

            var circle = new EllipseGeometry(new Point(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth, PunchHoleHeight);

            group.FillRule = FillRule.Nonzero;

            group.Children.Add(circle);

            drawingContext.DrawGeometry(Brushes.Transparent, semicircle_border, group);
            // Closing the context commits the drawing to the visual; nothing shows until then.
            drawingContext.Close();

            return drawingVisual;
        }
        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        private void OnSupportClicked(object sender, MouseButtonEventArgs e)
        {
            SupportClicked?.Invoke(this);
        }

        public void ForwardedObjectState(object state)
        {
        }

        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var image = (Image)sender;

            if (image?.Tag == null)
                return;

            var obj = image.Tag;

            var step = 0;

            try
            {
                // A Tag of 2 or "2" gives step 2. A Tag that cannot convert, such as "a", leaves
                // step at 0, and BackClicked still fires with 0.
                step = Convert.ToInt32(obj);
            }
            catch (Exception)
            {
                // ignored
            }

            BackClicked?.Invoke(step);
        }
    }
}
