// Stand-in for AndroidX.ConstraintLayout.Widget.ConstraintHelper / Group (androidx.constraintlayout): a helper refers to
// sibling views by id (app:constraint_referenced_ids or AddView); a Group passes its visibility on to them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.ConstraintLayout.Widget
{
    public abstract class ConstraintHelper : View
    {
        readonly List<int> referencias = new List<int>();

        protected ConstraintHelper(Context context) : base(context) { }
        protected ConstraintHelper(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var ids = attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "constraint_referenced_ids");
            if (string.IsNullOrEmpty(ids)) return;
            foreach (var nome in ids.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0))
                referencias.Add(Android.Host.Recursos.Id("id", nome));
        }
        protected ConstraintHelper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int[] GetReferencedIds() => referencias.ToArray();

        public void SetReferencedIds(int[] ids)
        {
            referencias.Clear();
            referencias.AddRange(ids);
        }

        public void AddView(View view)
        {
            if (view == this || view.Id == NoId || referencias.Contains(view.Id)) return;
            referencias.Add(view.Id);
        }

        public int RemoveView(View view)
        {
            int indice = referencias.IndexOf(view.Id);
            if (indice >= 0) referencias.RemoveAt(indice);
            return indice;
        }

        public bool ContainsId(int id) => referencias.Contains(id);

        protected IEnumerable<View> Referenciadas()
        {
            var pai = Parent as ViewGroup;
            if (pai == null) return Enumerable.Empty<View>();
            return referencias.Select(id => pai.FindViewById(id)).Where(v => v != null);
        }
    }

    public class Group : ConstraintHelper
    {
        public Group(Context context) : base(context) { }
        public Group(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Group(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected Group(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override ViewStates Visibility
        {
            get => base.Visibility;
            set
            {
                base.Visibility = value;
                // The visibility is copied only when it is set. The real Group reapplies its
                // visibility to the referenced views on each layout pass, so a later direct change
                // on one of them does not last there as it does here.
                foreach (var v in Referenciadas()) v.Visibility = value;
            }
        }
    }

    public abstract class VirtualLayout : ConstraintHelper
    {
        protected VirtualLayout(Context context) : base(context) { }
        protected VirtualLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected VirtualLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
