/*
 * Turns the .NET events of one FloatingActionButton into IObservable streams so callers can
 * combine them with Rx operators. Every property builds a fresh cold observable with
 * Observable.Create, and nothing is attached to the button until a subscriber calls Subscribe.
 * Each subscription adds its own handler to the matching event and gets back a disposable that
 * removes that same handler, so the event stays hooked exactly as long as the subscription lives.
 * Nothing here calls OnCompleted or OnError, so a subscriber stops listening only by disposing its
 * subscription.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using View = Android.Views.View;

namespace Google.Android.Material.FloatingActionButton
{
    /// <summary>
    /// The wrapped button is its only state, so one instance can be kept and its properties read
    /// many times, each read giving an independent observable.
    /// </summary>
    internal class RxFloatingActionButtonEvents
    {
        /// <summary>
        /// Set once in the constructor and shared by every subscription, so all handlers attach to
        /// this one button instance.
        /// </summary>
        private readonly FloatingActionButton _data;
        /// <summary>
        /// The argument is not checked here; a null button only surfaces later, as a
        /// NullReferenceException when a subscription tries to add its handler.
        /// </summary>
        public RxFloatingActionButtonEvents(FloatingActionButton data)
        {
            _data = data;
        }
        /// <summary>
        /// Reading the property only allocates the observable; two reads give two separate
        /// observables, and each attaches its own handler when subscribed.
        /// </summary>
        public IObservable<View.ViewAttachedToWindowEventArgs> ViewAttachedToWindow
        {
            get
            {
                return Observable.Create<View.ViewAttachedToWindowEventArgs>(
                    obs =>
                    {
                        // The sender is dropped and only the event args reach the observer, so a
                        // subscriber that needs the view must use the button it already holds.
                        EventHandler<View.ViewAttachedToWindowEventArgs> handler = (sender, e) => { obs.OnNext(e); };
                        // Attaching inside the subscribe callback means two subscribers put two
                        // handlers on the event, and one raise then produces one OnNext per
                        // subscriber.
                        _data.ViewAttachedToWindow += handler;
                        // The closure captures the very handler that was added, which is what lets
                        // -= find and remove it; Disposable.Create runs this action at most once,
                        // so disposing twice does not detach anything extra.
                        return Disposable.Create(() => { _data.ViewAttachedToWindow -= handler; });
                    }
                );
            }
        }

        /// <summary>
        /// This stream is independent of ViewAttachedToWindow; the order of attach and detach items
        /// comes only from the order in which the button raises the two events.
        /// </summary>
        public IObservable<View.ViewDetachedFromWindowEventArgs> ViewDetachedFromWindow
        {
            get
            {
                return Observable.Create<View.ViewDetachedFromWindowEventArgs>(
                    obs =>
                    {
                        EventHandler<View.ViewDetachedFromWindowEventArgs> handler = (sender, e) => { obs.OnNext(e); };
                        _data.ViewDetachedFromWindow += handler;
                        return Disposable.Create(() => { _data.ViewDetachedFromWindow -= handler; });
                    }
                );
            }
        }

        /// <summary>
        /// The args carry both the new and the old bounds, so a subscriber can compare them to skip
        /// layout passes where the size did not change.
        /// </summary>
        public IObservable<View.LayoutChangeEventArgs> LayoutChange
        {
            get
            {
                return Observable.Create<View.LayoutChangeEventArgs>(
                    obs =>
                    {
                        EventHandler<View.LayoutChangeEventArgs> handler = (sender, e) => { obs.OnNext(e); };
                        _data.LayoutChange += handler;
                        return Disposable.Create(() => { _data.LayoutChange -= handler; });
                    }
                );
            }
        }

        public IObservable<View.UnhandledKeyEventEventArgs> UnhandledKeyEvent
        {
            get
            {
                return Observable.Create<View.UnhandledKeyEventEventArgs>(
                    obs =>
                    {
                        EventHandler<View.UnhandledKeyEventEventArgs> handler = (sender, e) => { obs.OnNext(e); };
                        _data.UnhandledKeyEvent += handler;
                        return Disposable.Create(() => { _data.UnhandledKeyEvent -= handler; });
                    }
                );
            }
        }

        public IObservable<View.CapturedPointerEventArgs> CapturedPointer
        {
            get
            {
                return Observable.Create<View.CapturedPointerEventArgs>(
                    obs =>
                    {
                        EventHandler<View.CapturedPointerEventArgs> handler = (sender, e) => { obs.OnNext(e); };
                        _data.CapturedPointer += handler;
                        return Disposable.Create(() => { _data.CapturedPointer -= handler; });
                    }
                );
            }
        }

        /// <summary>
        /// Click is a plain EventHandler event, so this stream is typed
        /// IObservable&lt;EventArgs&gt; and its items carry no click-specific data.
        /// </summary>
        public IObservable<EventArgs> Click
        {
            get
            {
                return Observable.Create<EventArgs>(
                    obs =>
                    {
                        // The non-generic delegate is needed to match the Click event's type; e is
                        // forwarded unchanged.
                        EventHandler handler = (sender, e) => { obs.OnNext(e); };
                        _data.Click += handler;
                        return Disposable.Create(() => { _data.Click -= handler; });
                    }
                );
            }
        }

        public IObservable<View.ContextClickEventArgs> ContextClick
        {
            get
            {
                return Observable.Create<View.ContextClickEventArgs>(
                    obs =>
                    {
                        EventHandler<View.ContextClickEventArgs> handler = (sender, e) => { obs.OnNext(e); };
                        _data.ContextClick += handler;
                        return Disposable.Create(() => { _data.ContextClick -= handler; });
                    }
                );
            }
        }

        public IObservable<View.CreateContextMenuEventArgs> ContextMenuCreated
        {
            get
            {
                return Observable.Create<View.CreateContextMenuEventArgs>(
                    obs =>
                    {
                        EventHandler<View.CreateContextMenuEventArgs> handler = (sender, e) => { obs.OnNext(e); };
                        _data.ContextMenuCreated += handler;
                        return Disposable.Create(() => { _data.ContextMenuCreated -= handler; });
                    }
                );
            }
        }

        /// <summary>
        /// One stream item is produced for every drag event the button receives, so a subscriber
        /// sees all stages of a drag and must filter by action itself.
        /// </summary>
        public IObservable<View.DragEventArgs> Drag
        {
            get
            {
                return Observable.Create<View.DragEventArgs>(
                    obs =>
                    {
                        EventHandler<View.DragEventArgs> handler = (sender, e) => { obs.OnNext(e); };
                        _data.Drag += handler;
                        return Disposable.Create(() => { _data.Drag -= handler; });
                    }
                );
            }
        }

        public IObservable<View.GenericMotionEventArgs> GenericMotion
        {
            get
            {
                return Observable.Create<View.GenericMotionEventArgs>(
                    obs =>
                    {
                        EventHandler<View.GenericMotionEventArgs> handler = (sender, e) => { obs.OnNext(e); };
                        _data.GenericMotion += handler;
                        return Disposable.Create(() => { _data.GenericMotion -= handler; });
                    }
                );
            }
        }

        /// <summary>
        /// As with the other streams, items arrive on whatever thread raises the event, because
        /// OnNext is called directly inside the handler with no scheduler.
        /// </summary>
        public IObservable<View.HoverEventArgs> Hover
        {
            get
            {
                return Observable.Create<View.HoverEventArgs>(
                    obs =>
                    {
                        EventHandler<View.HoverEventArgs> handler = (sender, e) => { obs.OnNext(e); };
                        _data.Hover += handler;
                        return Disposable.Create(() => { _data.Hover -= handler; });
                    }
                );
            }
        }

        public IObservable<View.KeyEventArgs> KeyPress
        {
            get
            {
                return Observable.Create<View.KeyEventArgs>(
                    obs =>
                    {
                        // The args object goes to the observer unchanged, so with several
                        // subscribers each receives the same instance and a field one sets, such
                        // as Handled, is visible to handlers that run after it.
                        EventHandler<View.KeyEventArgs> handler = (sender, e) => { obs.OnNext(e); };
                        _data.KeyPress += handler;
                        return Disposable.Create(() => { _data.KeyPress -= handler; });
                    }
                );
            }
        }

        public IObservable<View.LongClickEventArgs> LongClick
        {
            get
            {
                return Observable.Create<View.LongClickEventArgs>(
                    obs =>
                    {
                        // Same shared-instance rule as KeyPress: setting Handled on these args
                        // affects every handler that runs later for this long click.
                        EventHandler<View.LongClickEventArgs> handler = (sender, e) => { obs.OnNext(e); };
                        _data.LongClick += handler;
                        return Disposable.Create(() => { _data.LongClick -= handler; });
                    }
                );
            }
        }

        public IObservable<View.ScrollChangeEventArgs> ScrollChange
        {
            get
            {
                return Observable.Create<View.ScrollChangeEventArgs>(
                    obs =>
                    {
                        EventHandler<View.ScrollChangeEventArgs> handler = (sender, e) => { obs.OnNext(e); };
                        _data.ScrollChange += handler;
                        return Disposable.Create(() => { _data.ScrollChange -= handler; });
                    }
                );
            }
        }

        public IObservable<View.SystemUiVisibilityChangeEventArgs> SystemUiVisibilityChange
        {
            get
            {
                return Observable.Create<View.SystemUiVisibilityChangeEventArgs>(
                    obs =>
                    {
                        EventHandler<View.SystemUiVisibilityChangeEventArgs> handler = (sender, e) => { obs.OnNext(e); };
                        _data.SystemUiVisibilityChange += handler;
                        return Disposable.Create(() => { _data.SystemUiVisibilityChange -= handler; });
                    }
                );
            }
        }

        public IObservable<View.TouchEventArgs> Touch
        {
            get
            {
                return Observable.Create<View.TouchEventArgs>(
                    obs =>
                    {
                        // Touch can fire many times per gesture, and each raise becomes one OnNext
                        // per subscription, so slow observers run inline with the event.
                        EventHandler<View.TouchEventArgs> handler = (sender, e) => { obs.OnNext(e); };
                        _data.Touch += handler;
                        return Disposable.Create(() => { _data.Touch -= handler; });
                    }
                );
            }
        }

        public IObservable<View.FocusChangeEventArgs> FocusChange
        {
            get
            {
                return Observable.Create<View.FocusChangeEventArgs>(
                    obs =>
                    {
                        // The handler forwards every focus change, both gaining and losing focus,
                        // and subscribers tell them apart by the args.
                        EventHandler<View.FocusChangeEventArgs> handler = (sender, e) => { obs.OnNext(e); };
                        _data.FocusChange += handler;
                        // Removing the handler here ends this subscription only; other
                        // subscriptions to FocusChange keep their own handlers attached.
                        return Disposable.Create(() => { _data.FocusChange -= handler; });
                    }
                );
            }
        }
    }
}
