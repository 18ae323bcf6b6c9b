/*
 * Draws watermark content as a half-transparent layer over a control that ignores mouse input and
 * follows the control's visibility.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace zenlavio.Watermark {
    class WatermarkAdorner : Adorner {
        readonly ContentPresenter contentPresenter;

        public WatermarkAdorner(UIElement adornedElement, object watermark)
            : base(adornedElement) {
            IsHitTestVisible = false;

            contentPresenter = new ContentPresenter();
            contentPresenter.Content = watermark;
            contentPresenter.Opacity = 0.5;
            // Offsets by the control's margin plus padding so the watermark starts where the
            // control's content starts.
            contentPresenter.Margin = new Thickness(Control.Margin.Left + Control.Padding.Left, Control.Margin.Top + Control.Padding.Top, 0, 0);

            // Items controls other than combo boxes show the watermark centred instead of at the
            // top left.
            if (Control is ItemsControl && !(Control is ComboBox)) {
                contentPresenter.VerticalAlignment = VerticalAlignment.Center;
                contentPresenter.HorizontalAlignment = HorizontalAlignment.Center;
            }

            // Visibility is bound to the adorned element's IsVisible, so the watermark hides
            // whenever the control does.
            Binding b = new Binding("IsVisible");
            b.Source = adornedElement;
            b.Converter = new BooleanToVisibilityConverter();
            this.SetBinding(VisibilityProperty, b);
        }

        protected override int VisualChildrenCount { get { return 1; } }

        /// <summary>
        /// The cast throws if the adorned element is not a Control, so only controls can carry this
        /// adorner.
        /// </summary>
        Control Control { get { return (Control)AdornedElement; } }

        protected override Visual GetVisualChild(int index) { return contentPresenter; }

        protected override Size MeasureOverride(Size constraint) {
            // Measures the content against the control's rendered size and reports that size, so
            // the adorner covers exactly the control.
            contentPresenter.Measure(Control.RenderSize);
            return Control.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize) {
            contentPresenter.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
