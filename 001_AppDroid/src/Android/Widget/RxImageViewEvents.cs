/*
 * Wraps the events of one ImageView as IObservable sequences, so callers can use Rx operators on
 * view events instead of attaching handlers by hand. Every property has the same shape:
 * Observable.Create builds a sequence whose subscribe step attaches a new handler that forwards
 * the event args to the observer. The disposable it returns detaches that same handler. Nothing is
 * attached until someone subscribes, and each subscriber gets its own handler, so disposing one
 * subscription leaves the others running. The sequences never complete or fail on their own and
 * end only when their subscription is disposed.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// The only state is the wrapped view; all lifetime handling lives in the individual
    /// subscriptions, not in this object.
    /// </summary>
    class RxImageViewEvents
    {
        /// <summary>
        /// While a subscription is live, the view's event list holds its handler and, through it,
        /// the observer, so an undisposed subscription stays reachable as long as the view does.
        /// The field is not checked for null, so a null view fails only on the first subscribe,
        /// when the += throws a NullReferenceException.
        /// </summary>
        readonly ImageView _data;

        public RxImageViewEvents(ImageView data)
        {
            _data = data;
        }

        /// <summary>
        /// Expression-bodied, so each read of the property builds a new observable; no work happens
        /// until Subscribe runs the lambda.
        /// </summary>
        public IObservable<View.ViewAttachedToWindowEventArgs> ViewAttachedToWindow => Observable
            .Create<View.ViewAttachedToWindowEventArgs>(obs =>
            {
                // The sender is dropped and subscribers get only the args. OnNext runs
                // synchronously inside the event, on whatever thread raises it.
                EventHandler<View.ViewAttachedToWindowEventArgs> handler = (sender, e) => obs.OnNext(e);

                _data.ViewAttachedToWindow += handler;
                // The closure captures this exact delegate instance, which -= needs to find it. An
                // inline lambda written again at removal would be a different delegate and would
                // leave the handler attached.
                return Disposable.Create(() =>
                {
                    _data.ViewAttachedToWindow -= handler;
                });
            });

        /// <summary>
        /// Same subscribe and detach pattern, applied to the detach event; pairing it with
        /// ViewAttachedToWindow lets a caller bound work to the time the view is attached to a
        /// window.
        /// </summary>
        public IObservable<View.ViewDetachedFromWindowEventArgs> ViewDetachedFromWindow => Observable
            .Create<View.ViewDetachedFromWindowEventArgs>(obs =>
            {
                EventHandler<View.ViewDetachedFromWindowEventArgs> handler = (sender, e) => obs.OnNext(e);

                _data.ViewDetachedFromWindow += handler;
                return Disposable.Create(() =>
                {
                    _data.ViewDetachedFromWindow -= handler;
                });
            });

        public IObservable<View.LayoutChangeEventArgs> LayoutChange => Observable
            .Create<View.LayoutChangeEventArgs>(obs =>
            {
                EventHandler<View.LayoutChangeEventArgs> handler = (sender, e) => obs.OnNext(e);

                _data.LayoutChange += handler;
                return Disposable.Create(() =>
                {
                    _data.LayoutChange -= handler;
                });
            });

        /// <summary>
        /// An exception thrown by a subscriber's OnNext propagates out of the handler into the code
        /// that raised the event, because nothing catches around the forwarding call.
        /// </summary>
        public IObservable<View.UnhandledKeyEventEventArgs> UnhandledKeyEvent => Observable
            .Create<View.UnhandledKeyEventEventArgs>(obs =>
            {
                EventHandler<View.UnhandledKeyEventEventArgs> handler = (sender, e) => obs.OnNext(e);

                _data.UnhandledKeyEvent += handler;
                return Disposable.Create(() =>
                {
                    _data.UnhandledKeyEvent -= handler;
                });
            });

        /// <summary>
        /// Only events raised after Subscribe are delivered; earlier pointer captures are not
        /// replayed.
        /// </summary>
        public IObservable<View.CapturedPointerEventArgs> CapturedPointer => Observable
            .Create<View.CapturedPointerEventArgs>(obs =>
            {
                EventHandler<View.CapturedPointerEventArgs> handler = (sender, e) => obs.OnNext(e);

                _data.CapturedPointer += handler;
                return Disposable.Create(() =>
                {
                    _data.CapturedPointer -= handler;
                });
            });

        /// <summary>
        /// Click is a plain EventHandler event, so the sequence carries the base EventArgs type and
        /// tells subscribers only that a click happened.
        /// </summary>
        public IObservable<EventArgs> Click => Observable
            .Create<EventArgs>(obs =>
            {
                // The non-generic EventHandler type is needed so that += and -= match the Click
                // event's delegate type.
                EventHandler handler = (sender, e) => obs.OnNext(e);

                _data.Click += handler;
                return Disposable.Create(() =>
                {
                    _data.Click -= handler;
                });
            });

        public IObservable<View.ContextClickEventArgs> ContextClick => Observable
            .Create<View.ContextClickEventArgs>(obs =>
            {
                EventHandler<View.ContextClickEventArgs> handler = (sender, e) => obs.OnNext(e);

                _data.ContextClick += handler;
                return Disposable.Create(() =>
                {
                    _data.ContextClick -= handler;
                });
            });

        public IObservable<View.CreateContextMenuEventArgs> ContextMenuCreated => Observable
            .Create<View.CreateContextMenuEventArgs>(obs =>
            {
                EventHandler<View.CreateContextMenuEventArgs> handler = (sender, e) => obs.OnNext(e);

                _data.ContextMenuCreated += handler;
                return Disposable.Create(() =>
                {
                    _data.ContextMenuCreated -= handler;
                });
            });

        public IObservable<View.DragEventArgs> Drag => Observable
            .Create<View.DragEventArgs>(obs =>
            {
                EventHandler<View.DragEventArgs> handler = (sender, e) => obs.OnNext(e);

                _data.Drag += handler;
                return Disposable.Create(() =>
                {
                    _data.Drag -= handler;
                });
            });

        public IObservable<View.GenericMotionEventArgs> GenericMotion => Observable
            .Create<View.GenericMotionEventArgs>(obs =>
            {
                EventHandler<View.GenericMotionEventArgs> handler = (sender, e) => obs.OnNext(e);

                _data.GenericMotion += handler;
                return Disposable.Create(() =>
                {
                    _data.GenericMotion -= handler;
                });
            });

        public IObservable<View.HoverEventArgs> Hover => Observable
            .Create<View.HoverEventArgs>(obs =>
            {
                EventHandler<View.HoverEventArgs> handler = (sender, e) => obs.OnNext(e);

                _data.Hover += handler;
                return Disposable.Create(() =>
                {
                    _data.Hover -= handler;
                });
            });

        public IObservable<View.KeyEventArgs> KeyPress => Observable
            .Create<View.KeyEventArgs>(obs =>
            {
                EventHandler<View.KeyEventArgs> handler = (sender, e) => obs.OnNext(e);

                _data.KeyPress += handler;
                return Disposable.Create(() =>
                {
                    _data.KeyPress -= handler;
                });
            });

        /// <summary>
        /// The subscriber receives the same args object the event passes, and it runs before the
        /// handler returns. Anything it sets on the args is therefore in place when control goes
        /// back to the code that raised the event.
        /// </summary>
        public IObservable<View.LongClickEventArgs> LongClick => Observable
            .Create<View.LongClickEventArgs>(obs =>
            {
                EventHandler<View.LongClickEventArgs> handler = (sender, e) => obs.OnNext(e);

                _data.LongClick += handler;
                return Disposable.Create(() =>
                {
                    _data.LongClick -= handler;
                });
            });

        public IObservable<View.ScrollChangeEventArgs> ScrollChange => Observable
            .Create<View.ScrollChangeEventArgs>(obs =>
            {
                EventHandler<View.ScrollChangeEventArgs> handler = (sender, e) => obs.OnNext(e);

                _data.ScrollChange += handler;
                return Disposable.Create(() =>
                {
                    _data.ScrollChange -= handler;
                });
            });

        public IObservable<View.SystemUiVisibilityChangeEventArgs> SystemUiVisibilityChange => Observable
            .Create<View.SystemUiVisibilityChangeEventArgs>(obs =>
            {
                EventHandler<View.SystemUiVisibilityChangeEventArgs> handler = (sender, e) => obs.OnNext(e);

                _data.SystemUiVisibilityChange += handler;
                return Disposable.Create(() =>
                {
                    _data.SystemUiVisibilityChange -= handler;
                });
            });

        /// <summary>
        /// Each Subscribe adds one more handler, so three subscribers mean three handlers on Touch,
        /// each forwarding the same args object in turn.
        /// </summary>
        public IObservable<View.TouchEventArgs> Touch => Observable
            .Create<View.TouchEventArgs>(obs =>
            {
                EventHandler<View.TouchEventArgs> handler = (sender, e) => obs.OnNext(e);

                _data.Touch += handler;
                return Disposable.Create(() =>
                {
                    _data.Touch -= handler;
                });
            });

        public IObservable<View.FocusChangeEventArgs> FocusChange => Observable
            .Create<View.FocusChangeEventArgs>(obs =>
            {
                EventHandler<View.FocusChangeEventArgs> handler = (sender, e) => obs.OnNext(e);

                _data.FocusChange += handler;
                return Disposable.Create(() =>
                {
                    // Disposing a subscription twice is harmless, because Disposable.Create runs
                    // its action at most once and the handler is removed only once.
                    _data.FocusChange -= handler;
                });
            });
    }
}
