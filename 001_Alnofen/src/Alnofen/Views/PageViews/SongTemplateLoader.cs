namespace Alnofen.Views.PageViews
{
    /// <summary>
    /// The verse rows of SongView: the template that HymnView.SongTemplate builds.
    /// </summary>
    public class SongTemplateLoader
    {
        public HymnView root;
        public object[] parentValues;

        /// <summary>
        /// Every call builds a new content tree from root's SongTemplate.
        /// </summary>
        public object LoadDataTemplate()
        {
            return root.SongTemplate().CreateContent();
        }
    }
}
