/*
 * Shows a guide step with the same layout as the settings step: a dimming overlay with a
 * rectangular cutout, a white dashed outline around it, and images that raise Next, Back and
 * HidePanel events for the host. The cutout is read once in the constructor from static fields
 * that belong to this class, so they must be set before construction. The text also shows the main
 * menu label, which is inserted into the translated message.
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
    public partial class GuideSettings2Nd : UserControl, ISwitchable
    {
        public delegate void Next(int step);

        public delegate void HidePanel();

        public delegate void Back(int step);

        public event Next NextClicked;
        public event Back BackClicked;
        public event HidePanel HideClicked;

        private readonly Path PanelGridPath;
        /// <summary>
        /// These statics are separate from the ones in GuideSettings, so each step can have its own
        /// cutout. Zero for all four gives an empty cutout and a fully dimmed control.
        /// </summary>
        public static int PunchHoleLocationX2Nd;
        public static int PunchHoleLocationY2Nd;
        public static int PunchHoleWidth2Nd;
        public static int PunchHoleHeight2Nd;

        //empty constructor needed for template in XAML
        public GuideSettings2Nd()
        {
            //constructor no params
            InitializeComponent();

            // The translated text holds a format placeholder. GuideMainMenu.LabelName is read here
            // once, so a later change to the label does not update this text.
            TextBlockText.Text = string.Format(Translation.Strings.ToggleTheControlsONOrOFFToSelectHowYouWantApplicationToBehaveUponStartupWhenUpdatesAreAvailableAndMore, GuideMainMenu.LabelName);
            TextBlockBack.Text = Translation.Strings.TxtGoBack;
            TextBlockNext.Text = Translation.Strings.ScreenTracking_ScreenTracking_Next;
            TextBlockNext.Foreground = TextBlockText.Foreground = TextBlockBack.Foreground = new SolidColorBrush(Skin.TextColor);

            var helpDrawingVisual1 = CreateDrawingVisualRectangle();
            var hostSettings = new VisualHost {Visual = helpDrawingVisual1};
            PanelDarkWeb2.Children.Add(hostSettings);

            PanelGridPath = new Path();
            PanelGridPath.Name = "GridWeb2";
            PanelGridPath.Stroke = Brushes.Black;
            PanelGridPath.Fill = Brushes.Black;
            PanelGridPath.Opacity = Skin.Opacity;
            PanelGridPath.Margin = new Thickness(0);
            PanelGridPath.Stretch = Stretch.Fill;
            // With Stretch.Fill, the geometry's bounds, 0,0 to Width,Height, map onto this same
            // size. The cutout therefore stays at its given position and matches the unstretched
            // outline.
            PanelGridPath.Width = Width;
            PanelGridPath.Height = Height;

            // Excluding the cutout from the full rectangle means the overlay dims everything but
            // the highlighted area.
            var myRectangleGeometry = new RectangleGeometry(new Rect(0, 0, Width, Height));

            //Create a rectangle with sizes
            var myRectangleGeometry1 = new RectangleGeometry(new Rect(PunchHoleLocationX2Nd, PunchHoleLocationY2Nd, PunchHoleWidth2Nd, PunchHoleHeight2Nd));

            //Combine two figures into one using the Exclude mode.
            var mySquareCombGeometry = Geometry.Combine(myRectangleGeometry, myRectangleGeometry1, GeometryCombineMode.Exclude, null);

            //Display the result
            PanelGridPath.Data = mySquareCombGeometry;
            PanelDarkWeb2.Children.Add(PanelGridPath);

            var list = new List<UIElement>();
            foreach (UIElement element in PanelDarkWeb2.Children)
            {
                list.Add(element);
            }

            // Reversing puts the overlay first, so it is drawn beneath the outline and beneath any
            // children the panel already held.
            list.Reverse();

            PanelDarkWeb2.Children.Clear();

            foreach (UIElement element in list)
            {
                PanelDarkWeb2.Children.Add(element);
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

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        private DrawingVisual CreateDrawingVisualRectangle()
        {
            var drawingVisual = new DrawingVisual();
            // The DrawingContext must be closed before the visual shows anything.
            var drawingContext = drawingVisual.RenderOpen();

            // This pen is 1.5 wide, thinner than the 2.0 pen the settings step uses.
            var myPen = new Pen {Brush = new SolidColorBrush(Color.FromRgb(255, 255, 255)), Thickness = 1.5};
            myPen.DashStyle = DashStyles.Dash;
            var myRect = new Rect(new Point(PunchHoleLocationX2Nd, PunchHoleLocationY2Nd), new Size(PunchHoleWidth2Nd, PunchHoleHeight2Nd));
            drawingContext.DrawRectangle(Brushes.Transparent, myPen, myRect);
            drawingContext.Close();

            return drawingVisual;
        }

        /// <summary>
        /// Required by ISwitchable. The passed state is ignored here.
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
                    // If the conversion fails, step stays 0 and Back is raised with 0. Dots
                    // without a Tag raise no event.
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
