/*
 * Turns a press and hold on a view into repeated callbacks. On touch down a runnable is scheduled
 * after the initial interval; each run schedules the next one after the throttle interval and then
 * raises onHeld. Lifting the finger stops the repeats and raises onRelease; a cancel stops them
 * without onRelease. Example: 500 ms initial and 100 ms throttle held for 800 ms raises onHeld at
 * 500, 600, 700 and 800 ms.
 */
using Android.OS;
using Android.Views;
using System;

namespace App.Droid.Utils
{
    public class OnTouchHeldDownListener : Java.Lang.Object, View.IOnTouchListener
    {
        Handler handler = new Handler();
        Java.Lang.Runnable handlerRunnable;
        TimeSpan _initialInterval;
        TimeSpan _throttleInterval;
        View _touchedView;

        event EventHandler _onHeld;
        event EventHandler _onRelease;

        public OnTouchHeldDownListener(TimeSpan initialInterval, TimeSpan throttleInterval, EventHandler onHeld, EventHandler onRelease)
        {
            handlerRunnable = new Java.Lang.Runnable(() =>
            {
                // If the view was released or disabled, repeating stops and the pressed look is
                // cleared.
                if (_touchedView == null || !_touchedView.Enabled)
                {
                    handler.RemoveCallbacks(handlerRunnable);
                    if (_touchedView != null)
                    {
                        _touchedView.Pressed = false;
                    }
                    _touchedView = null;
                    return;
                }

                // The next run is scheduled before onHeld runs, so a handler that disables the
                // view still stops the chain on the following run.
                handler.PostDelayed(handlerRunnable, Convert.ToInt32(_throttleInterval.TotalMilliseconds));
                _onHeld?.Invoke(_touchedView, EventArgs.Empty);

            });
            _onHeld += onHeld;
            _onRelease += onRelease;

            _initialInterval = initialInterval;
            _throttleInterval = throttleInterval;
        }

        public bool OnTouch(View? view, MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    // Any pending run from an earlier press is dropped first, so only one chain of
                    // repeats is ever scheduled.
                    handler.RemoveCallbacks(handlerRunnable);
                    handler.PostDelayed(handlerRunnable, Convert.ToInt32(_initialInterval.TotalMilliseconds));
                    _touchedView = view;
                    _touchedView.Pressed = true;

                    // Consuming the down event is what makes the later Up or Cancel arrive at this
                    // listener.
                    return true;
                case MotionEventActions.Up:
                    InterruptHeldDown();
                    _onRelease?.Invoke(view, EventArgs.Empty);
                    return true;
                case MotionEventActions.Cancel:
                    InterruptHeldDown();
                    return true;
                // Moves and other actions are not consumed and do not stop the repeats.
                default:
                    return false;
            }

        }

        void InterruptHeldDown()
        {
            handler.RemoveCallbacks(handlerRunnable);
            _touchedView.Pressed = false;
            _touchedView = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                handler.Dispose();
                handlerRunnable.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
