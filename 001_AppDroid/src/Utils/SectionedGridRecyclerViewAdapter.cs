/*
 * Wraps an existing RecyclerView adapter and inserts section header rows among its items, without
 * the wrapped adapter knowing about them. SetSections records where each header lands in the
 * combined list, in a SparseArray keyed by that combined position. Every other callback asks
 * IsSectionHeader, then either handles the header itself or converts the position back and
 * delegates to the wrapped adapter. View types of wrapped items are shifted up by one so they
 * never equal SectionType. Positions are computed only in SetSections, so they reflect the wrapped
 * data as it stood at that call.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;
using AndroidX.AppCompat.Content.Res;
using AndroidX.RecyclerView.Widget;

namespace App.Droid.Utils
{
    public class SectionedGridRecyclerViewAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        public Context Context;
        /// <summary>
        /// Never assigned, so it keeps the default 0; wrapped view types are offset by one for this
        /// reason.
        /// </summary>
        public static readonly int SectionType;
        public int SectionResourceId;
        public LayoutInflater LayoutInflater;
        public AndroidX.RecyclerView.Widget.RecyclerView.Adapter BaseAdapter;
        private readonly int _iconeSection;
        public AndroidX.RecyclerView.Widget.RecyclerView RecyclerView;
        /// <summary>
        /// When false, ItemCount reports 0, so the list shows nothing, headers included.
        /// </summary>
        public bool Valid = true;
        /// <summary>
        /// The key is the header's position in the combined list; the value carries its
        /// ActualPosition, the index of the wrapped item it precedes, and its display text.
        /// </summary>
        public SparseArray<Section> Sections = new SparseArray<Section>();

        public SectionedGridRecyclerViewAdapter(Context context, int sectionResourceId, AndroidX.RecyclerView.Widget.RecyclerView recyclerView, AndroidX.RecyclerView.Widget.RecyclerView.Adapter baseAdapter, int iconeSection)
        {
            LayoutInflater = (LayoutInflater)context.GetSystemService("layout_inflater");
            SectionResourceId = sectionResourceId;
            BaseAdapter = baseAdapter;
            _iconeSection = iconeSection;
            Context = context;
            RecyclerView = recyclerView;
        }

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int typeView)
        {
            // Subtracting one undoes the offset added in GetItemViewType, so the wrapped adapter
            // sees its own type values.
            return typeView == SectionType
                       ? new SectionViewHolder(LayoutInflater.From(Context).Inflate(SectionResourceId, parent, false))
                       : BaseAdapter.OnCreateViewHolder(parent, typeView - 1);
        }

        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder sectionViewHolder, int position)
        {
            if (IsSectionHeader(position))
            {
                var viewHolder = (SectionViewHolder)sectionViewHolder;
                var section = Sections.Get(position);
                
                OnBindSectionHeader(viewHolder, section, position);
            }
            else
            {
                BaseAdapter.OnBindViewHolder(sectionViewHolder, ConvertPositionToPositionWithoutConsideringSections(position));
            }
        }

        /// <summary>
        /// Virtual so subclasses can bind headers differently. Null or empty texts hide their view
        /// instead of leaving blank space; Title is written without a null check, so the header
        /// layout must contain it.
        /// </summary>
        public virtual void OnBindSectionHeader(SectionViewHolder viewHolder, Section section, int position)
        {
            viewHolder.Title.Text = section.Title;
            viewHolder.Title.Visibility = string.IsNullOrEmpty(section.Title) ? ViewStates.Gone : ViewStates.Visible;

            if (viewHolder.Subtitle != null)
            {
                viewHolder.Subtitle.Text = section.Subtitle;
                viewHolder.Subtitle.Visibility = string.IsNullOrEmpty(section.Subtitle) ? ViewStates.Gone : ViewStates.Visible;
            }

            if (viewHolder.Details != null)
            {
                viewHolder.Details.Text = section.Details;
                viewHolder.Details.Visibility = string.IsNullOrEmpty(section.Details) ? ViewStates.Gone : ViewStates.Visible;
            }

            if (viewHolder.Icon != null)
            {
                // An icon resource id of 0 means no icon, and the view is hidden.
                if (_iconeSection != 0)
                {
                    viewHolder.Icon.SetImageDrawable(AppCompatResources.GetDrawable(Context, _iconeSection));
                    viewHolder.Icon.Visibility = ViewStates.Visible;
                }
                else
                {
                    viewHolder.Icon.Visibility = ViewStates.Gone;
                }
            }
        }

        public override int GetItemViewType(int position)
        {
            // Example: a wrapped item of type 0 is reported as 1, which keeps it distinct from
            // SectionType 0.
            return IsSectionHeader(position) ? SectionType : BaseAdapter.GetItemViewType(ConvertPositionToPositionWithoutConsideringSections(position)) + 1;
        }

        /// <summary>
        /// Sorts the caller's array in place. The offset math below needs the sections in ascending
        /// ActualPosition order, so the Section comparison has to order them that way.
        /// </summary>
        public void SetSections(Section[] sections)
        {
            Sections.Clear();
            Array.Sort(sections);

            var offset = 0; // offset que deve ser computado na posição para pegar o index da seção

            foreach (var section in sections)
            {
                // Each earlier header pushes later ones down by one row. Example: ActualPositions
                // 0 and 3 give combined positions 0 and 4, because the header at 0 takes a row
                // before item 3. Two sections with the same ActualPosition get consecutive
                // positions, and both appear before that item.
                section.PositionConsideringSections = section.ActualPosition + offset;

                // Keys arrive in increasing order, so Append can add each entry at the end of the
                // sorted key array.
                Sections.Append(section.PositionConsideringSections, section);

                ++offset;
            }

                NotifyDataSetChanged();
        }

        /// <summary>
        /// Adds one for each header whose ActualPosition is at or before the wrapped index. Example
        /// with headers at ActualPositions 0 and 3: wrapped item 2 becomes 3 and wrapped item 3
        /// becomes 5.
        /// </summary>
        public int ConvertPositionToPositionConsideringSections(int itemPositionWithoutConsideringSections)
        {
            int offset = 0;

            for (var i = 0; i < Sections.Size(); i++)
            {
                // Stopping at the first later header relies on SparseArray's ValueAt iterating in
                // ascending key order.
                if (Sections.ValueAt(i).ActualPosition > itemPositionWithoutConsideringSections)
                {
                    break;
                }

                ++offset;
            }

            return itemPositionWithoutConsideringSections + offset;
        }

        /// <summary>
        /// Inverse of the method above: subtracts one for each header at or before the combined
        /// position, and returns -1 for a header, which has no wrapped item. Example with headers
        /// at combined positions 0 and 4: position 1 gives 0 and position 5 gives 3.
        /// </summary>
        public int ConvertPositionToPositionWithoutConsideringSections(int itemPositionConsideringSections)
        {
            if (IsSectionHeader(itemPositionConsideringSections))
            {
                return -1;
            }

            int offset = 0;

            for (var i = 0; i < Sections.Size(); i++)
            {
                if (Sections.ValueAt(i).PositionConsideringSections > itemPositionConsideringSections)
                {
                    break;
                }

                --offset;
            }

            return itemPositionConsideringSections + offset;
        }

        public bool IsSectionHeader(int position) => Sections.Get(position) != null;

        public override long GetItemId(int position)
        {
            // Header ids count down from int.MaxValue by section index, so the second header gets
            // int.MaxValue - 1; they stay apart from wrapped ids only while those stay below that
            // range.
            return IsSectionHeader(position) ? int.MaxValue - Sections.IndexOfKey(position) : BaseAdapter.GetItemId(ConvertPositionToPositionWithoutConsideringSections(position));
        }

        public override int ItemCount
        {
            get
            {
                if (!Valid)
                {
                    return 0;
                }

                // Total rows are the wrapped items plus one row per header.
                return BaseAdapter.ItemCount + Sections.Size();
            }
        }
    }
}
