// Stand-in for Android.Widget.ListView (Mono.Android): its children are the header views, a view for every item of
// the adapter and the footer views, in that order.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class ListView : AbsListView
    {
        readonly List<View> _cabecalhos = new List<View>();
        readonly List<View> _rodapes = new List<View>();

        protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        internal override int Cabecalhos => _cabecalhos.Count;
        public int HeaderViewsCount => _cabecalhos.Count;
        public int FooterViewsCount => _rodapes.Count;
        public override int Count => base.Count + _cabecalhos.Count + _rodapes.Count;

        public Drawable Divider { get; set; }
        public int DividerHeight { get; set; }
        public bool ItemsCanFocus { get; set; }

        public virtual void AddHeaderView(View v) => AddHeaderView(v, null, true);
        /// <summary>
        /// data and isSelectable are ignored, and the header becomes a child view here; Android
        /// instead wraps the adapter in a HeaderViewListAdapter.
        /// </summary>
        public virtual void AddHeaderView(View v, Java.Lang.Object data, bool isSelectable)
        {
            AddView(v, _cabecalhos.Count);
            _cabecalhos.Add(v);
        }

        public virtual bool RemoveHeaderView(View v)
        {
            if (!_cabecalhos.Remove(v)) return false;
            RemoveView(v);
            return true;
        }

        public virtual void AddFooterView(View v) => AddFooterView(v, null, true);
        public virtual void AddFooterView(View v, Java.Lang.Object data, bool isSelectable)
        {
            AddView(v);
            _rodapes.Add(v);
        }

        public virtual bool RemoveFooterView(View v)
        {
            if (!_rodapes.Remove(v)) return false;
            RemoveView(v);
            return true;
        }

        // In touch mode ListView.setSelection only brings the item to the top.
        public override void SetSelection(int position) => MostrarAPartirDe(position);
        /// <summary>
        /// The y offset is ignored here; Android places the item y pixels below the list's top.
        /// </summary>
        public virtual void SetSelectionFromTop(int position, int y) => MostrarAPartirDe(position);
    }
}
