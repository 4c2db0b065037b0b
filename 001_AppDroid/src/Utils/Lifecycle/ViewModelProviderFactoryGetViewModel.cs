/*
 * Extension methods that get a ViewModel scoped to a fragment or to an activity. Each public
 * method turns TViewModel into its Java class and calls a private overload. That overload builds a
 * ViewModelProvider for the owner: with the default factory when no creator is given, or with a
 * ViewModelFactory wrapping the creator otherwise. The result is then cast back to TViewModel.
 */
using System;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Object = Java.Lang.Object;

namespace App.Droid.Utils.Lifecycle
{
    public static class ViewModelProviderFactoryGetViewModel
    {
        public static TViewModel ObterViewModel<TViewModel>(this Fragment @this, Func<TViewModel> creator = null)
            where TViewModel : ViewModel
        {
            var javaClass = Java.Lang.Class.FromType(typeof(TViewModel));

            // The provider returns the owner's stored instance when one exists for this class, so
            // the creator runs only on the first request.
            return (TViewModel) ObterViewModelDoViewModelProviders(@this, creator, javaClass);
        }

        public static TViewModel ObterViewModel<TViewModel>(this FragmentActivity @this, Func<TViewModel> creator = null)
            where TViewModel : ViewModel
        {
            var javaClass = Java.Lang.Class.FromType(typeof(TViewModel));

            return (TViewModel) ObterViewModelDoViewModelProviders(@this, creator, javaClass);
        }

        private static Object ObterViewModelDoViewModelProviders<TViewModel>(Fragment fragment, Func<TViewModel> creator, Java.Lang.Class javaClass)
            where TViewModel : ViewModel
        {
            if (creator is null)
            {
                // Without a creator, the default factory must be able to build TViewModel by
                // itself, for example through a parameterless constructor.
                return new ViewModelProvider(fragment).Get(javaClass);
            }

            return new ViewModelProvider(fragment, new ViewModelFactory<TViewModel>(creator)).Get(javaClass);
        }

        private static Object ObterViewModelDoViewModelProviders<TViewModel>(FragmentActivity activity, Func<TViewModel> creator, Java.Lang.Class javaClass)
            where TViewModel : ViewModel
        {
            if (creator is null)
            {
                return new ViewModelProvider(activity).Get(javaClass);
            }

            return new ViewModelProvider(activity, new ViewModelFactory<TViewModel>(creator)).Get(javaClass);
        }
    }
}
