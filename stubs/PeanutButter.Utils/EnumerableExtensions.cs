// Stand-in for the PeanutButter.Utils package, which the registry does not serve: only IsEmpty().
using System.Collections.Generic;
using System.Linq;

namespace PeanutButter.Utils
{
    public static class EnumerableExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> source) => !source.Any();
    }
}
