/*
 * A fluent builder for MenuProvider. The setters store values in fields and can be called in any
 * order; Build copies them into a new provider. If CriarFragmentProvider was called, Build also
 * registers the provider with the fragment's activity, tied to the given lifecycle owner and
 * state. Otherwise the caller gets an unregistered provider and must add it to a host itself.
 */
using System;
using Android.Graphics;
using Android.Views;
using AndroidX.Annotations;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace App.Droid.Utils.Menu
{
    public class MenuProviderBuilder : IDisposable
    {
        int _menuRes;
        Action<IMenuItem> _selecionarItem;
        Color? _corMenuItem;
        private Fragment _fragment;
        private ILifecycleOwner _lifecycleOwner;
        private AndroidX.Lifecycle.Lifecycle.State _lifecycleState;

        public MenuProviderBuilder()
        {
        }

        /// <summary>
        /// Setting a fragment also makes the built provider clear the menu before inflating,
        /// through EhFragment.
        /// </summary>
        public MenuProviderBuilder CriarFragmentProvider(Fragment fragment, ILifecycleOwner lifecycleOwner, AndroidX.Lifecycle.Lifecycle.State lifecycleState)
        {
            _fragment = fragment;
            _lifecycleOwner = lifecycleOwner;
            _lifecycleState = lifecycleState;
            return this;
        }

        public MenuProviderBuilder AoSelecionarItem(Action<IMenuItem> acao)
        {
            _selecionarItem = acao;
            return this;
        }

        public MenuProviderBuilder AdicionarMenu([MenuRes] int menuRes)
        {
            _menuRes = menuRes;
            return this;
        }

        public MenuProviderBuilder AlterarCorMenuItemTexto(Color textColor)
        {
            _corMenuItem = textColor;
            return this;
        }

        public MenuProvider Build()
        {
            var menu = new MenuProvider {
                MenuRes = _menuRes,
                SelecionarItem = _selecionarItem,
                EhFragment = _fragment is not null,
                MenuItemTextColor = _corMenuItem
            };

            if (_fragment is not null)
            {
                // When Build runs, the fragment must already be attached to an activity that
                // implements IMenuHost. With a lifecycle owner, the menu shows only while the
                // owner is at least in the given state, and it is removed when the owner is
                // destroyed.
                var menuHost = (IMenuHost)_fragment.Activity;
                menuHost.AddMenuProvider(menu, _lifecycleOwner, _lifecycleState);
            }

            return menu;
        }

        public void Dispose()
        {
        }
    }
}
