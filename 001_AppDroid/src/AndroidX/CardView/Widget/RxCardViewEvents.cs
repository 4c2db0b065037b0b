using System;
using Android.Runtime;
using Android.Views;
using Android.Views.Accessibility;
using Android.Views.Animations;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace AndroidX.CardView.Widget
{
	/// <summary>
	/// An RxUI wrapper for exposing UI Events as observables
	/// </summary>
	internal class RxCardViewEvents
	{
	    /// <summary>
	    /// Every stream attaches to this one card, so every subscription on this wrapper observes
	    /// the same widget instance.
	    /// </summary>
	    private readonly CardView _data;

	    /// <summary>
	    /// The card is stored without a check. A null card is not rejected here but fails later,
	    /// at the first subscription, when the handler is attached.
	    /// </summary>
	    public RxCardViewEvents(CardView data)
	    {
	        _data = data;
	    }

		/// <summary>
		/// None of these streams replays anything. A subscriber sees only events raised after it
		/// subscribes, so an attach that happened before subscription is not reported.
		/// </summary>
		public IObservable<Android.Views.View.ViewAttachedToWindowEventArgs> ViewAttachedToWindow {
			get {
				// Nothing runs until someone subscribes. Each subscription attaches its own
				// handler, so two subscribers mean two handlers on the card, each removed only by
				// its own dispose. The getter builds a new observable on every read, which is
				// harmless because it holds no state of its own.
				return System.Reactive.Linq.Observable.Create<Android.Views.View.ViewAttachedToWindowEventArgs> ((System.IObserver<Android.Views.View.ViewAttachedToWindowEventArgs> obs) => {
					// The handler must be kept in a local so the dispose action can remove the
					// very same delegate instance; a fresh lambda there would not match, and the
					// handler would stay attached.
					EventHandler<Android.Views.View.ViewAttachedToWindowEventArgs> captured = (sender, e) => obs.OnNext (e);
					// OnNext is called synchronously on whatever thread raises the event, with no
					// scheduler in between. The stream never calls OnCompleted or OnError, so
					// operators that wait for completion will wait for as long as the subscription
					// lasts.
					_data.ViewAttachedToWindow += captured;
					// Disposal is the only way the handler leaves the card. Until then the
					// card's event keeps the observer reachable, so subscriptions tied to a
					// screen should be disposed when it goes away. Disposable.Create runs the
					// action once, so disposing twice does not remove anything a second time.
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.ViewAttachedToWindow -= captured;
					});
				});
			}
		}
		public IObservable<Android.Views.View.ViewDetachedFromWindowEventArgs> ViewDetachedFromWindow {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.View.ViewDetachedFromWindowEventArgs> ((System.IObserver<Android.Views.View.ViewDetachedFromWindowEventArgs> obs) => {
					EventHandler<Android.Views.View.ViewDetachedFromWindowEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.ViewDetachedFromWindow += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.ViewDetachedFromWindow -= captured;
					});
				});
			}
		}
		public IObservable<Android.Views.View.LayoutChangeEventArgs> LayoutChange {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.View.LayoutChangeEventArgs> ((System.IObserver<Android.Views.View.LayoutChangeEventArgs> obs) => {
					EventHandler<Android.Views.View.LayoutChangeEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.LayoutChange += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.LayoutChange -= captured;
					});
				});
			}
		}
		public IObservable<Android.Views.View.UnhandledKeyEventEventArgs> UnhandledKeyEvent {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.View.UnhandledKeyEventEventArgs> ((System.IObserver<Android.Views.View.UnhandledKeyEventEventArgs> obs) => {
					EventHandler<Android.Views.View.UnhandledKeyEventEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.UnhandledKeyEvent += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.UnhandledKeyEvent -= captured;
					});
				});
			}
		}
		public IObservable<Android.Views.View.CapturedPointerEventArgs> CapturedPointer {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.View.CapturedPointerEventArgs> ((System.IObserver<Android.Views.View.CapturedPointerEventArgs> obs) => {
					EventHandler<Android.Views.View.CapturedPointerEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.CapturedPointer += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.CapturedPointer -= captured;
					});
				});
			}
		}
		public IObservable<System.EventArgs> Click {
			get {
				return System.Reactive.Linq.Observable.Create<System.EventArgs> ((System.IObserver<System.EventArgs> obs) => {
					// Click is a plain EventHandler rather than the generic form, so this stream
					// carries bare EventArgs, and subscribers get no click-specific data. The
					// sender is dropped here as in every other stream.
					EventHandler captured = (sender, e) => obs.OnNext (e);
					_data.Click += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.Click -= captured;
					});
				});
			}
		}
		public IObservable<Android.Views.View.ContextClickEventArgs> ContextClick {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.View.ContextClickEventArgs> ((System.IObserver<Android.Views.View.ContextClickEventArgs> obs) => {
					EventHandler<Android.Views.View.ContextClickEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.ContextClick += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.ContextClick -= captured;
					});
				});
			}
		}
		public IObservable<Android.Views.View.CreateContextMenuEventArgs> ContextMenuCreated {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.View.CreateContextMenuEventArgs> ((System.IObserver<Android.Views.View.CreateContextMenuEventArgs> obs) => {
					EventHandler<Android.Views.View.CreateContextMenuEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.ContextMenuCreated += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.ContextMenuCreated -= captured;
					});
				});
			}
		}
		public IObservable<Android.Views.View.DragEventArgs> Drag {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.View.DragEventArgs> ((System.IObserver<Android.Views.View.DragEventArgs> obs) => {
					EventHandler<Android.Views.View.DragEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.Drag += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.Drag -= captured;
					});
				});
			}
		}
		public IObservable<Android.Views.View.GenericMotionEventArgs> GenericMotion {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.View.GenericMotionEventArgs> ((System.IObserver<Android.Views.View.GenericMotionEventArgs> obs) => {
					EventHandler<Android.Views.View.GenericMotionEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.GenericMotion += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.GenericMotion -= captured;
					});
				});
			}
		}
		public IObservable<Android.Views.View.HoverEventArgs> Hover {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.View.HoverEventArgs> ((System.IObserver<Android.Views.View.HoverEventArgs> obs) => {
					EventHandler<Android.Views.View.HoverEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.Hover += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.Hover -= captured;
					});
				});
			}
		}
		public IObservable<Android.Views.View.KeyEventArgs> KeyPress {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.View.KeyEventArgs> ((System.IObserver<Android.Views.View.KeyEventArgs> obs) => {
					EventHandler<Android.Views.View.KeyEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.KeyPress += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.KeyPress -= captured;
					});
				});
			}
		}
		public IObservable<Android.Views.View.LongClickEventArgs> LongClick {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.View.LongClickEventArgs> ((System.IObserver<Android.Views.View.LongClickEventArgs> obs) => {
					EventHandler<Android.Views.View.LongClickEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.LongClick += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.LongClick -= captured;
					});
				});
			}
		}
		public IObservable<Android.Views.View.ScrollChangeEventArgs> ScrollChange {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.View.ScrollChangeEventArgs> ((System.IObserver<Android.Views.View.ScrollChangeEventArgs> obs) => {
					EventHandler<Android.Views.View.ScrollChangeEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.ScrollChange += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.ScrollChange -= captured;
					});
				});
			}
		}
		public IObservable<Android.Views.View.SystemUiVisibilityChangeEventArgs> SystemUiVisibilityChange {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.View.SystemUiVisibilityChangeEventArgs> ((System.IObserver<Android.Views.View.SystemUiVisibilityChangeEventArgs> obs) => {
					EventHandler<Android.Views.View.SystemUiVisibilityChangeEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.SystemUiVisibilityChange += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.SystemUiVisibilityChange -= captured;
					});
				});
			}
		}
		public IObservable<Android.Views.View.TouchEventArgs> Touch {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.View.TouchEventArgs> ((System.IObserver<Android.Views.View.TouchEventArgs> obs) => {
					EventHandler<Android.Views.View.TouchEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.Touch += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.Touch -= captured;
					});
				});
			}
		}
		public IObservable<Android.Views.View.FocusChangeEventArgs> FocusChange {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.View.FocusChangeEventArgs> ((System.IObserver<Android.Views.View.FocusChangeEventArgs> obs) => {
					EventHandler<Android.Views.View.FocusChangeEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.FocusChange += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.FocusChange -= captured;
					});
				});
			}
		}
		/// <summary>
		/// Child added and removed events let a subscriber follow views being added to or taken
		/// from the card after it was built, each reported once per change while the subscription
		/// is live.
		/// </summary>
		public IObservable<Android.Views.ViewGroup.ChildViewAddedEventArgs> ChildViewAdded {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.ViewGroup.ChildViewAddedEventArgs> ((System.IObserver<Android.Views.ViewGroup.ChildViewAddedEventArgs> obs) => {
					EventHandler<Android.Views.ViewGroup.ChildViewAddedEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.ChildViewAdded += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.ChildViewAdded -= captured;
					});
				});
			}
		}
		public IObservable<Android.Views.ViewGroup.ChildViewRemovedEventArgs> ChildViewRemoved {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.ViewGroup.ChildViewRemovedEventArgs> ((System.IObserver<Android.Views.ViewGroup.ChildViewRemovedEventArgs> obs) => {
					EventHandler<Android.Views.ViewGroup.ChildViewRemovedEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.ChildViewRemoved += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.ChildViewRemoved -= captured;
					});
				});
			}
		}
		/// <summary>
		/// The animation streams follow the same attach-on-subscribe, detach-on-dispose rule as the
		/// others. They report only events raised while a subscription is live; earlier starts or
		/// ends are not replayed to late subscribers.
		/// </summary>
		public IObservable<Android.Views.Animations.Animation.AnimationEndEventArgs> AnimationEnd {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.Animations.Animation.AnimationEndEventArgs> ((System.IObserver<Android.Views.Animations.Animation.AnimationEndEventArgs> obs) => {
					EventHandler<Android.Views.Animations.Animation.AnimationEndEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.AnimationEnd += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.AnimationEnd -= captured;
					});
				});
			}
		}
		public IObservable<Android.Views.Animations.Animation.AnimationRepeatEventArgs> AnimationRepeat {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.Animations.Animation.AnimationRepeatEventArgs> ((System.IObserver<Android.Views.Animations.Animation.AnimationRepeatEventArgs> obs) => {
					EventHandler<Android.Views.Animations.Animation.AnimationRepeatEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.AnimationRepeat += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.AnimationRepeat -= captured;
					});
				});
			}
		}
		public IObservable<Android.Views.Animations.Animation.AnimationStartEventArgs> AnimationStart {
			get {
				return System.Reactive.Linq.Observable.Create<Android.Views.Animations.Animation.AnimationStartEventArgs> ((System.IObserver<Android.Views.Animations.Animation.AnimationStartEventArgs> obs) => {
					EventHandler<Android.Views.Animations.Animation.AnimationStartEventArgs> captured = (sender, e) => obs.OnNext (e);
					_data.AnimationStart += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.AnimationStart -= captured;
					});
				});
			}
		}
	}
}
