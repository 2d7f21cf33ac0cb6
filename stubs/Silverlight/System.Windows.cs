// Stand-in for the Silverlight runtime (System.Windows), the host this library runs in: only the
// members the library calls. Elements measure 0 high but for what they hold.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace System.Windows
{
    public static class MessageBox
    {
        public static void Show(string messageBoxText)
        {
            Console.WriteLine(messageBoxText);
        }
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }

        public double Width { get; set; }

        public double Height { get; set; }
    }

    public class UIElement
    {
        public Size DesiredSize { get; private set; }

        // An element is as high as its own rows and everything it holds, one below the other.
        public void Measure(Size availableSize)
        {
            double height = OwnHeight;
            foreach (UIElement child in Elements)
            {
                child.Measure(availableSize);
                height += child.DesiredSize.Height;
            }
            DesiredSize = new Size(availableSize.Width, height);
        }

        internal virtual double OwnHeight { get { return 0; } }

        internal virtual IEnumerable<UIElement> Elements { get { return Enumerable.Empty<UIElement>(); } }

        internal virtual void AddChild(UIElement child) { }
    }

    public class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public object DataContext { get; set; }

        public object FindName(string name)
        {
            object element;
            names.TryGetValue(name, out element);
            return element;
        }
    }

    public class Application
    {
        // Reads the component's XAML ("/assembly;component/file.xaml") from the component's
        // assembly, where it is embedded under its file name, and builds the elements below the root.
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string location = resourceLocator.OriginalString;
            string resourceName = location.Substring(location.IndexOf(";component/") + ";component/".Length);
            using (Stream xaml = component.GetType().Assembly.GetManifestResourceStream(resourceName))
            {
                Build((FrameworkElement)component, (UIElement)component, XElement.Load(xaml));
            }
        }

        static void Build(FrameworkElement root, UIElement parent, XElement xaml)
        {
            XName xName = XName.Get("Name", "http://schemas.microsoft.com/winfx/2006/xaml");
            foreach (XElement tag in xaml.Elements())
            {
                Type type = typeof(Application).Assembly.GetType("System.Windows.Controls." + tag.Name.LocalName);
                UIElement element = (UIElement)Activator.CreateInstance(type);
                if (tag.Attribute(xName) != null) { root.names[tag.Attribute(xName).Value] = element; }
                parent.AddChild(element);
                Build(root, element, tag);
            }
        }
    }
}
