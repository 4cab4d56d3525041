/*
 * Shows a guide step that dims the panel with a semi-opaque black layer, cuts an elliptical hole
 * in it and outlines that hole with a dashed white line, with localized texts and skin colors on
 * the XAML text blocks. The hole's placement comes from four static fields that the constructor
 * reads once, so they must be set before an instance is created, and changing them later does not
 * move an existing hole. Clicks on the arrows, close image, dots and support link become events
 * the host handles to change steps, hide the guide or open support.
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
    /// <summary>
    /// Interaction logic for GuideBrowsersSupport.xaml
    /// </summary>
    public partial class GuideBrowsersSupport : ISwitchable
    {
        #region Public Events

        public delegate void Next(int step);
        public delegate void Back(int step);
        public delegate void HidePanel();
        public delegate void Support(UserControl userControl);

        /// <summary>
        /// NextClicked is raised with +1 from the right arrow. BackClicked carries -1 from the left
        /// arrow or an absolute step read from a dot's Tag, so handlers cannot treat its value as
        /// always relative.
        /// </summary>
        public event Next NextClicked;
        public event Back BackClicked;
        public event HidePanel HideClicked;
        public event Support SupportClicked;

        #endregion // Public Events

        #region Private Properties

        private readonly Path PanelGridPath;

        #endregion // Private Properties








        #region Public Properties

        /// <summary>
        /// These are static, so every instance shares them. They give the hole's centre (X, Y) and
        /// its horizontal and vertical radii, because both the cut-out and the outline pass Width
        /// and Height as radii rather than as a size. With 100, 50, 30, 20 the hole spans x 70 to
        /// 130 and y 30 to 70.
        /// </summary>
        public static int PunchHoleLocationX;
        public static int PunchHoleLocationY;
        public static int PunchHoleWidth;
        public static int PunchHoleHeight;

        #endregion // Public Properties










        #region Constructor

        public GuideBrowsersSupport()
        {
            InitializeComponent();

            // Set the texts
            TextBlockText.Text = Strings.UserGuide_SetScreenContent_For_more_information_and_instructions_in_our_Support_Center__;
            TextBlockNext.Text = Strings.ScreenTracking_MoveNext_Finish;
            TextBlockBack.Text = Strings.TxtGoBack;
            TextBlockClickHere.Text = Strings.UserGuide_SetScreenContent_click_here_;
            TextBlockText1.Text = Strings.EachScreenWillHaveThisHelpIconWithAdditionalInformation;

            // Set Text color by Skin
            TextBlockText1.Foreground = 
            TextBlockText.Foreground =
            TextBlockBack.Foreground =
            TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);

            // The click-here text gets the stress color. The other four texts share a single brush
            // instance.
            TextBlockClickHere.Foreground = new SolidColorBrush(Skin.TextColorStress);
            
            // Create your visuals
            DrawingVisual myDrawingVisual = CreateDrawingVisualRectangle();

            // Add the VisualCollection to the Children collection of the Grid.
            PanelBrowsersSupport.Children.Add(new VisualHost { Visual = myDrawingVisual });
            

            Name = "SupportBrowsers";


            #region Path for the punch hole

            PanelGridPath = new Path
            {
                Name = "GridLoginsSupport4",
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Opacity = Skin.Opacity,
                Margin = new Thickness(0, 0, 0, 0),
                Stretch = Stretch.Fill,
                Width = Width,
                Height = Height
            };

            // The outer rectangle uses the control's Width and Height as they stand after
            // InitializeComponent, so the layer covers only that size.
            RectangleGeometry rectangleGeometry1 = new RectangleGeometry(new Rect(0, 0, Width, Height));
            EllipseGeometry ellipseGeometry2 = new EllipseGeometry(new Point(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth, PunchHoleHeight);

            // Exclude subtracts the ellipse from the rectangle, which leaves a see-through hole
            // exactly where the dashed outline is drawn.
            Geometry pathGeometry = Geometry.Combine(rectangleGeometry1, ellipseGeometry2, GeometryCombineMode.Exclude, null);

            PanelGridPath.Data = pathGeometry;

            PanelBrowsersSupport.Children.Add(PanelGridPath);
        

            #endregion // Path for the punch hole

            
            
            // Change the zOrder
            var listCanvasCols = new List<UIElement>();

            // The panel now holds the XAML children, then the outline host, then the dark layer.
            // Re-adding them in reverse puts the layer at the bottom, the outline above it and the
            // XAML content on top, though the XAML children's own order is flipped as well.
            foreach (UIElement item in PanelBrowsersSupport.Children)
                listCanvasCols.Add(item);

            listCanvasCols.Reverse();
            
            // Clear the Canvas
            PanelBrowsersSupport.Children.Clear();
            // Add the new z-order
            foreach (UIElement item in listCanvasCols)
                PanelBrowsersSupport.Children.Add(item);
        }


        #endregion // Constructor

        #region Events

        #region On Clicks

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Go to next screen
            NextClicked?.Invoke(1);
        }

        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Go to the previous step
            BackClicked?.Invoke(-1);
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Close the wizard
            HideClicked?.Invoke();
        }

        private void OnSupportClicked(object sender, MouseButtonEventArgs e)
        {
            SupportClicked?.Invoke(this);
        }

        #endregion // On Clicks

        #endregion // Events













        #region Private methods
        
        /// <summary>
        /// Builds the dashed outline of the hole from the same static fields as the cut-out, so the
        /// two line up. The drawing is committed only once the context is closed.
        /// </summary>
        private DrawingVisual CreateDrawingVisualRectangle()
        {
            DrawingVisual drawingVisual = new DrawingVisual();

            // Retrieve the DrawingContext in order to create new drawing content.
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            
            Brush brush = new SolidColorBrush(Color.FromRgb(0xff, 0xff, 0xff));

            var linePen = new Pen(brush, 1.5)
            { DashStyle = DashStyles.Dash };

            GeometryGroup myCombinedGeometry = new GeometryGroup {FillRule = FillRule.Nonzero};
            EllipseGeometry myEllipseGeometry = new EllipseGeometry
            {
                Center = new Point(PunchHoleLocationX, PunchHoleLocationY),
                RadiusX = PunchHoleWidth,
                RadiusY = PunchHoleHeight
            };
            myCombinedGeometry.Children.Add(myEllipseGeometry);

            // The transparent fill keeps the hole see-through, so only the 1.5-wide dashed white
            // pen shows.
            drawingContext.DrawGeometry(Brushes.Transparent, linePen, myCombinedGeometry);
            
            // Persist the drawing content.
            drawingContext.Close();
            
            return drawingVisual;
        }



        #endregion // Private methods









        #region Public methods

        /// <summary>
        /// Switch between screens
        /// </summary>
        /// <param name="state"></param>
        public void ForwardedObjectState(object state)
        {
        }

        /// <summary>
        /// A dot carries its target step in Tag and raises BackClicked with it. A non-Image sender
        /// or a null Tag does nothing. A Tag of "3" gives step 3, while one that cannot convert,
        /// such as "abc", falls back to step 0.
        /// </summary>
        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Get the TAG of switch screen
            if (!(sender is Image tempButton))
                return;

            if (tempButton.Tag == null)
                return;

            object tempObject = ((Image) sender).Tag;

            int step = 0;

            try
            {
                step = Convert.ToInt32(tempObject);
            }
            catch (Exception)
            {
            }

            // Switch
            BackClicked?.Invoke(step);

        }
        #endregion // Public methods


    }
}
