/*
 * Collects items and groups them by Label for sectioned lists.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;

namespace VinMobileA
{
    public class ListItemCollection<T> : IEnumerable<T> where T : IHasLabel, IComparable<T>
    {
        List<T> values = new List<T>();

        public ListItemCollection()
        {
        }

        public void Add(T value)
        {
            values.Add(value);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public Dictionary<string, List<T>> GetSortedData()
        {
            // Orders by Label and then by ToString before grouping. For example, Ford, Fiat and
            // BMW labelled by first letter give B: [BMW] and F: [Fiat, Ford].
            return values.OrderBy(v => v.Label)
                .ThenBy(v => v.ToString())
                .GroupBy(v => v.Label)
                .ToDictionary(g => g.Key, g => g.ToList());
        }
    }
}
