/*
 * Builds the guide step about found usernames and passwords, where a black layer at Skin.Opacity
 * covers the control except for a rectangular hole and a dashed white rectangle outlines that
 * hole. The hole is read from the static PunchHole fields when each instance is constructed, so
 * they must be set beforehand. Arrow, dot and close clicks become NextClicked, BackClicked and
 * HideClicked events for a subscriber to act on.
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
    public partial class GuideUserPass2Nd : UserControl, ISwitchable
    {
        /// <summary>
        ///     Events
        /// </summary>
        public delegate void Back(int step);

        /// <summary>
        ///     Events
        /// </summary>
        public delegate void Next(int step);

        private readonly Path PanelGridPath;

        /// <summary>
        /// Shared by every instance. X and Y are the hole's top-left corner and Width and Height
        /// its size, so 10, 20, 100, 30 cuts out the area from (10,20) to (110,50).
        /// </summary>
        public static int PunchHoleLocationX,
            PunchHoleLocationY,
            PunchHoleWidth,
            PunchHoleHeight;


        private const int Smak = 5;

        public GuideUserPass2Nd()
        {
            InitializeComponent();

            TextBlockText.Text = Strings.UserGuide_SetScreenContent_ReviewTheUsernamesAndPasswordsFound;
            TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;
            TextBlockBack.Text = Strings.TxtGoBack;

            // Keeps the text clear of the help arrow. With a 400-wide panel, a 30-wide arrow and
            // margins of 10 and 10, MaxWidth is 400 - 60 - 10 - 10 = 320.
            TextBlockText.MaxWidth = StackPanelFinish.Width - ImageHelpArrow.Width * 2 - ImageHelpArrow.Margin.Right - ImageHelpArrow.Margin.Left;

            TextBlockNext.Foreground = TextBlockBack.Foreground = TextBlockText.Foreground = new SolidColorBrush(Skin.TextColor);

            var myDrawingVisual = CreateDrawingVisualRectangle();
            PanelUserPass.Children.Add(new VisualHost { Visual = myDrawingVisual });

            PanelGridPath = new Path
            {
                Name = "GridLogins2",
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Opacity = Skin.Opacity,
                Margin = new Thickness(0),
                Stretch = Stretch.Fill,
                Width = Width,
                Height = Height
            };

            var rectangle = new RectangleGeometry(new Rect(0, 0, Width, Height));
            // Same rectangle as the outline drawn in CreateDrawingVisualRectangle, so the dashed
            // border sits exactly on the hole's edge.
            var circle = new RectangleGeometry(new Rect(PunchHoleLocationX, PunchHoleLocationY, PunchHoleWidth, PunchHoleHeight));
            var combined = Geometry.Combine(rectangle, circle, GeometryCombineMode.Exclude, null);
            PanelGridPath.Data = combined;

            PanelUserPass.Children.Add(PanelGridPath);

            var newListOfChilds = new List<UIElement>();

            foreach (UIElement elementTemp in PanelUserPass.Children)
                newListOfChilds.Add(elementTemp);

            // Moves the dimming path, which was added last, to the front of the panel so it is
            // drawn beneath the outline and markup children.
            newListOfChilds.Reverse();

            PanelUserPass.Children.Clear();

            foreach (UIElement elementTemp in newListOfChilds)
                PanelUserPass.Children.Add(elementTemp);
        }

        public event Next NextClicked;

        public event Back BackClicked;

        /// <summary>
        ///     Events
        /// </summary>
        public delegate void HidePanel();

        public event HidePanel HideClicked;

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Reports +1 for forward; the back arrow reports -1.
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

            var drawingContext = drawingVisual.RenderOpen();

            var semicircle_border = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), 1.5);
            semicircle_border.DashStyle = DashStyles.Dash;

            var group = new GeometryGroup();

            // Zero corner radii keep the outline square-cornered, matching the hole cut in the
            // constructor.
            Geometry rect = new RectangleGeometry(new Rect(new Point(PunchHoleLocationX, PunchHoleLocationY), new Size(PunchHoleWidth, PunchHoleHeight)), 0, 0);

            group.FillRule = FillRule.Nonzero;

            group.Children.Add(rect);

            drawingContext.DrawGeometry(Brushes.Transparent, semicircle_border, group);
            drawingContext.Close();

            return drawingVisual;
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
                // Converts the dot's Tag to the step number. If conversion fails, step stays 0 and
                // is still reported.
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
