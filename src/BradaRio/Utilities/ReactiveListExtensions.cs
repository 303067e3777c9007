/*
 * Makes a reactive list match a new sequence in place, reassigning only the positions that differ,
 * appending extra items and trimming the leftover tail.
 */
using System.Collections.Generic;
using System.Linq;
using ReactiveUI.Legacy;

namespace BradaRio.Utilities
{
    public static class ReactiveListExtensions
    {
        public static void Replace<T>(this IReactiveList<T> list, IEnumerable<T> newItems)
        {
            var currentIndex = 0;
            
            foreach (var newItem in newItems)
            {
                if (currentIndex < list.Count)
                {
                    // Equal items are not reassigned.
                    if (!Equals(list[currentIndex], newItem)) list[currentIndex] = newItem;
                }
                else
                {
                    list.Add(newItem);
                }

                currentIndex++;
            }

            // Example: [a, b, c, d] with the new items [a, x] replaces index 1 and then removes
            // two items starting at index 2.
            if (list.Count > currentIndex)
            {
                list.RemoveRange(currentIndex, list.Count - currentIndex);
            }
        }
    }
}
