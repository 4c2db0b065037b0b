/*
 * Holds the views of one section header row, looked up once by ID when the holder is created so
 * binding does not search the view tree again. A field is null when the inflated layout lacks that
 * ID; the sectioned adapter checks Subtitle, Details and Icon for null but not Title.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace App.Droid.Utils
{
    public class SectionViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        public ImageView Icon;
        public TextView Title;
        public TextView Subtitle;
        public TextView Details;
        public ViewGroup Root;

        public SectionViewHolder(View view) : base(view)
        {
            Root = view.FindViewById<ViewGroup>(Resource.Id.Root);
            Icon = view.FindViewById<ImageView>(Resource.Id.SectionIcon);
            Title = view.FindViewById<TextView>(Resource.Id.SectionTitle);
            Subtitle = view.FindViewById<TextView>(Resource.Id.SectionSubtitle);
            Details = view.FindViewById<TextView>(Resource.Id.SectionDetails);
        }
    }
}
