/*
 * Wraps an inflated campo_detalhe_view layout, a detail field made of a label, a value text and an
 * icon, and binds it one way to a CampoDetalheViewModel with ReactiveUI. As in BotaoView, bindings
 * are built only while Lifecycle is activated and are rebuilt when activation or the view model
 * changes. The icon image and tint are not bound; callers set them through AtribuirIcone and
 * AtribuirIconeCor.
 */
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using ReactiveUI;
using System;
using System.Reactive.Disposables;
using AndroidX.AppCompat.Widget;

using static App.Droid.Utils.UI.Converters.ConversoresDeValor;
using Core.Infraestrutura.UI;
using Core.Agenda.UI;

namespace App.Droid.Utils.UI.Widget
{
    public sealed class CampoDetalheView : IViewFor<CampoDetalheViewModel>
    {
        public static int LayoutId => Resource.Layout.campo_detalhe_view;

        private IDisposable _dataBindings;
        private CampoDetalheViewModel _viewModel;

        public LifecycleViewModel Lifecycle { get; } = new LifecycleViewModel();

        public CampoDetalheView(ViewGroup root)
        {
            Root = root;

            // The root must contain these three ids; the lookups run only once, here.
            Label = root.FindViewById<TextView>(Resource.Id.detalheLabel);
            Valor = root.FindViewById<TextView>(Resource.Id.detalheValor);
            Icone = root.FindViewById<AppCompatImageView>(Resource.Id.detalheIcon);

            // Captures the value's text colors before anything changes them. Callers can restore
            // the default by assigning this back to ValorColorStateList.
            ValorColorStateListPadrao = ValorColorStateList;

            // Fires immediately with the current activation state, so the first binding update
            // runs here.
            Lifecycle.WhenAnyValue(x => x.IsActivated).Subscribe(_ => AtualizarDataBinding());
        }

        object IViewFor.ViewModel { get => ViewModel; set => ViewModel = (CampoDetalheViewModel)value; }

        public CampoDetalheViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;

                AtualizarDataBinding();
            }
        }

        public Android.Content.Context Context => Root.Context;

        public ViewGroup Root { get; }

        public TextView Label { get; }

        public TextView Valor { get; }

        public AppCompatImageView Icone { get; }

        public ColorStateList ValorColorStateListPadrao { get; }

        public ColorStateList ValorColorStateList
        {
            get => Valor.TextColors;
            set => Valor.SetTextColor(value);
        }


        public void AtribuirIcone(int resId)
        {
            Icone.SetImageResource(resId);
        }

        public void AtribuirIconeCor(int resId)
        {
            // Tints the icon with the color state list that ColorService builds from resId and
            // this view's context.
            Icone.SupportImageTintList = ColorService.ObterColorStateList(Context, resId);
        }

        /// <summary>
        /// Realizamos a criação dos bindings aqui para garantir que os bindings só estão ativos quando essa View
        /// estiver pronta para receber e exibir a informação.
        /// </summary>
        private void AtualizarDataBinding()
        {
            // Disposing before rebuilding keeps at most one set of bindings alive.
            _dataBindings?.Dispose();

            if (!Lifecycle.IsActivated)
                return;

            _dataBindings = new CompositeDisposable
            {
                BindLabel(),
                BindValor(),
                BindVisivel(),
                BindIcone()
            };
        }

        private IDisposable BindLabel() => this.OneWayBind(ViewModel, vm => vm.Nome, view => view.Label.Text);

        private IDisposable BindValor() => this.OneWayBind(ViewModel, vm => vm.Valor, view => view.Valor.Text, ConverterValor);

        /// <summary>
        /// ViewModel is read at each conversion, so the current Conversor applies; without one, the
        /// text is shown unchanged.
        /// </summary>
        private string ConverterValor(string valor) => ViewModel.Conversor != null ? ViewModel.Conversor(valor) : valor;

        /// <summary>
        /// Visibility drives the whole root, so label, value and icon are hidden together.
        /// </summary>
        private IDisposable BindVisivel() => this.OneWayBind(ViewModel, vm => vm.Visivel, view => view.Root.Visibility, BooleanoParaViewState);

        private IDisposable BindIcone()
        {
            // Only the icon's visibility is bound here.
            var bindingDisposable = new CompositeDisposable
            {
                this.OneWayBind(ViewModel, vm => vm.IconeVisivel, view => view.Icone.Visibility, BooleanoParaViewState)
            };
            return bindingDisposable;
        }
    }
}
