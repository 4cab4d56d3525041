/*
 * Shows the last guide step: a dimming overlay with an elliptical cutout, a white dashed ellipse
 * around it, and a clickable link that hands this control to the host through SupportClicked. The
 * ellipse is read once in the constructor from this class's static fields, so they must be set
 * before construction. The arrows, dots and close image raise Next, Back and HidePanel the same
 * way as the other guide steps, and the Next text reads as the finish label.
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
    //Back and Next event in the client
    public partial class GuideVpnSupport4Th : UserControl, ISwitchable
    {
        public delegate void Next(int step);

        public delegate void HidePanel();

        public delegate void Back(int step);

        /// <summary>
        /// The handler receives this control, so the host knows which guide screen the support
        /// request came from.
        /// </summary>
        public delegate void Support(UserControl userControl);

        public event Next NextClicked;
        public event Back BackClicked;
        public event HidePanel HideClicked;
        public event Support SupportClicked;

        private readonly Path PanelGridPath;
        /// <summary>
        /// In this class the four values are not a rectangle. X and Y are the ellipse centre, and
        /// Width and Height are its horizontal and vertical radii. For example, 100, 50, 30, 20
        /// gives a hole spanning x 70 to 130 and y 30 to 70. All zero gives no hole.
        /// </summary>
        public static int PunchHoleLocationX;
        public static int PunchHoleLocationY;
        public static int PunchHoleWidth;
        public static int PunchHoleHeight;

        //empty constructor needed for template in XAML
        public GuideVpnSupport4Th()
        {
            //constructor no params
            InitializeComponent();

            TextBlockText.Text = Translation.Strings.UserGuide_SetScreenContent_For_more_information_and_instructions_in_our_Support_Center__;
            TextBlockNext.Text = Translation.Strings.ScreenTracking_MoveNext_Finish;
            TextBlockBack.Text = Translation.Strings.TxtGoBack;
            TextBlockClickHere.Text = Translation.Strings.UserGuide_SetScreenContent_click_here_;

            TextBlockNext.Foreground = TextBlockText.Foreground = TextBlockBack.Foreground = TextBlockText1.Foreground = new SolidColorBrush(Skin.TextColor);

            // The click-here text uses the stress colour, which sets it apart from the plain text
            // around it.
            TextBlockClickHere.Foreground = new SolidColorBrush(Skin.TextColorStress);
            TextBlockText1.Text = Translation.Strings.EachScreenWillHaveThisHelpIconWithAdditionalInformation;
            
            var helpDrawingVisual1 = CreateDrawingVisualRectangle();
            var hostSettings = new VisualHost {Visual = helpDrawingVisual1};
            PanelStatus4Th.Children.Add(hostSettings);

            // The control's Name is set in code here, not left to the markup.
            Name = "SupportVpn";

            PanelGridPath = new Path();
            PanelGridPath.Name = "GridVpn4";
            PanelGridPath.Stroke = Brushes.Black;
            PanelGridPath.Fill = Brushes.Black;
            PanelGridPath.Opacity = Skin.Opacity;
            PanelGridPath.Margin = new Thickness(0);
            PanelGridPath.Stretch = Stretch.Fill;
            PanelGridPath.Width = Width;
            PanelGridPath.Height = Height;

            // Exclude removes the ellipse from this full-size rectangle. Stretch.Fill keeps the
            // scale at 1 as long as the rectangle sets the bounds, so the hole matches the dashed
            // outline.
            var myRectangleGeometry = new RectangleGeometry(new Rect(0, 0, Width, Height));

            //Create an ellipse with sizes
            var myRectangleGeometry1 = new EllipseGeometry(new Point(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth, PunchHoleHeight);
                

            //Combine two figures into one using the Exclude mode.
            var mySquareCombGeometry = Geometry.Combine(myRectangleGeometry, myRectangleGeometry1, GeometryCombineMode.Exclude, null);

            //Display the result
            PanelGridPath.Data = mySquareCombGeometry;
            PanelStatus4Th.Children.Add(PanelGridPath);

            var list = new List<UIElement>();
            foreach (UIElement element in PanelStatus4Th.Children)
            {
                list.Add(element);
            }

            // The panel draws later children on top, so reversing moves the overlay to the bottom,
            // beneath the outline and any earlier children.
            list.Reverse();

            PanelStatus4Th.Children.Clear();

            foreach (UIElement element in list)
            {
                PanelStatus4Th.Children.Add(element);
            }
        }

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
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

            var myPen = new Pen {Brush = new SolidColorBrush(Color.FromRgb(255, 255, 255)), Thickness = 1.5};
            myPen.DashStyle = DashStyles.Dash;
            // The group holds only the same ellipse as the cutout. With its transparent fill, only
            // the dashed stroke shows.
            var myPath = new GeometryGroup();
            var myRect = new EllipseGeometry(new Point(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth, PunchHoleHeight);
            
            myPath.FillRule = FillRule.Nonzero;
            myPath.Children.Add(myRect);
            

            drawingContext.DrawGeometry(Brushes.Transparent, myPen, myPath);
            // Closing the context commits the drawing to the visual.
            drawingContext.Close();

            return drawingVisual;
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        private void OnSupportClicked(object sender, MouseButtonEventArgs e)
        {
            // This raises SupportClicked with this control, unlike the other handlers, which pass
            // a step number or nothing.
            SupportClicked?.Invoke(this);
        }

        /// <summary>
        /// ISwitchable member. This control ignores the passed state.
        /// </summary>
        public void ForwardedObjectState(object state)
        {
        }

        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var image = (Image) sender;
            if (image?.Tag != null)
            {
                var tag = image.Tag;
                var step = 0;
                try
                {
                     // A Tag that cannot be converted leaves step at 0, and Back still fires with
                     // 0. A null Tag fires nothing.
                     step = Convert.ToInt32(tag);
                }
                catch (Exception)
                {
                    // ignored
                }

                BackClicked?.Invoke(step);
            }
        }
    }
}
