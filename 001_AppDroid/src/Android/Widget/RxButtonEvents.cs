using System;

namespace Android.Widget
{
	/// <summary>
	/// An RxUI wrapper for exposing UI Events as observables: the Button's Click, the one event its callers observe.
	/// </summary>
	internal class RxButtonEvents
	{
	    private readonly Button _data;

	    public RxButtonEvents(Button data)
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
