/*
 * Builds one step of an on-screen guide. It darkens the whole control except a rectangular hole,
 * draws a dashed white border around that hole, and turns clicks on arrows, dots and a close image
 * into navigation events. The hole's position and size come from four static fields, which only
 * the constructor reads. A caller must therefore set them before creating the control, and later
 * changes do not move an overlay that already exists. The constructor adds the border visual and
 * the dark path to PanelBrowser, then reverses the panel's children so the dark path ends up
 * beneath everything else.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf;

/// <summary>
///     Interaction logic for GuideBrowsers.xaml
/// </summary>
public partial class GuideBrowsers : UserControl, ISwitchable
{
    public delegate void Back(int step);

    public delegate void HidePanel();

    public delegate void Next(int step);

    //******** GridBrowsers First ********

    // Fields

    private Path PanelGridPath;

    // Public Fields

    public static int PunchLocationX = 0;
    /// <summary>
    /// These share the coordinate space of the (0, 0, Width, Height) overlay rectangle, with the
    /// origin at the control's top-left corner.
    /// </summary>
    public static int PunchLocationY = 0;
    public static int PunchWidth = 0;
    public static int PunchHeight = 0;

    public GuideBrowsers()
    {
        InitializeComponent();
        TextBlockText.Inlines.Clear();
        TextBlockText.Inlines.Add(new Run(Strings.ReviewTheBrowsingAndTrackingRecordsFound));
        TextBlockText.Inlines.Add(new Run(Environment.NewLine));
        TextBlockText.Inlines.Add(new Run(Strings.SelectABrowserSCheckboxToDeleteIt));
        TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;

        TextBlockText.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);
        System.Windows.Media.DrawingVisual drawingVisualRectangle;
        drawingVisualRectangle = CreateDrawingVisualRectangle();
        var visual = new VisualHost { Visual = drawingVisualRectangle };
        this.PanelBrowser.Children.Add(visual);

        // ******* GridBrowsers Second ********
        PanelGridPath = new Path
        {
            Name = "GridBrowsers",
            Stroke = Brushes.Black,
            Fill = Brushes.Black,
            Opacity = Skin.Opacity,
            Margin = new Thickness(0),
            Stretch = Stretch.Fill,
            Width = this.Width,
            Height = this.Height
        };

        // Width and Height are read after InitializeComponent, so they are whatever the XAML gave
        // this control at that point.
        var mainRect = new RectangleGeometry(new Rect(0, 0, this.Width, this.Height));
        var punchHole = new RectangleGeometry(new Rect(PunchLocationX, PunchLocationY, PunchWidth, PunchHeight));
        // Exclude subtracts the hole from the full rectangle. For example, an 800×600 control with
        // a hole at (100, 50, 200, 40) stays black everywhere except x 100–300, y 50–90. With the
        // default zeros the hole is empty and the overlay is solid.
        var combinedGeometry = Geometry.Combine(mainRect, punchHole, GeometryCombineMode.Exclude, null);
        PanelGridPath.Data = combinedGeometry;
        this.PanelBrowser.Children.Add(PanelGridPath);
        //Fix Z-position on images
        var list = new List<UIElement>();
        foreach (UIElement uiElement in this.PanelBrowser.Children) list.Add(uiElement);

        // Before reversing, the children run [XAML children…, border visual, dark path].
        // Afterwards they run [dark path, border visual, XAML children in reverse order]. Later
        // panel children draw on top, so the dark path moves to the bottom and the border and
        // images show over it.
        list.Reverse();

        PanelBrowser.Children.Clear();
        foreach (var uiElement in list) PanelBrowser.Children.Add(uiElement);
    }
    #region **** Event Handlers ****

    public event Next NextClicked;

    public event Back BackClicked;

    public event HidePanel HideClicked;

    private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Sends 1 as the step. If no handler is attached, the null check skips the call and
        // nothing happens.
        NextClicked?.Invoke(1);
    }

    private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Sends -1. ImageDot_MouseDown raises this same event with a different value.
        BackClicked?.Invoke(-1);
    }

    //******** GridBrowsers Third ********

    /// <summary>
    ///     Create a DrawingVisual that contains a rectangle.
    /// </summary>
    private DrawingVisual CreateDrawingVisualRectangle()
    {
        var drawingVisual = new DrawingVisual();

        // Retrieve the DrawingContext in order to create new drawing content.
        var drawingContext = drawingVisual.RenderOpen();

        var activeBorder = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), 1.5)
        {
            DashStyle = DashStyles.Dash
        };
        // This uses the same rectangle as the overlay hole, so the dashes trace the hole's edge.
        // The 1.5-wide pen is centred on that edge, putting about 0.75 on each side.
        var theRect = new Rect(new Point(PunchLocationX, PunchLocationY), new Size(PunchWidth, PunchHeight));
        drawingContext.DrawRectangle(Brushes.Transparent, activeBorder, theRect);
        // Persist the drawing content.
        drawingContext.Close();

        return drawingVisual;
    }

    #endregion

    #region ISwitchable Members

    /// <summary>
    /// The switch state is ignored, because this step keeps nothing between switches.
    /// </summary>
    public void ForwardedObjectState(object state)
    {
    }

    #endregion


    #region **** Event Handlers ****

    private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
    {
        HideClicked?.Invoke();
    }

    private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
    {
        var sourceImage = (Image)sender;
        if (sourceImage?.Tag != null)
        {
            var tag = sourceImage.Tag;
            // A Tag of 3 or "3" gives 3. A Tag that Convert.ToInt32 cannot convert throws, the
            // catch swallows it, and result stays 0, so the event still fires with 0. A null Tag
            // raises nothing at all.
            var result = 0;
            try
            {
                result = Convert.ToInt32(tag); // Possible exception
            }
            catch (Exception)
            {
            }

            // Subscribers to BackClicked get either -1 from the left arrow or the dot's Tag number
            // here, and cannot tell the two sources apart.
            BackClicked?.Invoke(result);
        }
    }

    #endregion
}
