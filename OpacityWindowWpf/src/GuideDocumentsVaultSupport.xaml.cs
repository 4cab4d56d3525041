/*
 * Builds the guide's final step. It sets localized texts and colours, darkens the control except
 * an elliptical hole, outlines that hole with a dashed white ellipse, and raises events for next,
 * back, close and a support link. The hole's centre and radii come from four static fields that
 * only the constructor reads, so they must be set before the control is created. The constructor
 * adds the outline visual and the dark path to PanelDocumentsVaultSupport, then reverses the
 * panel's children so the path lies beneath the rest. SupportClicked hands this control instance
 * to its subscribers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf;

/// <summary>
///     Interaction logic for GuideDocumentsVaultSupport.xaml
/// </summary>
public partial class GuideDocumentsVaultSupport : UserControl, ISwitchable
{
    public delegate void Back(int step);

    public delegate void HidePanel();

    public delegate void Next(int step);

    public delegate void Support(UserControl userControl);

    //******** GridDocumentsVaultSupport First ********

    // Fields
    private readonly Path PanelGridPath;

    // Public Fields
    public static int PunchHoleLocationX = 0;
    /// <summary>
    /// X and Y give the ellipse's centre, not its corner. Width and Height are radii, so the hole
    /// is twice as wide and twice as high as these values.
    /// </summary>
    public static int PunchHoleLocationY = 0;
    public static int PunchHoleWidth = 0;
    public static int PunchHoleHeight = 0;

    public GuideDocumentsVaultSupport()
    {
        InitializeComponent();
        TextBlockText.Text = Strings.UserGuide_SetScreenContent_For_more_information_and_instructions_in_our_Support_Center__;
        TextBlockNext.Text = Strings.ScreenTracking_MoveNext_Finish;
        TextBlockBack.Text = Strings.TxtGoBack;
        TextBlockClickHere.Text = Strings.UserGuide_SetScreenContent_click_here_;
        TextBlockText1.Text = Strings.EachScreenWillHaveThisHelpIconWithAdditionalInformation;
        TextBlockText1.Foreground = TextBlockText.Foreground = TextBlockBack.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);
        // Only the click-here text gets the stress colour. All other text blocks share one brush
        // built from Skin.TextColor.
        TextBlockClickHere.Foreground = new SolidColorBrush(Skin.TextColorStress);

        System.Windows.Media.DrawingVisual drawingVisualRectangle;
        drawingVisualRectangle = CreateDrawingVisualRectangle();
        var visual = new VisualHost { Visual = drawingVisualRectangle };
        PanelDocumentsVaultSupport.Children.Add(visual);

        // This runs after InitializeComponent, so it replaces any Name the XAML gave this control.
        this.Name = "SupportVaultDocuments";

        PanelGridPath = new Path
        {
            Name = "GridVaultDocSupport",
            Stroke = Brushes.Black,
            Fill = Brushes.Black,
            Opacity = Skin.Opacity,
            Margin = new Thickness(0),
            Stretch = Stretch.Fill,
            Width = this.Width,
            Height = this.Height
        };

        var mainRect = new RectangleGeometry(new Rect(0, 0, this.Width, this.Height));
        // For example, centre (300, 200) with radii 40 and 20 cuts a hole spanning x 260–340 and y
        // 180–220 out of the full rectangle. With the default zeros the hole is empty and the
        // overlay stays solid.
        var punchHole = new EllipseGeometry(new Point(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth,
            PunchHoleHeight);
        var combinedGeometry = Geometry.Combine(mainRect, punchHole, GeometryCombineMode.Exclude, null);
        PanelGridPath.Data = combinedGeometry;
        this.PanelDocumentsVaultSupport.Children.Add(PanelGridPath);
        //This fixes the z-position on images
        var list = new List<UIElement>();
        foreach (UIElement uiElement in this.PanelDocumentsVaultSupport.Children) list.Add(uiElement);

        // The children run [XAML children…, outline, dark path] before reversing and [dark path,
        // outline, XAML children in reverse order] after it. Since later children draw on top, the
        // overlay sits under the outline and the images.
        list.Reverse();

        PanelDocumentsVaultSupport.Children.Clear();
        foreach (var uiElement in list) PanelDocumentsVaultSupport.Children.Add(uiElement);
    }
    #region **** Event Handlers ****

    public event Next NextClicked;

    public event Back BackClicked;

    public event HidePanel HideClicked;
    public event Support SupportClicked;

    private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Sends 1 as the step, and does nothing when no handler is attached.
        NextClicked?.Invoke(1);
    }

    private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Sends -1. ImageDot_MouseDown also raises this event, but with a Tag-derived value.
        BackClicked?.Invoke(-1);
    }

    //******** GridDocumentsVaultSupport Third ********

    /// <summary>
    ///     Create a DrawingVisual that contains an ellipse.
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
        var group = new GeometryGroup();
        // This uses the same centre and radii as the overlay hole, so the dashed ellipse lies
        // exactly on the hole's edge.
        var ellipseGeometry = new EllipseGeometry(new Point(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth,
            PunchHoleHeight);
        // The group holds this one ellipse only, so the fill rule changes nothing here. The
        // transparent brush leaves the hole's inside clear.
        group.FillRule = FillRule.Nonzero;
        group.Children.Add(ellipseGeometry);
        drawingContext.DrawGeometry(Brushes.Transparent, activeBorder, group);
        // Persist the drawing content.
        drawingContext.Close();

        return drawingVisual;
    }

    private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
    {
        HideClicked?.Invoke();
    }

    private void OnSupportClicked(object sender, MouseButtonEventArgs e)
    {
        // Subscribers receive this control instance as the argument.
        SupportClicked?.Invoke(this);
    }
    #endregion

    #region ISwitchable Members

    /// <summary>
    /// The switch state is ignored, because this step keeps no state.
    /// </summary>
    public void ForwardedObjectState(object state)
    {
    }

    #endregion



    #region Event Handlers

    private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
    {
        var sourceImage = (Image)sender;
        if (sourceImage?.Tag != null)
        {
            var tag = sourceImage.Tag;
            var result = 0;
            try
            {
                // A Tag of 2 or "2" yields 2. A Tag that cannot be converted throws, the exception
                // is swallowed, and result stays 0.
                result = Convert.ToInt32(tag); // Possible exception
            }
            catch (Exception)
            {
            }

            // BackClicked fires even when conversion failed, so its subscribers can receive 0 as
            // well as -1 from the left arrow.
            BackClicked?.Invoke(result);
        }
    }

    #endregion
}
