/*
 * Holder for an error row: it only wraps the given view and binds no data.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;

namespace App.Droid.Pedidos.GradeV3
{
    using Android.Views;

    public class GradeV3ViewDeErro : RecyclerView.ViewHolder
    {
        public GradeV3ViewDeErro(View itemView, ViewGroup parent) : base(itemView)
        {
        }
    }
}
