using System;

namespace AndroidX.CardView.Widget
{
	/// <summary>
	/// An RxUI wrapper for exposing UI Events as observables: the CardView's Click, the one event its callers observe.
	/// </summary>
	internal class RxCardViewEvents
	{
	    private readonly CardView _data;

	    public RxCardViewEvents(CardView data)
	    {
	        _data = data;
	    }

		public IObservable<System.EventArgs> Click {
			get {
				return System.Reactive.Linq.Observable.Create<System.EventArgs> ((System.IObserver<System.EventArgs> obs) => {
					EventHandler captured = (sender, e) => obs.OnNext (e);
					_data.Click += captured;
					return System.Reactive.Disposables.Disposable.Create (() => {
						_data.Click -= captured;
					});
				});
			}
		}
	}
}
