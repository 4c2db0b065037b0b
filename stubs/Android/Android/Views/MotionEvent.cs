// Stand-in for Android.Views.MotionEvent / KeyEvent / DragEvent (Mono.Android): the touch and key events the device sends.
using System;

namespace Android.Views
{
    public abstract class InputEvent : Java.Lang.Object
    {
        public long EventTime { get; protected set; }
    }

    public sealed class MotionEvent : InputEvent
    {
        float[] _xs = { 0f }, _ys = { 0f };
        MotionEvent() { }

        /// <summary>
        /// The metaState argument is ignored in this stub.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
            => new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, _xs = new[] { x }, _ys = new[] { y }, RawX = x, RawY = y };
        public static MotionEvent Obtain(MotionEvent other)
            => new MotionEvent { DownTime = other.DownTime, EventTime = other.EventTime, Action = other.Action, _xs = (float[])other._xs.Clone(), _ys = (float[])other._ys.Clone(), RawX = other.RawX, RawY = other.RawY };
        /// <summary>Stand-in helper: an event of several fingers at once (xs[i], ys[i]), for pinch gestures.</summary>
        public static MotionEvent ComPonteiros(MotionEventActions action, float[] xs, float[] ys)
        {
            var agora = Environment.TickCount64;
            return new MotionEvent { DownTime = agora, EventTime = agora, Action = action, _xs = xs, _ys = ys, RawX = xs[0], RawY = ys[0] };
        }

        public MotionEventActions Action { get; set; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        public int ActionIndex => ((int)Action & (int)MotionEventActions.PointerIndexMask) >> (int)MotionEventActions.PointerIndexShift;
        public long DownTime { get; private set; }
        public float RawX { get; private set; }
        public float RawY { get; private set; }
        public float X => GetX();
        public float Y => GetY();
        public int PointerCount => _xs.Length;
        /// <summary>The focus (mean) of the pointers.</summary>
        public float GetX() => _xs.Length == 1 ? _xs[0] : System.Linq.Enumerable.Average(_xs);
        /// <summary>
        /// With several pointers the mean is returned, while Android returns the position of
        /// pointer 0.
        /// </summary>
        public float GetY() => _ys.Length == 1 ? _ys[0] : System.Linq.Enumerable.Average(_ys);
        public float GetX(int pointerIndex) => _xs[pointerIndex];
        public float GetY(int pointerIndex) => _ys[pointerIndex];
        /// <summary>
        /// The pointer index is returned as the id, whereas Android keeps ids that can differ from
        /// the indexes.
        /// </summary>
        public int GetPointerId(int pointerIndex) => pointerIndex;
        /// <summary>The distance between the first two pointers (0 with one).</summary>
        internal float Vao => _xs.Length < 2 ? 0f : (float)Math.Sqrt(Math.Pow(_xs[1] - _xs[0], 2) + Math.Pow(_ys[1] - _ys[0], 2));
        public void SetLocation(float x, float y) => OffsetLocation(x - GetX(), y - GetY());
        public void OffsetLocation(float deltaX, float deltaY)
        {
            for (int i = 0; i < _xs.Length; i++) { _xs[i] += deltaX; _ys[i] += deltaY; }
        }
        /// <summary>
        /// Recycling does nothing in this stub; Android returns the event to its pool.
        /// </summary>
        public void Recycle() { }
    }

    public class KeyEvent : InputEvent
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
        public int RepeatCount { get; set; }
        /// <summary>
        /// Shift is always false here, and UnicodeChar is set only for the digit keys, while
        /// Android derives both from the meta state and the key map.
        /// </summary>
        public virtual bool IsShiftPressed => false;
        public virtual int UnicodeChar => KeyCode >= Keycode.Num0 && KeyCode <= Keycode.Num9 ? '0' + (KeyCode - Keycode.Num0) : 0;
    }

    public class DragEvent : Java.Lang.Object
    {
        public DragAction Action { get; set; }
        public float GetX() => X;
        public float GetY() => Y;
        public float X { get; set; }
        public float Y { get; set; }
    }

    public enum DragAction { Started = 1, Location = 2, Drop = 3, Ended = 4, Entered = 5, Exited = 6 }

    public interface IContextMenu : IMenu
    {
        IContextMenu SetHeaderTitle(string title);
    }
}
