// Stand-in for the Silverlight controls (System.Windows.Controls, and the SDK's DataGrid) that this
// library creates: only the members it calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace System.Windows.Controls
{
    public class Panel : FrameworkElement
    {
        private readonly List<UIElement> _children = new List<UIElement>();

        public List<UIElement> Children { get { return _children; } }

        internal override IEnumerable<UIElement> Elements { get { return _children; } }

        internal override void AddChild(UIElement child) { _children.Add(child); }
    }

    public class StackPanel : Panel
    {
    }

    public class UserControl : FrameworkElement
    {
        public UIElement Content { get; set; }

        internal override IEnumerable<UIElement> Elements { get { return Content == null ? new UIElement[0] : new[] { Content }; } }

        internal override void AddChild(UIElement child) { Content = child; }
    }

    public class Border : FrameworkElement
    {
        public UIElement Child { get; set; }

        internal override IEnumerable<UIElement> Elements { get { return Child == null ? new UIElement[0] : new[] { Child }; } }

        internal override void AddChild(UIElement child) { Child = child; }
    }

    // One header row and one row per item, each 25 high; its columns are the items' public properties.
    public class DataGrid : FrameworkElement
    {
        public IEnumerable ItemsSource { get; set; }

        internal IEnumerable<object> Items { get { return ItemsSource == null ? new object[0] : ItemsSource.Cast<object>(); } }

        internal override double OwnHeight { get { return 25 * (1 + Items.Count()); } }
    }
}
