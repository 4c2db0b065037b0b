/*
 * ArrayAdapter whose enabled state and row view can be overridden per position by optional
 * delegates, inflating each row from a fixed item layout.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace App.Droid.Views
{
    public class ArrayAdapterFuncional<T> : ArrayAdapter<T>
    {
        public Func<int, bool> IsEnabledDelegate { get; set; }

        public Func<int, View, ViewGroup, View> GetViewDelegate { get; set; }

        public ArrayAdapterFuncional(Context context, IList<T> objects) : 
            base(context, SelectDialogItemMaterialView.ResourceId, objects) {}

        public override bool IsEnabled(int position)
        {
            return IsEnabledDelegate?.Invoke(position) ?? base.IsEnabled(position);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = base.GetView(position, convertView, parent);
            // The delegate receives the row built by the base class and may return a replacement;
            // a null delegate or a null result keeps the base row.
            return GetViewDelegate?.Invoke(position, view, parent) ?? view;
        }
    }
}
