/*
 * Builds the closing support page of a guided walkthrough. The page shows localized text, a dark
 * translucent overlay covering the whole control except an elliptical hole, and a dashed white
 * ellipse tracing that hole. The constructor reads the hole from four static fields only once, so
 * they must be set before construction. The arrows, close image, dots and click-here text only
 * raise events. SupportClicked hands this control itself to its subscriber.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using OpacityWindowWpf;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf {
	public partial class GuideSettings3RdSupport : UserControl, ISwitchable {
		public delegate void Next(int step);

		public delegate void Back(int step);

		public delegate void HidePanel();

		public delegate void Support(UserControl userControl);


		private readonly Path PanelGridPath;

		/// <summary>
		/// Both geometries pass these values to EllipseGeometry, so X and Y are the ellipse's
		/// center and Width and Height are its radii, not its full size. They are shared by all
		/// instances and read only in the constructor.
		/// </summary>
		public static int PunchHoleLocationX;
		public static int PunchHoleLocationY;
		public static int PunchHoleWidth;
		public static int PunchHoleHeight;


		public GuideSettings3RdSupport() {
			InitializeComponent();

			TextBlockText.Text = Strings.UserGuide_SetScreenContent_For_more_information_and_instructions_in_our_Support_Center__;
			TextBlockNext.Text = Strings.ScreenTracking_MoveNext_Finish;
			TextBlockBack.Text = Strings.TxtGoBack;
			TextBlockClickHere.Text = Strings.UserGuide_SetScreenContent_click_here_;
			TextBlockText1.Text = Strings.EachScreenWillHaveThisHelpIconWithAdditionalInformation;

			TextBlockBack.Foreground =
			TextBlockNext.Foreground = TextBlockText.Foreground = TextBlockText1.Foreground = new SolidColorBrush(Skin.TextColor);
			TextBlockClickHere.Foreground = new SolidColorBrush(Skin.TextColorStress);

			var drawingVisual = CreateDrawingVisualRectangle();
			PanelDocumentsVaultSupport.Children.Add(new VisualHost {
				Visual = drawingVisual
			});

			Name = "SupportSettings3Rd";

			PanelGridPath = new Path {
				Name = "GridVaultDocSupport",
				Stroke = Brushes.Black,
				Fill = Brushes.Black,
				Opacity = Skin.Opacity,
				Margin = new Thickness(0),
				Stretch = Stretch.Fill,
				Width = Width,
				Height = Height
			};

			var geometryRec = new RectangleGeometry(new Rect(0, 0, Width, Height));
			// Example: center (400, 300) with Width 30 and Height 20 cuts a hole spanning x 370 to
			// 430 and y 280 to 320, which is twice the stored sizes.
			var geometryPath = new EllipseGeometry(new Point(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth,
				PunchHoleHeight);

			var newPathGeometry = Geometry.Combine(geometryRec, geometryPath, GeometryCombineMode.Exclude, null);

			PanelGridPath.Data = newPathGeometry;

			PanelDocumentsVaultSupport.Children.Add(PanelGridPath);

			var childs = new List<UIElement>();

			foreach (UIElement element in PanelDocumentsVaultSupport.Children) {
				childs.Add(element);
			}

			// Later panel children draw on top, so after reversal the overlay path renders beneath
			// the dashed ellipse. Any children declared in markup also end up in reverse order.
			childs.Reverse();

			PanelDocumentsVaultSupport.Children.Clear();

			foreach (UIElement element in childs) {
				PanelDocumentsVaultSupport.Children.Add(element);
			}
		}


		public event Next NextClicked;
		public event Back BackClicked;
		public event HidePanel HideClicked;
		public event Support SupportClicked;


		private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e) {
			NextClicked?.Invoke(1);
		}

		private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e) {
			BackClicked?.Invoke(-1);
		}

		private DrawingVisual CreateDrawingVisualRectangle() {
			var drawingVisual = new DrawingVisual();
			var drawingContext = drawingVisual.RenderOpen();

			var pen = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), 1.5) {
				DashStyle = DashStyles.Dash
			};

			// The group holds only the hole ellipse. It is drawn with a transparent fill and a
			// dashed 1.5-wide pen, so only the outline shows over the darkened area.
			var drawGroup = new GeometryGroup {
				FillRule = FillRule.Nonzero
			};

			var geometryPath = new EllipseGeometry(new Point(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth,
				PunchHoleHeight);

			drawGroup.Children.Add(geometryPath);

			drawingContext.DrawGeometry(Brushes.Transparent, pen, drawGroup);
			drawingContext.Close();

			return drawingVisual;
		}

		private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e) {
			HideClicked?.Invoke();
		}

		private void OnSupportClicked(object sender, MouseButtonEventArgs e) {
			SupportClicked?.Invoke(this);
		}

		public void ForwardedObjectState(object state) {
		}

		private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e) {
			var dot = (Image)sender;

			if (dot?.Tag != null) {
				var index = dot.Tag;

				var index2 = 0;

				try {
					// A tag that Convert.ToInt32 rejects leaves index2 at 0. For example, "3"
					// yields 3 and "abc" yields 0. Listeners then receive this number through
					// BackClicked, where the left arrow sends -1.
					index2 = Convert.ToInt32(index);
				} catch (Exception) {
				}

				BackClicked?.Invoke(index2);
			}
		}
	}
}
