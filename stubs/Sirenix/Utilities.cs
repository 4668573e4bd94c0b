// Stand-in for Odin's Sirenix.Utilities: the ForEach extension over any sequence (arrays,
// dictionaries...).
using System;
using System.Collections.Generic;

namespace Sirenix.Utilities
{
    public static class LinqExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
        }
    }
}
