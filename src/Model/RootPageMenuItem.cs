/*
 * A menu entry: an id, a shown title and the Type of page it targets.
 */
using System;

namespace UAEOffersApp.Model
{
    public class RootPageMenuItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public Type TargetType { get; set; }
    }
}
