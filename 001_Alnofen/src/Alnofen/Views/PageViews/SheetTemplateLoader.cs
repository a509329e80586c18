using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alnofen.Views.PageViews
{
    /// <summary>
    /// The bottom sheet's content: HymnView.xaml, loaded into the page so that its handlers and bindings are the page's.
    /// </summary>
    public class SheetTemplateLoader
    {
        public HymnView root;
        public object[] parentValues;

        /// <summary>
        /// Loads HymnView.xaml into root only to take its content, then restores the page's
        /// content, because LoadFromXaml replaces root.Content.
        /// </summary>
        public object LoadDataTemplate()
        {
            var assembly = typeof(HymnView).Assembly;
            // First throws if no embedded resource name ends with HymnView.xaml.
            var name = assembly.GetManifestResourceNames().First(x => x.EndsWith("HymnView.xaml"));
            string xaml;
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                xaml = reader.ReadToEnd();

            var pageContent = root.Content;
            root.LoadFromXaml(xaml);
            var sheetContent = root.Content;
            root.Content = pageContent;
            return sheetContent;
        }
    }
}
