using System;
using Android.Views;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Text;

namespace Android.Widget
{
    using View = Android.Views.View;

    /// <summary>
    /// Wraps one Button so each of its .NET events can be consumed as an IObservable;
    /// the class holds no state beyond the wrapped view.
    /// </summary>
    internal class RxButtonEvents
    {
        private readonly Button _data;

        /// <summary>
        /// The view is stored as given and is not checked for null; a null view fails only when a
        /// stream is subscribed.
        /// </summary>
        public RxButtonEvents(Button data)
        {
            _data = data;
        }

        /// <summary>
        /// Each property builds a new cold observable on every read, and nothing is attached to the
        /// view until someone subscribes. Every subscription adds its own handler, so two
        /// subscribers mean two handlers on the view.
        /// </summary>
        public IObservable<View.ViewAttachedToWindowEventArgs> ViewAttachedToWindow =>
            Observable.Create<View.ViewAttachedToWindowEventArgs>(obs =>
            {
                // The handler is kept in a local so the exact same delegate instance is removed on
                // dispose; a fresh lambda in the removal would detach nothing.
                EventHandler<View.ViewAttachedToWindowEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.ViewAttachedToWindow += handler;
                // Disposing the subscription is the only way the handler leaves the view. These
                // streams never call OnCompleted or OnError, so a subscriber that is never
                // disposed keeps the view's event pointing at its observer.
                return Disposable.Create(() => _data.ViewAttachedToWindow -= handler);
            });
        public IObservable<View.ViewDetachedFromWindowEventArgs> ViewDetachedFromWindow =>
            Observable.Create<View.ViewDetachedFromWindowEventArgs>(obs =>
            {
                EventHandler<View.ViewDetachedFromWindowEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.ViewDetachedFromWindow += handler;
                return Disposable.Create(() => _data.ViewDetachedFromWindow -= handler);
            });
        public IObservable<View.LayoutChangeEventArgs> LayoutChange =>
            Observable.Create<View.LayoutChangeEventArgs>(obs =>
            {
                EventHandler<View.LayoutChangeEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.LayoutChange += handler;
                return Disposable.Create(() => _data.LayoutChange -= handler);
            });
        public IObservable<View.UnhandledKeyEventEventArgs> UnhandledKeyEvent =>
            Observable.Create<View.UnhandledKeyEventEventArgs>(obs =>
            {
                EventHandler<View.UnhandledKeyEventEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.UnhandledKeyEvent += handler;
                return Disposable.Create(() => _data.UnhandledKeyEvent -= handler);
            });
        public IObservable<View.CapturedPointerEventArgs> CapturedPointer =>
            Observable.Create<View.CapturedPointerEventArgs>(obs =>
            {
                EventHandler<View.CapturedPointerEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.CapturedPointer += handler;
                return Disposable.Create(() => _data.CapturedPointer -= handler);
            });
        public IObservable<EventArgs> Click =>
            Observable.Create<EventArgs>(obs =>
            {
                // Click is the one event here with a plain EventHandler, so the stream carries the
                // base EventArgs and no view-specific data.
                EventHandler handler = (sender, e) => obs.OnNext(e);
                _data.Click += handler;
                return Disposable.Create(() => _data.Click -= handler);
            });
        public IObservable<View.ContextClickEventArgs> ContextClick =>
            Observable.Create<View.ContextClickEventArgs>(obs =>
            {
                // Context-click and long-click args carry a Handled flag that the view reads after
                // its handlers return. A subscriber that sets it must do so synchronously on the
                // raising thread, before any scheduler hop.
                EventHandler<View.ContextClickEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.ContextClick += handler;
                return Disposable.Create(() => _data.ContextClick -= handler);
            });
        public IObservable<View.CreateContextMenuEventArgs> ContextMenuCreated =>
            Observable.Create<View.CreateContextMenuEventArgs>(obs =>
            {
                EventHandler<View.CreateContextMenuEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.ContextMenuCreated += handler;
                return Disposable.Create(() => _data.ContextMenuCreated -= handler);
            });
        public IObservable<View.DragEventArgs> Drag =>
            Observable.Create<View.DragEventArgs>(obs =>
            {
                EventHandler<View.DragEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.Drag += handler;
                return Disposable.Create(() => _data.Drag -= handler);
            });
        public IObservable<View.GenericMotionEventArgs> GenericMotion =>
            Observable.Create<View.GenericMotionEventArgs>(obs =>
            {
                EventHandler<View.GenericMotionEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.GenericMotion += handler;
                return Disposable.Create(() => _data.GenericMotion -= handler);
            });
        public IObservable<View.HoverEventArgs> Hover =>
            Observable.Create<View.HoverEventArgs>(obs =>
            {
                EventHandler<View.HoverEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.Hover += handler;
                return Disposable.Create(() => _data.Hover -= handler);
            });
        public IObservable<View.KeyEventArgs> KeyPress =>
            Observable.Create<View.KeyEventArgs>(obs =>
            {
                // KeyPress and Touch args also carry Handled. Once a handler is attached, the
                // wrapper may treat the event as consumed unless Handled is set false. Subscribing
                // alone can therefore change the view's default key or touch handling.
                EventHandler<View.KeyEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.KeyPress += handler;
                return Disposable.Create(() => _data.KeyPress -= handler);
            });
        public IObservable<View.LongClickEventArgs> LongClick =>
            Observable.Create<View.LongClickEventArgs>(obs =>
            {
                EventHandler<View.LongClickEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.LongClick += handler;
                return Disposable.Create(() => _data.LongClick -= handler);
            });
        public IObservable<View.ScrollChangeEventArgs> ScrollChange =>
            Observable.Create<View.ScrollChangeEventArgs>(obs =>
            {
                // Scroll and layout events can fire many times per frame. Any throttling belongs
                // in the subscriber, since this stream forwards every callback as it arrives.
                EventHandler<View.ScrollChangeEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.ScrollChange += handler;
                return Disposable.Create(() => _data.ScrollChange -= handler);
            });
        public IObservable<View.SystemUiVisibilityChangeEventArgs> SystemUiVisibilityChange =>
            Observable.Create<View.SystemUiVisibilityChangeEventArgs>(obs =>
            {
                EventHandler<View.SystemUiVisibilityChangeEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.SystemUiVisibilityChange += handler;
                return Disposable.Create(() => _data.SystemUiVisibilityChange -= handler);
            });
        public IObservable<View.TouchEventArgs> Touch =>
            Observable.Create<View.TouchEventArgs>(obs =>
            {
                EventHandler<View.TouchEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.Touch += handler;
                return Disposable.Create(() => _data.Touch -= handler);
            });
        public IObservable<View.FocusChangeEventArgs> FocusChange =>
            Observable.Create<View.FocusChangeEventArgs>(obs =>
            {
                EventHandler<View.FocusChangeEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.FocusChange += handler;
                return Disposable.Create(() => _data.FocusChange -= handler);
            });
        public IObservable<TextView.EditorActionEventArgs> EditorAction =>
            Observable.Create<TextView.EditorActionEventArgs>(obs =>
            {
                // EditorAction args also expose Handled, which decides whether the keyboard action
                // falls through to the default behaviour.
                EventHandler<TextView.EditorActionEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.EditorAction += handler;
                return Disposable.Create(() => _data.EditorAction -= handler);
            });
        public IObservable<AfterTextChangedEventArgs> AfterTextChanged =>
            Observable.Create<AfterTextChangedEventArgs>(obs =>
            {
                EventHandler<AfterTextChangedEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.AfterTextChanged += handler;
                return Disposable.Create(() => _data.AfterTextChanged -= handler);
            });
        /// <summary>
        /// BeforeTextChanged and TextChanged share one args type, so only the property a stream
        /// came from tells them apart. AfterTextChanged carries the editable text after the change.
        /// </summary>
        public IObservable<Android.Text.TextChangedEventArgs> BeforeTextChanged =>
            Observable.Create<Android.Text.TextChangedEventArgs>(obs =>
            {
                EventHandler<Android.Text.TextChangedEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.BeforeTextChanged += handler;
                return Disposable.Create(() => _data.BeforeTextChanged -= handler);
            });
        public IObservable<Android.Text.TextChangedEventArgs> TextChanged =>
            Observable.Create<Android.Text.TextChangedEventArgs>(obs =>
            {
                EventHandler<Android.Text.TextChangedEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.TextChanged += handler;
                return Disposable.Create(() => _data.TextChanged -= handler);
            });
    }
}
