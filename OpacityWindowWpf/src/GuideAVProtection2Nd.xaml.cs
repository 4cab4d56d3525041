/*
 * Builds a guide step that darkens the whole control with a black overlay at Skin.Opacity, leaves
 * a rectangular hole uncovered, and draws a white dashed frame around it, with localized text plus
 * next and back labels. The hole's position and size come from static fields read only in the
 * constructor, so a caller must set them before creating the control. The overlay path and the
 * outline visual are added to the panel, and then the panel's children are reversed so the dark
 * layer sits underneath. Mouse handlers raise NextClicked, BackClicked or HideClicked for
 * subscribers.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf
{
    public partial class GuideAVProtection2Nd : UserControl, ISwitchable
    {
        #region PanelGrid Path variables
        readonly Path PanelGridPath;

        #endregion

        #region PanelGrid X,Y,Width,Height variables
        /// <summary>
        /// Top-left corner and size of the hole. They are shared by every instance and default to
        /// zero, which leaves the overlay unbroken.
        /// </summary>
        public static int PunchHoleLocationX2Nd = 0;
        public static int PunchHoleLocationY2Nd = 0;
        public static int PunchHoleWidth2Nd = 0;
        public static int PunchHoleHeight2Nd = 0;

        #endregion

        #region .ctor
        public GuideAVProtection2Nd()
        {
            InitializeComponent();

            
            TextBlockText.Text = Strings.TurnTheAntivirusProtectionButtonOnOrOff;
            TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;
            TextBlockBack.Text = Strings.TxtGoBack;
            // One brush from the skin's text color is shared by all three text blocks.
            TextBlockText.Foreground = TextBlockNext.Foreground = TextBlockBack.Foreground = new SolidColorBrush(Skin.TextColor);

            // Create the DrawingVisual with some graphics
            var visual = CreateDrawingVisualRectangle();

            // Add the DrawingVisual to the VisualHost instance 
            // and add the host to the main Canvas
            PanelAVProtection2.Children.Add(new VisualHost { Visual = visual });
            PanelGridPath = new Path();
            PanelGridPath.Name = "GridAv2";
            PanelGridPath.Stroke = Brushes.Black;
            PanelGridPath.Fill = Brushes.Black;
            PanelGridPath.Opacity = Skin.Opacity;
            PanelGridPath.Margin = new Thickness(0);
            PanelGridPath.Stretch = Stretch.Fill;
            // The path takes the size XAML gave the control; with Stretch.Fill and an outer
            // rectangle of that size at 0,0, the geometry is drawn unscaled.
            PanelGridPath.Width = this.Width;
            PanelGridPath.Height = this.Height;

            var gD = new RectangleGeometry(new Rect(0, 0, this.Width, this.Height));
            var gD1 = new RectangleGeometry(new Rect(PunchHoleLocationX2Nd, PunchHoleLocationY2Nd, PunchHoleWidth2Nd, PunchHoleHeight2Nd));

            // For example, with X 40, Y 30, width 200 and height 50, the result is dark everywhere
            // except x 40 to 240 and y 30 to 80.
            var result = Geometry.Combine(gD, gD1, GeometryCombineMode.Exclude, null);
            PanelGridPath.Data = result;

            PanelAVProtection2.Children.Add(PanelGridPath);
            // After reversal the overlay path is the first child and the outline host the second,
            // with the XAML children after them in reverse order. Since later children draw on top
            // when ZIndex is equal, the text and arrows appear above the dark layer.
            var reverseChildren = new System.Collections.Generic.List<UIElement>();

            // Fill the list
            foreach (UIElement element in PanelAVProtection2.Children)
            {
                reverseChildren.Add(element);
            }

            // Revert the collection items order
            reverseChildren.Reverse();

            // Clear and fill-in the original collection
            PanelAVProtection2.Children.Clear();

            // Re-adding is only possible after the clear, because an element already in the
            // collection cannot be added again.
            foreach (var element in reverseChildren)
            {
                PanelAVProtection2.Children.Add(element);
            }
        }
        #endregion

        #region events
        /// <summary>
        /// NextClicked always carries 1 and BackClicked from the left arrow carries -1, so
        /// subscribers receive a signed step.
        /// </summary>
        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            NextClicked?.Invoke(1);
        }

        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            BackClicked?.Invoke(-1);
        }
        public delegate void Next(int step);

        public delegate void Back(int step);
        public event Next NextClicked;
        public event Back BackClicked;

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        public delegate void HidePanel();

        public event HidePanel HideClicked;
        #endregion

        /// <summary>
        /// Draws only the dashed frame of the hole, from the same static fields as the overlay so
        /// the two stay aligned.
        /// </summary>
        DrawingVisual CreateDrawingVisualRectangle()
        {
            var drawingVisual = new DrawingVisual();
            
            // The drawing is committed to the visual when Close is called, which must happen
            // before the visual is returned.
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            var borderPen = new Pen(new SolidColorBrush(Color.FromRgb(0xFF, 0xFF, 0xFF)), 1.5);
            borderPen.DashStyle = DashStyles.Dash;

            var rect = new Rect(new Point(PunchHoleLocationX2Nd, PunchHoleLocationY2Nd), new Size(PunchHoleWidth2Nd, PunchHoleHeight2Nd));

            // A transparent fill keeps the uncovered content visible under the white 1.5-wide
            // dashes.
            drawingContext.DrawRectangle(Brushes.Transparent, borderPen, rect);
            drawingContext.Close();

            return drawingVisual;
        }

        /// <summary>
        /// Required by ISwitchable; the state is ignored here.
        /// </summary>
        public void ForwardedObjectState(object state)
        {
        }

        /// <summary>
        /// Converts the clicked dot's Tag to an int and raises BackClicked with it, so a tag of 3
        /// gives BackClicked(3).
        /// </summary>
        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var image = (Image)sender;
            if (image?.Tag != null)
            {
                var tagObj = image.Tag;
                int i = 0;

                try
                {
                    // If conversion fails, for instance on non-numeric text, the exception is
                    // swallowed and BackClicked is still raised with 0.
                    i = Convert.ToInt32(tagObj);
                }
                catch (Exception)
                {
                }
                BackClicked?.Invoke(i);
            }
        }
    }
}
