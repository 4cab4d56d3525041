/*
 * Hosts one Visual inside the element tree. VisualChildrenCount reports 0 or 1 depending on
 * whether Visual is set, and GetVisualChild returns it for any index.
 */
using OpacityWindowWpf.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace OpacityWindowWpf
{
    public class VisualHost : UIElement
    {
        public Visual Visual { get; set; }

        protected override int VisualChildrenCount
        {
            get { return (this.Visual == null) ? 0 : 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return this.Visual;
        }
    }
}
