// Stand-in for AndroidX.Lifecycle.ViewModelProvider (androidx.lifecycle): Get returns the owner's model of that class,
// making it through the factory (by default, the public parameterless constructor) the first time.
using System;
using Android.Runtime;
using AndroidX.Lifecycle.ViewModels;

namespace AndroidX.Lifecycle
{
    public class ViewModelProvider : Java.Lang.Object
    {
        const string PrefixoChave = "androidx.lifecycle.ViewModelProvider.DefaultKey:";

        readonly ViewModelStore loja;
        readonly IFactory fabrica;

        /// <summary>
        /// This always uses NewInstanceFactory; androidx uses the owner's default factory when it
        /// offers one.
        /// </summary>
        public ViewModelProvider(IViewModelStoreOwner owner) : this(owner.ViewModelStore, new NewInstanceFactory()) { }
        public ViewModelProvider(IViewModelStoreOwner owner, IFactory factory) : this(owner.ViewModelStore, factory) { }

        public ViewModelProvider(ViewModelStore store, IFactory factory)
        {
            loja = store;
            fabrica = factory;
        }

        public virtual ViewModel Get(Java.Lang.Class modelClass) => Get(PrefixoChave + modelClass.Name, modelClass);

        public virtual ViewModel Get(string key, Java.Lang.Class modelClass)
        {
            var existente = loja.Get(key);
            if (existente != null && modelClass.Tipo.IsInstanceOfType(existente)) return existente;
            var modelo = (ViewModel)fabrica.Create(modelClass, new MutableCreationExtras());
            loja.Put(key, modelo);
            return modelo;
        }

        public T Get<T>() where T : ViewModel => (T)Get(Java.Lang.Class.FromType(typeof(T)));

        public interface IFactory : IJavaObject
        {
            Java.Lang.Object Create(Java.Lang.Class modelClass);
            Java.Lang.Object Create(Java.Lang.Class modelClass, CreationExtras extras) => Create(modelClass);
        }

        public class NewInstanceFactory : Java.Lang.Object, IFactory
        {
            /// <summary>
            /// Non-public constructors are accepted here; androidx requires a public one.
            /// </summary>
            public virtual Java.Lang.Object Create(Java.Lang.Class modelClass) => (Java.Lang.Object)Activator.CreateInstance(modelClass.Tipo, true);
        }
    }
}
