/*
 * Shows one guide step: a dark overlay over the control with a rectangular cutout, a white dashed
 * outline around that cutout, and arrow, close and dot images that raise events for the host. The
 * cutout comes from static fields that the caller sets before the control is built, because the
 * constructor reads them once for both the overlay and the outline. The host handles the events
 * and chooses the next screen.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Linq;

namespace OpacityWindowWpf
{
    //Back and Next event in the client
    public partial class GuideSettings : UserControl, ISwitchable
    {
        /// <summary>
        /// Next always receives +1 and Back receives -1 from the arrows, but a dot click passes the
        /// number stored in the dot's Tag through Back instead.
        /// </summary>
        public delegate void Next(int step);

        public delegate void HidePanel();

        public delegate void Back(int step);

        public event Next NextClicked;
        public event Back BackClicked;
        public event HidePanel HideClicked;

        private readonly Path PanelGridPath;
        /// <summary>
        /// These are static, so every instance shares them. Values set after construction do not
        /// move an existing cutout. Left at zero, the cutout is empty and the overlay dims the
        /// whole control.
        /// </summary>
        public static int PunchHoleLocationX;
        public static int PunchHoleLocationY;
        public static int PunchHoleWidth;
        public static int PunchHoleHeight;

        //empty constructor needed for template in XAML
        public GuideSettings()
        {
            //constructor no params
            InitializeComponent();

            TextBlockText.Text = Translation.Strings.ThisIsYourSettingsMenuClickEachTabToReviewItsSettingOptions;
            TextBlockNext.Text = Translation.Strings.ScreenTracking_ScreenTracking_Next;
            TextBlockText.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);
            var helpDrawingVisual1 = CreateDrawingVisualRectangle();
            var hostSettings = new VisualHost {Visual = helpDrawingVisual1};
            PanelVault.Children.Add(hostSettings);

            PanelGridPath = new Path();
            PanelGridPath.Name = "GridVaultSettings";
            PanelGridPath.Stroke = Brushes.Black;
            PanelGridPath.Fill = Brushes.Black;
            PanelGridPath.Opacity = Skin.Opacity;
            PanelGridPath.Margin = new Thickness(0);
            PanelGridPath.Stretch = Stretch.Fill;
            // Stretch.Fill scales the geometry's bounds to this size. The outer rectangle spans
            // 0,0 to Width,Height, so the scale stays 1, and the cutout lines up with the dashed
            // outline, which is not stretched.
            PanelGridPath.Width = Width;
            PanelGridPath.Height = Height;

            // Exclude subtracts the cutout from this full-size rectangle, so the black fill at
            // Skin.Opacity dims everything except that area.
            var myRectangleGeometry = new RectangleGeometry(new Rect(0, 0, Width, Height));

            //Create a rectangle with sizes
            var myRectangleGeometry1 = new RectangleGeometry(new Rect(PunchHoleLocationX, PunchHoleLocationY, PunchHoleWidth, PunchHoleHeight));

            //Combine two figures into one using the Exclude mode.
            var mySquareCombGeometry = Geometry.Combine(myRectangleGeometry, myRectangleGeometry1, GeometryCombineMode.Exclude, null);

            //Display the result
            PanelGridPath.Data = mySquareCombGeometry;
            PanelVault.Children.Add(PanelGridPath);

            var list = new List<UIElement>();
            foreach (UIElement element in PanelVault.Children)
            {
                list.Add(element);
            }

            // A panel draws later children on top. Reversing puts the overlay at the bottom, the
            // dashed outline above it, and any earlier children above both, in reverse of their
            // former order.
            list.Reverse();

            PanelVault.Children.Clear();

            foreach (UIElement element in list)
            {
                PanelVault.Children.Add(element);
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
            // The drawing is committed only when Close is called, so Close must follow every draw
            // call.
            var drawingContext = drawingVisual.RenderOpen();

            var myPen = new Pen {Brush = new SolidColorBrush(Color.FromRgb(255, 255, 255)), Thickness = 2.0};
            myPen.DashStyle = DashStyles.Dash;
            var myRect = new Rect(new Point(PunchHoleLocationX, PunchHoleLocationY), new Size(PunchHoleWidth, PunchHoleHeight));
            drawingContext.DrawRectangle(Brushes.Transparent, myPen, myRect);
            drawingContext.Close();

            return drawingVisual;
        }

        /// <summary>
        /// ISwitchable member. The passed state is not used by this control.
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
                    // If the Tag cannot be converted, step stays 0 and Back is still raised with
                    // 0. A null Tag raises nothing.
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
