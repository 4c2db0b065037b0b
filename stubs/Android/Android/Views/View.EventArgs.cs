// Stand-in for the EventArgs nested in Android.Views.View (Mono.Android): what each view event carries.
using System;

namespace Android.Views
{
    public partial class View
    {
        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }

        public class LayoutChangeEventArgs : EventArgs
        {
            public LayoutChangeEventArgs(int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
            {
                Left = left; Top = top; Right = right; Bottom = bottom;
                OldLeft = oldLeft; OldTop = oldTop; OldRight = oldRight; OldBottom = oldBottom;
            }
            public int Left { get; }
            public int Top { get; }
            public int Right { get; }
            public int Bottom { get; }
            public int OldLeft { get; }
            public int OldTop { get; }
            public int OldRight { get; }
            public int OldBottom { get; }
        }

        public class ScrollChangeEventArgs : EventArgs
        {
            public ScrollChangeEventArgs(View v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
            {
                V = v; ScrollX = scrollX; ScrollY = scrollY; OldScrollX = oldScrollX; OldScrollY = oldScrollY;
            }
            public View V { get; }
            public int ScrollX { get; }
            public int ScrollY { get; }
            public int OldScrollX { get; }
            public int OldScrollY { get; }
        }

        public class ViewAttachedToWindowEventArgs : EventArgs
        {
            public ViewAttachedToWindowEventArgs(View attachedView) { AttachedView = attachedView; }
            public View AttachedView { get; }
        }

        public class ViewDetachedFromWindowEventArgs : EventArgs
        {
            public ViewDetachedFromWindowEventArgs(View detachedView) { DetachedView = detachedView; }
            public View DetachedView { get; }
        }

        public class CapturedPointerEventArgs : EventArgs
        {
            public CapturedPointerEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class ContextClickEventArgs : EventArgs
        {
            public ContextClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class CreateContextMenuEventArgs : EventArgs
        {
            public CreateContextMenuEventArgs(IContextMenu menu, View v) { Menu = menu; V = v; }
            public IContextMenu Menu { get; }
            public View V { get; }
        }

        public class DragEventArgs : EventArgs
        {
            public DragEventArgs(bool handled, DragEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public DragEvent Event { get; }
        }

        public class GenericMotionEventArgs : EventArgs
        {
            public GenericMotionEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class HoverEventArgs : EventArgs
        {
            public HoverEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class SystemUiVisibilityChangeEventArgs : EventArgs
        {
            public SystemUiVisibilityChangeEventArgs(StatusBarVisibility visibility) { Visibility = visibility; }
            public StatusBarVisibility Visibility { get; }
        }

        public class UnhandledKeyEventEventArgs : EventArgs
        {
            public UnhandledKeyEventEventArgs(bool handled, KeyEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public KeyEvent Event { get; }
        }
    }
}
