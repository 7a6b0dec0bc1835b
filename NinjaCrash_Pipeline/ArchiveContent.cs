using System.Collections.Generic;

namespace NinjaCrash.Pipeline
{
    /// <summary>
    /// The build-time side of <c>NinjaCrash.Archive</c>: named entries, each any serializable object.
    /// </summary>
    public sealed class ArchiveContent
    {
        public Dictionary<string, object> Entries = new Dictionary<string, object>();
    }
}
