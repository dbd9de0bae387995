/*
 * Adds a sequence to an ObservableCollection one item at a time, so observers receive one change
 * notification per item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UAEOffersApp.Common
{
    public static class Extensions
    {
        public static void AddRange<T>(this ObservableCollection<T> oc, IEnumerable<T> collection)
        {
            // A null source throws at once, before anything is added; an empty source adds
            // nothing.
            if (collection == null) throw new ArgumentNullException("collection");

            foreach (var item in collection) oc.Add(item);
        }
    }
}
