/*
 * Turns the C# events of one AppCompatImageView into Rx observables, one read-only property per
 * event. Each property getter builds a new cold observable with Observable.Create, so nothing is
 * attached to the view until something subscribes. Every subscription adds its own handler to the
 * wrapped view's event and forwards each event's arguments through OnNext. Disposing that
 * subscription removes exactly that handler again. The sequences never call OnCompleted or
 * OnError, so a subscriber stays attached until it disposes.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using AndroidX.AppCompat.Widget;
using Android.Views;
using System.Reactive;

namespace AndroidX.AppCompat.Widget
{
    /// <summary>
    /// Holds only the wrapped view, so several subscriptions to different properties all attach to
    /// the same view's events.
    /// </summary>
    class RxAppCompatImageViewEvents
    {
        /// <summary>
        /// Set once in the constructor and read inside each subscribe lambda; the view also keeps
        /// every live handler, and through it the observer, until the subscription is disposed.
        /// </summary>
        readonly AppCompatImageView _data;

        /// <summary>
        /// The argument is stored without a null check, so a null view fails only later, with a
        /// NullReferenceException, when the first subscription tries to attach its handler.
        /// </summary>
        public RxAppCompatImageViewEvents(AppCompatImageView data)
        {
            _data = data;
        }

        public IObservable<View.ViewAttachedToWindowEventArgs> ViewAttachedToWindow
        {
            get
            {
                // The lambda runs once per Subscribe call rather than once per property read, so
                // two subscribers put two handlers on the view and each receives every event.
                return Observable.Create((IObserver<View.ViewAttachedToWindowEventArgs> obs) =>
                {
                    // The handler is kept in a local so the dispose action can remove the very
                    // same delegate instance; a new lambda written in the -= would not match and
                    // would stay attached.
                    EventHandler<View.ViewAttachedToWindowEventArgs> handler = (sender, e) => obs.OnNext(e);
                    _data.ViewAttachedToWindow += handler;
                    // Disposing detaches only this subscriber's handler. For example, with two
                    // subscribers, disposing one leaves the other still receiving events.
                    return Disposable.Create(() => _data.ViewAttachedToWindow -= handler);
                });
            }
        }

        public IObservable<View.ViewDetachedFromWindowEventArgs> ViewDetachedFromWindow
        {
            get
            {
                return Observable.Create((IObserver<View.ViewDetachedFromWindowEventArgs> obs) =>
                {
                    // Built the same way as the attach sequence, with one handler per subscriber;
                    // the sender is dropped and only the arguments are forwarded.
                    EventHandler<View.ViewDetachedFromWindowEventArgs> handler = (sender, e) => obs.OnNext(e);
                    _data.ViewDetachedFromWindow += handler;
                    return Disposable.Create(() => _data.ViewDetachedFromWindow -= handler);
                });
            }
        }

        public IObservable<View.LayoutChangeEventArgs> LayoutChange
        {
            get
            {
                return Observable.Create((IObserver<View.LayoutChangeEventArgs> obs) =>
                {
                    // Each layout pass that raises LayoutChange yields one OnNext carrying the
                    // event's arguments object.
                    EventHandler<View.LayoutChangeEventArgs> handler = (sender, e) => obs.OnNext(e);
                    _data.LayoutChange += handler;
                    return Disposable.Create(() => _data.LayoutChange -= handler);
                });
            }
        }

        public IObservable<View.UnhandledKeyEventEventArgs> UnhandledKeyEvent
        {
            get
            {
                return Observable.Create((IObserver<View.UnhandledKeyEventEventArgs> obs) =>
                {
                    // Arguments pass through unchanged, so a subscriber that wants to change them
                    // works on the same object the event raised.
                    EventHandler<View.UnhandledKeyEventEventArgs> handler = (sender, e) => obs.OnNext(e);
                    _data.UnhandledKeyEvent += handler;
                    return Disposable.Create(() => _data.UnhandledKeyEvent -= handler);
                });
            }
        }

        public IObservable<View.CapturedPointerEventArgs> CapturedPointer
        {
            get
            {
                return Observable.Create((IObserver<View.CapturedPointerEventArgs> obs) =>
                {
                    // Follows the same add-on-subscribe and remove-on-dispose pairing as the other
                    // properties.
                    EventHandler<View.CapturedPointerEventArgs> handler = (sender, e) => obs.OnNext(e);
                    _data.CapturedPointer += handler;
                    return Disposable.Create(() => _data.CapturedPointer -= handler);
                });
            }
        }

        public IObservable<EventArgs> Click
        {
            get
            {
                // Click is declared with the plain EventHandler delegate, so this sequence is
                // typed as IObservable<EventArgs> and not as a view-specific arguments type.
                return Observable.Create((IObserver<EventArgs> obs) =>
                {
                    // The delegate type here must match the Click event's declaration for the +=
                    // and -= to compile.
                    EventHandler handler = (sender, e) => obs.OnNext(e);
                    _data.Click += handler;
                    return Disposable.Create(() => _data.Click -= handler);
                });
            }
        }

        public IObservable<View.ContextClickEventArgs> ContextClick
        {
            get
            {
                return Observable.Create((IObserver<View.ContextClickEventArgs> obs) =>
                {
                    // One handler per subscriber, removed on dispose, as with Click.
                    EventHandler<View.ContextClickEventArgs> handler = (sender, e) => obs.OnNext(e);
                    _data.ContextClick += handler;
                    return Disposable.Create(() => _data.ContextClick -= handler);
                });
            }
        }

        public IObservable<View.CreateContextMenuEventArgs> ContextMenuCreated
        {
            get
            {
                return Observable.Create((IObserver<View.CreateContextMenuEventArgs> obs) =>
                {
                    // Forwards the context-menu arguments as they are raised by the view.
                    EventHandler<View.CreateContextMenuEventArgs> handler = (sender, e) => obs.OnNext(e);
                    _data.ContextMenuCreated += handler;
                    return Disposable.Create(() => _data.ContextMenuCreated -= handler);
                });
            }
        }

        public IObservable<View.DragEventArgs> Drag
        {
            get
            {
                return Observable.Create((IObserver<View.DragEventArgs> obs) =>
                {
                    // Each drag event raised by the view produces one OnNext per active
                    // subscriber.
                    EventHandler<View.DragEventArgs> handler = (sender, e) => obs.OnNext(e);
                    _data.Drag += handler;
                    return Disposable.Create(() => _data.Drag -= handler);
                });
            }
        }

        public IObservable<View.GenericMotionEventArgs> GenericMotion
        {
            get
            {
                return Observable.Create((IObserver<View.GenericMotionEventArgs> obs) =>
                {
                    // Same pattern: the handler lives exactly as long as the subscription.
                    EventHandler<View.GenericMotionEventArgs> handler = (sender, e) => obs.OnNext(e);
                    _data.GenericMotion += handler;
                    return Disposable.Create(() => _data.GenericMotion -= handler);
                });
            }
        }

        public IObservable<View.HoverEventArgs> Hover
        {
            get
            {
                return Observable.Create((IObserver<View.HoverEventArgs> obs) =>
                {
                    // Hover arguments are forwarded unchanged, with one handler per subscriber.
                    EventHandler<View.HoverEventArgs> handler = (sender, e) => obs.OnNext(e);
                    _data.Hover += handler;
                    return Disposable.Create(() => _data.Hover -= handler);
                });
            }
        }

        public IObservable<View.KeyEventArgs> KeyPress
        {
            get
            {
                return Observable.Create((IObserver<View.KeyEventArgs> obs) =>
                {
                    // Each KeyPress raised by the view is pushed to every current subscriber in
                    // turn.
                    EventHandler<View.KeyEventArgs> handler = (sender, e) => obs.OnNext(e);
                    _data.KeyPress += handler;
                    return Disposable.Create(() => _data.KeyPress -= handler);
                });
            }
        }

        public IObservable<View.LongClickEventArgs> LongClick
        {
            get
            {
                return Observable.Create((IObserver<View.LongClickEventArgs> obs) =>
                {
                    // Same pattern: attached when subscribed, removed when disposed.
                    EventHandler<View.LongClickEventArgs> handler = (sender, e) => obs.OnNext(e);
                    _data.LongClick += handler;
                    return Disposable.Create(() => _data.LongClick -= handler);
                });
            }
        }

        public IObservable<View.ScrollChangeEventArgs> ScrollChange
        {
            get
            {
                return Observable.Create((IObserver<View.ScrollChangeEventArgs> obs) =>
                {
                    // Each scroll change yields one OnNext carrying the view's arguments.
                    EventHandler<View.ScrollChangeEventArgs> handler = (sender, e) => obs.OnNext(e);
                    _data.ScrollChange += handler;
                    return Disposable.Create(() => _data.ScrollChange -= handler);
                });
            }
        }

        public IObservable<View.SystemUiVisibilityChangeEventArgs> SystemUiVisibilityChange
        {
            get
            {
                return Observable.Create((IObserver<View.SystemUiVisibilityChangeEventArgs> obs) =>
                {
                    // The sequence keeps delivering events until the subscription is disposed.
                    EventHandler<View.SystemUiVisibilityChangeEventArgs> handler = (sender, e) => obs.OnNext(e);
                    _data.SystemUiVisibilityChange += handler;
                    return Disposable.Create(() => _data.SystemUiVisibilityChange -= handler);
                });
            }
        }

        public IObservable<View.TouchEventArgs> Touch
        {
            get
            {
                return Observable.Create((IObserver<View.TouchEventArgs> obs) =>
                {
                    // Every touch event on the view is forwarded to each subscriber; no filtering
                    // is done here.
                    EventHandler<View.TouchEventArgs> handler = (sender, e) => obs.OnNext(e);
                    _data.Touch += handler;
                    return Disposable.Create(() => _data.Touch -= handler);
                });
            }
        }

        public IObservable<View.FocusChangeEventArgs> FocusChange
        {
            get
            {
                return Observable.Create((IObserver<View.FocusChangeEventArgs> obs) =>
                {
                    // Same attach and detach pairing as the rest; the sequence stays open until it
                    // is disposed.
                    EventHandler<View.FocusChangeEventArgs> handler = (sender, e) => obs.OnNext(e);
                    _data.FocusChange += handler;
                    return Disposable.Create(() => _data.FocusChange -= handler);
                });
            }
        }
    }
}
