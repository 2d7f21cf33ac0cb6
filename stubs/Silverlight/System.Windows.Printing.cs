// Stand-in for Silverlight printing (System.Windows.Printing): instead of a printer, each page goes
// to standard output as "page N" and one line per row of each DataGrid on it.
using System.Linq;
using System.Windows.Controls;

namespace System.Windows.Printing
{
    public class PrintPageEventArgs : EventArgs
    {
        // A Letter sheet at 96 dpi.
        public Size PrintableArea { get { return new Size(816, 1056); } }

        public bool HasMorePages { get; set; }

        public UIElement PageVisual { get; set; }
    }

    public class PrintDocument
    {
        public event EventHandler<PrintPageEventArgs> PrintPage;

        public void Print(string documentName)
        {
            int pageNumber = 0;
            PrintPageEventArgs page;
            do
            {
                page = new PrintPageEventArgs();
                PrintPage(this, page);
                Console.WriteLine("page " + ++pageNumber);
                Write(page.PageVisual);
            } while (page.HasMorePages);
        }

        static void Write(UIElement element)
        {
            DataGrid grid = element as DataGrid;
            if (grid != null)
            {
                foreach (object item in grid.Items)
                {
                    Console.WriteLine(string.Join(" | ", item.GetType().GetProperties().Select(p => p.GetValue(item))));
                }
            }
            foreach (UIElement child in element.Elements) { Write(child); }
        }
    }
}
