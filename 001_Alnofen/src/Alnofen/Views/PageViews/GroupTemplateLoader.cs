namespace Alnofen.Views.PageViews
{
    /// <summary>
    /// The group rows of Thelist (save to group): the template that HymnView.GroupTemplate builds.
    /// </summary>
    public class GroupTemplateLoader
    {
        public HymnView root;
        public object[] parentValues;

        /// <summary>
        /// Builds a new content tree on every call; root must be set before the first call.
        /// </summary>
        public object LoadDataTemplate()
        {
            return root.GroupTemplate().CreateContent();
        }
    }
}
