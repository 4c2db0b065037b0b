/*
 * Lets ViewModelProvider build a C# view model from a delegate. Create ignores the requested Java
 * class and returns whatever the stored creator produces on each call.
 */
#nullable enable
using System;
using AndroidX.Lifecycle;
using Java.Lang;
using Object = Java.Lang.Object;

namespace App.Droid.Utils.UI
{
    public class BaseViewModelFactory<TViewModel> : Object, ViewModelProvider.IFactory where TViewModel: ViewModel
    {
        private readonly Func<TViewModel> _creator;

        public BaseViewModelFactory(Func<TViewModel> creator)
        {
            _creator = creator;
        }

        public Object Create(Class javaClass)
        {
            return _creator();
        }
    }
}
