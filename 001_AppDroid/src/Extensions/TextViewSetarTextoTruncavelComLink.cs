/*
 * Sets text on a TextView with web URLs turned into clickable spans, and handles taps on links
 * with its own touch listener. The listener maps the touch point to a character offset in the text
 * layout. It highlights the link on press and fires it on release. Touches that land off a link
 * clear the selection and fall through to the view.
 */
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Text.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Linq;

namespace App.Droid.Extensions
{
    public static class TextViewSetarTextoTruncavelComLink
    {
        public static void SetarTextoTruncavelComLink(this TextView @this, string texto)
        { 
            // Null text becomes an empty string.
            var spannableString = new SpannableString(texto ?? "");
            Linkify.AddLinks(spannableString, MatchOptions.WebUrls);
            @this.SetOnTouchListener(new TouchTextView(spannableString));
            @this.SetText(spannableString, TextView.BufferType.Normal);
        }

        /// <summary>
        /// Holds the spannable built in SetarTextoTruncavelComLink. Character offsets come from the
        /// view's layout, while spans and the selection are read from and set on this object.
        /// </summary>
        class TouchTextView : Java.Lang.Object, View.IOnTouchListener
        {
            ISpannable spannable;
            public TouchTextView(ISpannable spannable)
            {
                this.spannable = spannable;
            }

            public bool OnTouch(View v, MotionEvent e)
            {
                var action = e.Action;

                // Views that are not TextViews are left unhandled.
                if (!(v is TextView)) return false;

                var widget = v as TextView;
                if (action == MotionEventActions.Up || action == MotionEventActions.Down)
                {
                    var x = System.Convert.ToInt32(Java.Lang.Math.Round(e.GetX()));
                    var y = System.Convert.ToInt32(Java.Lang.Math.Round(e.GetY()));

                    // Converts the touch point to text coordinates by subtracting padding and
                    // adding scroll. For example, x 120 with left padding 20 and ScrollX 0 gives
                    // 100.
                    x -= widget.TotalPaddingLeft;
                    y -= widget.TotalPaddingTop;
                    x += widget.ScrollX;
                    y += widget.ScrollY;

                    var layout = widget.Layout;
                    int line = layout.GetLineForVertical(y);
                    int off = layout.GetOffsetForHorizontal(line, x);
                    // A zero-width query at the offset finds the ClickableSpans that cover that
                    // character.
                    var link = spannable.GetSpans(off, off, Java.Lang.Class.FromType(typeof(ClickableSpan))).Cast<ClickableSpan>().ToList();

                    if (link.Count > 0)
                    {
                        if (action == MotionEventActions.Up)
                        {
                            link.First().OnClick(widget);
                        }
                        else if (action == MotionEventActions.Down)
                        {
                            // On press, the whole range of the first link is selected as a
                            // highlight.
                            Selection.SetSelection(spannable,
                                spannable.GetSpanStart(link.First()),
                                spannable.GetSpanEnd(link.First()));
                        }

                        // Returning true consumes touches on a link so the view does not also
                        // handle them.
                        return true;
                    }
                    else
                    {
                        Selection.RemoveSelection(spannable);
                    }
                }

                // Other actions, such as moves, and touches with no link under them fall through
                // to the view.
                return false;
            }
        }
    }
}
