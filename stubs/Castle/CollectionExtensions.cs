// Stand-in for the one Castle.Core.Internal extension the GUI calls: Castle.Core 5, which the EF Core
// proxies need, no longer offers it.
using System.Collections;

namespace Castle.Core.Internal
{
    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty(this IEnumerable? items)
        {
            return items == null || !items.GetEnumerator().MoveNext();
        }
    }
}
