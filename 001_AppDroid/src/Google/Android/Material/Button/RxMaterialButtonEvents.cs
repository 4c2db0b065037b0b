/*
 * Exposes each event of one MaterialButton as an IObservable, so callers can consume view, key,
 * text and checked-state events with Rx operators. Every property builds a new observable with
 * Observable.Create. Subscribing attaches a handler that passes the event args to the observer's
 * OnNext, and disposing the subscription detaches that same handler. The wrapped button is the
 * only state the properties share. No observable here ever calls OnCompleted or OnError, so a
 * subscription lasts until it is disposed.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Text;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Button;

namespace Google.Android.Material.Button
{
    /// <summary>
    /// Holds no state of its own beyond the button. Every property follows the same
    /// subscribe-attach, dispose-detach pattern, so a new event can be added by copying one
    /// property and changing the args type and event name.
    /// </summary>
    internal class RxMaterialButtonEvents
    {
        /// <summary>
        /// Every property's observable reads this field. Subscriptions therefore keep the button
        /// reachable until they are disposed.
        /// </summary>
        readonly MaterialButton _data;

        /// <summary>
        /// There is no null check here. A null button is not noticed at construction; the failure
        /// comes only when some observable is subscribed and the += runs.
        /// </summary>
        public RxMaterialButtonEvents(MaterialButton data)
        {
            _data = data;
        }

        /// <summary>
        /// Each read of this property returns a new observable, and nothing is attached to the
        /// button until Subscribe is called. Two subscribers attach two separate handlers, and each
        /// one is removed only by its own disposal.
        /// </summary>
        public IObservable<View.ViewAttachedToWindowEventArgs> ViewAttachedToWindow
        {
            get
            {
                // The lambda runs once per Subscribe call, so handler creation and attachment
                // happen per subscriber, not per property read.
                return Observable.Create<View.ViewAttachedToWindowEventArgs>(obs =>
                {
                    // The handler is kept in a local so the exact same delegate instance can be
                    // removed later. Unsubscribing a freshly written lambda would not match and
                    // would leave the handler attached. The sender is dropped; only the args reach
                    // the observer.
                    EventHandler<View.ViewAttachedToWindowEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.ViewAttachedToWindow += h;
                    // Rx runs a Disposable.Create action at most once, so disposing the
                    // subscription twice does not detach twice.
                    return Disposable.Create(() => this._data.ViewAttachedToWindow -= h);
                });
            }
        }

        public IObservable<View.ViewDetachedFromWindowEventArgs> ViewDetachedFromWindow
        {
            get
            {
                return Observable.Create<View.ViewDetachedFromWindowEventArgs>(obs =>
                {
                    EventHandler<View.ViewDetachedFromWindowEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.ViewDetachedFromWindow += h;
                    return Disposable.Create(() => this._data.ViewDetachedFromWindow -= h);
                });
            }
        }

        public IObservable<View.LayoutChangeEventArgs> LayoutChange
        {
            get
            {
                return Observable.Create<View.LayoutChangeEventArgs>(obs =>
                {
                    EventHandler<View.LayoutChangeEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.LayoutChange += h;
                    return Disposable.Create(() => this._data.LayoutChange -= h);
                });
            }
        }

        public IObservable<View.UnhandledKeyEventEventArgs> UnhandledKeyEvent
        {
            get
            {
                return Observable.Create<View.UnhandledKeyEventEventArgs>(obs =>
                {
                    EventHandler<View.UnhandledKeyEventEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.UnhandledKeyEvent += h;
                    return Disposable.Create(() => this._data.UnhandledKeyEvent -= h);
                });
            }
        }

        public IObservable<View.CapturedPointerEventArgs> CapturedPointer
        {
            get
            {
                return Observable.Create<View.CapturedPointerEventArgs>(obs =>
                {
                    EventHandler<View.CapturedPointerEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.CapturedPointer += h;
                    return Disposable.Create(() => this._data.CapturedPointer -= h);
                });
            }
        }

        /// <summary>
        /// Click uses the non-generic EventHandler, so observers receive a plain EventArgs with no
        /// click details. Use this observable only to learn that a click happened.
        /// </summary>
        public IObservable<EventArgs> Click
        {
            get
            {
                return Observable.Create<EventArgs>(obs =>
                {
                    // OnNext runs synchronously inside the handler, on whatever thread raised the
                    // event. For view events that is the thread that dispatches them, unless the
                    // subscriber adds ObserveOn.
                    EventHandler h = (sender, e) => obs.OnNext(e);
                    this._data.Click += h;
                    return Disposable.Create(() => this._data.Click -= h);
                });
            }
        }

        public IObservable<View.ContextClickEventArgs> ContextClick
        {
            get
            {
                return Observable.Create<View.ContextClickEventArgs>(obs =>
                {
                    EventHandler<View.ContextClickEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.ContextClick += h;
                    return Disposable.Create(() => this._data.ContextClick -= h);
                });
            }
        }

        public IObservable<View.CreateContextMenuEventArgs> ContextMenuCreated
        {
            get
            {
                return Observable.Create<View.CreateContextMenuEventArgs>(obs =>
                {
                    EventHandler<View.CreateContextMenuEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.ContextMenuCreated += h;
                    return Disposable.Create(() => this._data.ContextMenuCreated -= h);
                });
            }
        }

        public IObservable<View.DragEventArgs> Drag
        {
            get
            {
                return Observable.Create<View.DragEventArgs>(obs =>
                {
                    EventHandler<View.DragEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.Drag += h;
                    return Disposable.Create(() => this._data.Drag -= h);
                });
            }
        }

        public IObservable<View.GenericMotionEventArgs> GenericMotion
        {
            get
            {
                return Observable.Create<View.GenericMotionEventArgs>(obs =>
                {
                    EventHandler<View.GenericMotionEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.GenericMotion += h;
                    return Disposable.Create(() => this._data.GenericMotion -= h);
                });
            }
        }

        public IObservable<View.HoverEventArgs> Hover
        {
            get
            {
                return Observable.Create<View.HoverEventArgs>(obs =>
                {
                    EventHandler<View.HoverEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.Hover += h;
                    return Disposable.Create(() => this._data.Hover -= h);
                });
            }
        }

        /// <summary>
        /// The observer receives the same args object that the event handler got. Because OnNext
        /// runs before the handler returns, a subscriber can change that object while the key event
        /// is still being dispatched.
        /// </summary>
        public IObservable<View.KeyEventArgs> KeyPress
        {
            get
            {
                return Observable.Create<View.KeyEventArgs>(obs =>
                {
                    EventHandler<View.KeyEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.KeyPress += h;
                    return Disposable.Create(() => this._data.KeyPress -= h);
                });
            }
        }

        /// <summary>
        /// As with KeyPress, the args object is passed through unchanged. Any change a subscriber
        /// makes to it happens before the button's event invocation returns.
        /// </summary>
        public IObservable<View.LongClickEventArgs> LongClick
        {
            get
            {
                return Observable.Create<View.LongClickEventArgs>(obs =>
                {
                    EventHandler<View.LongClickEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.LongClick += h;
                    return Disposable.Create(() => this._data.LongClick -= h);
                });
            }
        }

        public IObservable<View.ScrollChangeEventArgs> ScrollChange
        {
            get
            {
                return Observable.Create<View.ScrollChangeEventArgs>(obs =>
                {
                    EventHandler<View.ScrollChangeEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.ScrollChange += h;
                    return Disposable.Create(() => this._data.ScrollChange -= h);
                });
            }
        }

        public IObservable<View.SystemUiVisibilityChangeEventArgs> SystemUiVisibilityChange
        {
            get
            {
                return Observable.Create<View.SystemUiVisibilityChangeEventArgs>(obs =>
                {
                    EventHandler<View.SystemUiVisibilityChangeEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.SystemUiVisibilityChange += h;
                    return Disposable.Create(() => this._data.SystemUiVisibilityChange -= h);
                });
            }
        }

        /// <summary>
        /// Touch events can arrive many times per gesture, and each one becomes a separate OnNext.
        /// Throttling or filtering is left to the subscriber.
        /// </summary>
        public IObservable<View.TouchEventArgs> Touch
        {
            get
            {
                return Observable.Create<View.TouchEventArgs>(obs =>
                {
                    EventHandler<View.TouchEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.Touch += h;
                    return Disposable.Create(() => this._data.Touch -= h);
                });
            }
        }

        public IObservable<View.FocusChangeEventArgs> FocusChange
        {
            get
            {
                return Observable.Create<View.FocusChangeEventArgs>(obs =>
                {
                    EventHandler<View.FocusChangeEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.FocusChange += h;
                    return Disposable.Create(() => this._data.FocusChange -= h);
                });
            }
        }

        /// <summary>
        /// The type is written fully qualified to name TextView's nested args type. The event
        /// itself comes from the button's TextView ancestry, not from MaterialButton.
        /// </summary>
        public IObservable<global::Android.Widget.TextView.EditorActionEventArgs> EditorAction
        {
            get
            {
                return Observable.Create<global::Android.Widget.TextView.EditorActionEventArgs>(obs =>
                {
                    EventHandler<global::Android.Widget.TextView.EditorActionEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.EditorAction += h;
                    return Disposable.Create(() => this._data.EditorAction -= h);
                });
            }
        }

        /// <summary>
        /// The text events come from the button's TextView base. They fire on text changes made
        /// through the button, including changes made in code.
        /// </summary>
        public IObservable<AfterTextChangedEventArgs> AfterTextChanged
        {
            get
            {
                return Observable.Create<AfterTextChangedEventArgs>(obs =>
                {
                    EventHandler<AfterTextChangedEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.AfterTextChanged += h;
                    return Disposable.Create(() => this._data.AfterTextChanged -= h);
                });
            }
        }

        /// <summary>
        /// This property and TextChanged both carry TextChangedEventArgs, so an observer cannot
        /// tell them apart by type. Only the property it subscribed to shows which one fired.
        /// </summary>
        public IObservable<TextChangedEventArgs> BeforeTextChanged
        {
            get
            {
                return Observable.Create<TextChangedEventArgs>(obs =>
                {
                    EventHandler<TextChangedEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.BeforeTextChanged += h;
                    return Disposable.Create(() => this._data.BeforeTextChanged -= h);
                });
            }
        }

        /// <summary>
        /// Shares its args type with BeforeTextChanged but attaches to a different event. Merging
        /// the two streams loses which one raised a given item.
        /// </summary>
        public IObservable<TextChangedEventArgs> TextChanged
        {
            get
            {
                return Observable.Create<TextChangedEventArgs>(obs =>
                {
                    EventHandler<TextChangedEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.TextChanged += h;
                    return Disposable.Create(() => this._data.TextChanged -= h);
                });
            }
        }

        /// <summary>
        /// This is the only event here declared by MaterialButton itself rather than inherited. Its
        /// handler is removed in the same way as the others, through the captured delegate.
        /// </summary>
        public IObservable<MaterialButton.CheckedChangeEventArgs> CheckedChange
        {
            get
            {
                return Observable.Create<MaterialButton.CheckedChangeEventArgs>(obs =>
                {
                    // As in every property, the sender is discarded. To read the button's current
                    // checked state, a subscriber must keep its own reference to the button.
                    EventHandler<MaterialButton.CheckedChangeEventArgs> h = (sender, e) => obs.OnNext(e);
                    this._data.CheckedChange += h;
                    return Disposable.Create(() => this._data.CheckedChange -= h);
                });
            }
        }
    }
}
