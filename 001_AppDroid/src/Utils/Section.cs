/*
 * Describes a section of a sectioned list at a position among the actual items, with display text
 * and an icon; sections sort by that position.
 */
using System;

namespace App.Droid.Utils
{
    public class Section : IComparable<Section>
    {
        public int ActualPosition = 0;
        public int Icon = 0;
        /// <summary>
        /// Not set by the constructor; it keeps 0 unless assigned later.
        /// </summary>
        public int PositionConsideringSections;
        public string Title = "";
        public string Subtitle = "";
        public string Details = "";

        public Section(int actualPosition, int icon = 0,
            string title = "", string subtitle = "", string details = "")
        {
            ActualPosition = actualPosition;
            Icon = icon;
            Title = title;
            Subtitle = subtitle;
            Details = details;
        }

        /// <summary>
        /// Orders ascending by ActualPosition: this at 5 against another at 3 gives 1, equal
        /// positions give 0.
        /// </summary>
        public int CompareTo(Section o1)
        {
            var o2 = this;
            return o1.ActualPosition != o2.ActualPosition ? o2.ActualPosition >= o1.ActualPosition ? 1 : -1 : 0;
        }
    }
}
