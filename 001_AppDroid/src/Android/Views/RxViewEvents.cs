/*
 * Wraps one Android View and turns each of its events into an IObservable. Every property read
 * builds a new cold observable, and nothing touches the view until someone subscribes. Each
 * subscription attaches its own handler to the view's event and passes every event args object to
 * the observer. Disposing the subscription detaches that same handler. The observables never call
 * OnCompleted or OnError, so a stream ends only when its subscription is disposed.
 */
#nullable enable
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Views;
using Android.Widget;
using ReactiveMarbles.ObservableEvents;

namespace Android.Views {
  internal class RxViewEvents {
  #nullable disable
    /// <summary>
    /// The only state, shared by every property; each subscription attaches to and detaches from
    /// this view.
    /// </summary>
    private readonly global::Android.Views.View _data;

    /// <summary>
    /// There is no null check here, so a null view only fails later, with a NullReferenceException,
    /// when a subscription runs the first `+=`.
    /// </summary>
    public RxViewEvents(global::Android.Views.View data) {
      _data = data;
    }

    /// <summary>
    /// Gets an observable signal based on the ViewAttachedToWindow event.
    /// </summary>
    public global::System.IObservable<global::Android.Views.View.ViewAttachedToWindowEventArgs?> ViewAttachedToWindow => global::System.Reactive.Linq.Observable.Create<global::Android.Views.View.ViewAttachedToWindowEventArgs?>(
         (obs) => {
           // A new handler is created for each subscription and captured by the disposable below,
           // so the later `-=` removes exactly this delegate and no other subscriber's. The sender
           // is dropped; only the args reach the observer. OnNext runs synchronously inside the
           // event raise, so a slow subscriber delays the view, and an exception thrown by a
           // subscriber comes out of the view's event invocation.
           void handler(object sender, global::Android.Views.View.ViewAttachedToWindowEventArgs e) => obs.OnNext(e);
           // The handler is attached on Subscribe, not when the property is read, so two
           // subscriptions attach two handlers and each event reaches both.
           _data.ViewAttachedToWindow += handler;
           // The returned disposable runs its detach action once, so disposing the same
           // subscription twice does not try to remove the handler a second time.
           return global::System.Reactive.Disposables.Disposable.Create(() => _data.ViewAttachedToWindow -= handler);
         });

    /// <summary>
    /// Gets an observable signal based on the ViewDetachedFromWindow event.
    /// </summary>
    public global::System.IObservable<global::Android.Views.View.ViewDetachedFromWindowEventArgs?> ViewDetachedFromWindow => global::System.Reactive.Linq.Observable.Create<global::Android.Views.View.ViewDetachedFromWindowEventArgs?>(
         (obs) => {
           // This stream is separate from the attached stream above; a caller tracking a view's
           // whole time on a window has to subscribe to both.
           void handler(object sender, global::Android.Views.View.ViewDetachedFromWindowEventArgs e) => obs.OnNext(e);
           _data.ViewDetachedFromWindow += handler;
           return global::System.Reactive.Disposables.Disposable.Create(() => _data.ViewDetachedFromWindow -= handler);
         });

    /// <summary>
    /// Gets an observable signal based on the LayoutChange event.
    /// </summary>
    public global::System.IObservable<global::Android.Views.View.LayoutChangeEventArgs?> LayoutChange => global::System.Reactive.Linq.Observable.Create<global::Android.Views.View.LayoutChangeEventArgs?>(
         (obs) => {
           // The args carry the new bounds and the old bounds (Left, Top, Right, Bottom and the
           // Old versions), so a consumer can compare them to skip passes where the size did not
           // change.
           void handler(object sender, global::Android.Views.View.LayoutChangeEventArgs e) => obs.OnNext(e);
           _data.LayoutChange += handler;
           return global::System.Reactive.Disposables.Disposable.Create(() => _data.LayoutChange -= handler);
         });

    /// <summary>
    /// Gets an observable signal based on the UnhandledKeyEvent event.
    /// </summary>
    public global::System.IObservable<global::Android.Views.View.UnhandledKeyEventEventArgs?> UnhandledKeyEvent => global::System.Reactive.Linq.Observable.Create<global::Android.Views.View.UnhandledKeyEventEventArgs?>(
         (obs) => {
           // Key events come through here only when nothing else in the view hierarchy has
           // consumed them.
           void handler(object sender, global::Android.Views.View.UnhandledKeyEventEventArgs e) => obs.OnNext(e);
           _data.UnhandledKeyEvent += handler;
           return global::System.Reactive.Disposables.Disposable.Create(() => _data.UnhandledKeyEvent -= handler);
         });

    /// <summary>
    /// Gets an observable signal based on the CapturedPointer event.
    /// </summary>
    public global::System.IObservable<global::Android.Views.View.CapturedPointerEventArgs?> CapturedPointer => global::System.Reactive.Linq.Observable.Create<global::Android.Views.View.CapturedPointerEventArgs?>(
         (obs) => {
           // Events reach this stream only while the view holds pointer capture; subscribing does
           // not request capture.
           void handler(object sender, global::Android.Views.View.CapturedPointerEventArgs e) => obs.OnNext(e);
           _data.CapturedPointer += handler;
           return global::System.Reactive.Disposables.Disposable.Create(() => _data.CapturedPointer -= handler);
         });

    /// <summary>
    /// Gets an observable signal based on the Click event.
    /// </summary>
    public global::System.IObservable<global::System.EventArgs?> Click => global::System.Reactive.Linq.Observable.Create<global::System.EventArgs?>(
         (obs) => {
           // Unlike its neighbors, Click uses plain System.EventArgs, so the observable's element
           // type is EventArgs and carries no view-specific data.
           void handler(object sender, global::System.EventArgs e) => obs.OnNext(e);
           _data.Click += handler;
           return global::System.Reactive.Disposables.Disposable.Create(() => _data.Click -= handler);
         });

    /// <summary>
    /// Gets an observable signal based on the ContextClick event.
    /// </summary>
    public global::System.IObservable<global::Android.Views.View.ContextClickEventArgs?> ContextClick => global::System.Reactive.Linq.Observable.Create<global::Android.Views.View.ContextClickEventArgs?>(
         (obs) => {
           // Each subscription adds a handler to the view's event, as with every stream in this
           // class, so disposing one stream does not affect the other subscribers.
           void handler(object sender, global::Android.Views.View.ContextClickEventArgs e) => obs.OnNext(e);
           _data.ContextClick += handler;
           return global::System.Reactive.Disposables.Disposable.Create(() => _data.ContextClick -= handler);
         });

    /// <summary>
    /// Gets an observable signal based on the ContextMenuCreated event.
    /// </summary>
    public global::System.IObservable<global::Android.Views.View.CreateContextMenuEventArgs?> ContextMenuCreated => global::System.Reactive.Linq.Observable.Create<global::Android.Views.View.CreateContextMenuEventArgs?>(
         (obs) => {
           // The menu is filled from the args during the raise, because OnNext runs synchronously.
           // A subscriber that defers its work with ObserveOn would reach the menu after the event
           // has returned.
           void handler(object sender, global::Android.Views.View.CreateContextMenuEventArgs e) => obs.OnNext(e);
           _data.ContextMenuCreated += handler;
           return global::System.Reactive.Disposables.Disposable.Create(() => _data.ContextMenuCreated -= handler);
         });

    /// <summary>
    /// Gets an observable signal based on the Drag event.
    /// </summary>
    public global::System.IObservable<global::Android.Views.View.DragEventArgs?> Drag => global::System.Reactive.Linq.Observable.Create<global::Android.Views.View.DragEventArgs?>(
         (obs) => {
           // Drag events arrive many times per gesture; a subscriber that needs only some actions
           // must filter on the args itself.
           void handler(object sender, global::Android.Views.View.DragEventArgs e) => obs.OnNext(e);
           _data.Drag += handler;
           return global::System.Reactive.Disposables.Disposable.Create(() => _data.Drag -= handler);
         });

    /// <summary>
    /// Gets an observable signal based on the GenericMotion event.
    /// </summary>
    public global::System.IObservable<global::Android.Views.View.GenericMotionEventArgs?> GenericMotion => global::System.Reactive.Linq.Observable.Create<global::Android.Views.View.GenericMotionEventArgs?>(
         (obs) => {
           // Generic motion covers input other than touch, such as joystick or mouse movement.
           void handler(object sender, global::Android.Views.View.GenericMotionEventArgs e) => obs.OnNext(e);
           _data.GenericMotion += handler;
           return global::System.Reactive.Disposables.Disposable.Create(() => _data.GenericMotion -= handler);
         });

    /// <summary>
    /// Gets an observable signal based on the Hover event.
    /// </summary>
    public global::System.IObservable<global::Android.Views.View.HoverEventArgs?> Hover => global::System.Reactive.Linq.Observable.Create<global::Android.Views.View.HoverEventArgs?>(
         (obs) => {
           // Hover events reach subscribers in the order the view raises them.
           void handler(object sender, global::Android.Views.View.HoverEventArgs e) => obs.OnNext(e);
           _data.Hover += handler;
           return global::System.Reactive.Disposables.Disposable.Create(() => _data.Hover -= handler);
         });

    /// <summary>
    /// Gets an observable signal based on the KeyPress event.
    /// </summary>
    public global::System.IObservable<global::Android.Views.View.KeyEventArgs?> KeyPress => global::System.Reactive.Linq.Observable.Create<global::Android.Views.View.KeyEventArgs?>(
         (obs) => {
           // A subscription here receives every key event raised on this view, with both down and
           // up actions. A consumer that wants one press per key must filter on the action.
           void handler(object sender, global::Android.Views.View.KeyEventArgs e) => obs.OnNext(e);
           _data.KeyPress += handler;
           return global::System.Reactive.Disposables.Disposable.Create(() => _data.KeyPress -= handler);
         });

    /// <summary>
    /// Gets an observable signal based on the LongClick event.
    /// </summary>
    public global::System.IObservable<global::Android.Views.View.LongClickEventArgs?> LongClick => global::System.Reactive.Linq.Observable.Create<global::Android.Views.View.LongClickEventArgs?>(
         (obs) => {
           // Long click has its own stream, and the Click stream above does not repeat it.
           void handler(object sender, global::Android.Views.View.LongClickEventArgs e) => obs.OnNext(e);
           _data.LongClick += handler;
           return global::System.Reactive.Disposables.Disposable.Create(() => _data.LongClick -= handler);
         });

    /// <summary>
    /// Gets an observable signal based on the ScrollChange event.
    /// </summary>
    public global::System.IObservable<global::Android.Views.View.ScrollChangeEventArgs?> ScrollChange => global::System.Reactive.Linq.Observable.Create<global::Android.Views.View.ScrollChangeEventArgs?>(
         (obs) => {
           // The args carry the current and old scroll offsets, so a consumer can work out the
           // scroll distance without keeping state.
           void handler(object sender, global::Android.Views.View.ScrollChangeEventArgs e) => obs.OnNext(e);
           _data.ScrollChange += handler;
           return global::System.Reactive.Disposables.Disposable.Create(() => _data.ScrollChange -= handler);
         });

    /// <summary>
    /// Gets an observable signal based on the SystemUiVisibilityChange event.
    /// </summary>
    public global::System.IObservable<global::Android.Views.View.SystemUiVisibilityChangeEventArgs?> SystemUiVisibilityChange => global::System.Reactive.Linq.Observable.Create<global::Android.Views.View.SystemUiVisibilityChangeEventArgs?>(
         (obs) => {
           // The visibility value is passed through unchanged; decoding its flags is left to the
           // subscriber.
           void handler(object sender, global::Android.Views.View.SystemUiVisibilityChangeEventArgs e) => obs.OnNext(e);
           _data.SystemUiVisibilityChange += handler;
           return global::System.Reactive.Disposables.Disposable.Create(() => _data.SystemUiVisibilityChange -= handler);
         });

    /// <summary>
    /// Gets an observable signal based on the Touch event.
    /// </summary>
    public global::System.IObservable<global::Android.Views.View.TouchEventArgs?> Touch => global::System.Reactive.Linq.Observable.Create<global::Android.Views.View.TouchEventArgs?>(
         (obs) => {
           // Touch is raised once for each motion event, so a single gesture can produce many
           // OnNext calls.
           void handler(object sender, global::Android.Views.View.TouchEventArgs e) => obs.OnNext(e);
           _data.Touch += handler;
           return global::System.Reactive.Disposables.Disposable.Create(() => _data.Touch -= handler);
         });

    /// <summary>
    /// Gets an observable signal based on the FocusChange event.
    /// </summary>
    public global::System.IObservable<global::Android.Views.View.FocusChangeEventArgs?> FocusChange => global::System.Reactive.Linq.Observable.Create<global::Android.Views.View.FocusChangeEventArgs?>(
         (obs) => {
           // The args report whether the view has gained or lost focus, so one stream covers both
           // directions.
           void handler(object sender, global::Android.Views.View.FocusChangeEventArgs e) => obs.OnNext(e);
           _data.FocusChange += handler;
           return global::System.Reactive.Disposables.Disposable.Create(() => _data.FocusChange -= handler);
         });
  }
}
