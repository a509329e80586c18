using System.Collections.Generic;

namespace Alnofen.Models
{
    /// <summary>
    /// A group of favourite hymns
    /// </summary>
    public class FaveGroup
    {
        public FaveGroup() { }

        public string GroupName { get; set; }

        public bool HasSubGroup { get; set; }

        public string SubGroupName { get; set; }

        /// <summary>
        /// Description of the group ("3 hymns", "System group")
        /// </summary>
        public string Type { get; set; }

        public List<Hymn> AssociatedHymns { get; set; }
    }
}
