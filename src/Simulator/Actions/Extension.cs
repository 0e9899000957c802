/*
 * Supplies an iteration helper that calls an action with each element, the element before it and
 * its zero-based index.
 */
using System;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
    public static class Extension
    {
        public static void EachWithPreviousAndIndex<T>(this System.Collections.Generic.IEnumerable<T> enumerable, T defaultPrevious, Action<T, T, int> action)
        {
            var index = 0;
            // The first element receives defaultPrevious as its predecessor.
            var previous = defaultPrevious;
            foreach (var x in enumerable)
            {
                action(x, previous, index);
                previous = x;
                index++;
            }
        }
    }
}
