/*
 * ViewModel factories that answer every request by calling a stored creator delegate.
 */
using System;
using Android.Runtime;
using AndroidX.Lifecycle;
using AndroidX.Lifecycle.ViewModels;
using Object = Java.Lang.Object;

namespace App.Droid.Utils.Lifecycle
{
    public class ViewModelFactory<TViewModel> : Object, ViewModelProvider.IFactory
        where TViewModel : ViewModel
    {
        readonly Func<TViewModel> _creator;

        public ViewModelFactory(Func<TViewModel> creator)
        {
            _creator = creator;
        }

        /// <summary>
        /// The requested class is ignored and the creator's TViewModel is always returned, so this
        /// factory is only correct for requests of that type.
        /// </summary>
        public Object Create(Java.Lang.Class javaClass)
        {
            return _creator();
        }

        /// <summary>
        /// This overload receives creation extras; they are ignored as well.
        /// </summary>
        public Object Create(Java.Lang.Class javaClass, CreationExtras extras)
        {
            return _creator();
        }
    }

    /// <summary>
    /// Behaves the same as ViewModelFactory but has only the single-argument Create.
    /// </summary>
    [Obsolete("Utilizar ViewModelFactory")]
    public class ViewModelFactorySupportLibrary<TViewModel> : Object, ViewModelProvider.IFactory
        where TViewModel : ViewModel
    {
        readonly Func<TViewModel> _creator;

        public ViewModelFactorySupportLibrary(Func<TViewModel> creator)
        {
            _creator = creator;
        }

        public Object Create(Java.Lang.Class javaClass)
        {
            return _creator();
        }
    }
}
