/*
 * ListView subclass with the three standard constructors, needed for creation from code and from
 * XML. Its OnSizeChanged override only calls the base, so it behaves like a plain ListView.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace App.Droid.Utils {
    public class ListViewIgnore : ListView {
        public ListViewIgnore(Context context) : base(context) {

        }

        public ListViewIgnore(Context context, IAttributeSet attrs) : base(context, attrs) {

        }

        public ListViewIgnore(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {

        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh) {
            base.OnSizeChanged(w, h, oldw, oldh);
        }

        
    }
}
