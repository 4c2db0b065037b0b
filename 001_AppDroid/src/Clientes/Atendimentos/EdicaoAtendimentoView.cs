/*
 * Wraps the inflated edicao_atendimento layout and builds one field wrapper each for date, time,
 * contact means, result and details. Each field's lifecycle is parented to this view's Lifecycle.
 * Setting ViewModel hands each field its matching child view model from the core
 * EdicaoAtendimentoViewModel and then rebuilds the data bindings. The bindings are also rebuilt
 * whenever Lifecycle.IsActivated changes. They are disposed on every rebuild and recreated only
 * while the lifecycle is activated.
 */
using Android.Content;
using Android.Views;
using AndroidX.AppCompat.Widget;
using App.Droid.Utils.UI;
using App.Droid.Views;
using Core.Agenda.UI;
using Core.Clientes.Atendimentos.UI;
using Google.Android.Material.AppBar;
using Google.Android.Material.Tabs;
using Google.Android.Material.TextField;
using ReactiveUI;
using System;
using System.Reactive.Disposables;

namespace App.Droid.Clientes.Atendimentos
{
    public sealed class EdicaoAtendimentoView : IViewFor<EdicaoAtendimentoViewModel>
    {
        public static int LayoutId => Resource.Layout.edicao_atendimento;

        public LifecycleViewModel Lifecycle { get; } = new LifecycleViewModel();

        /// <summary>
        /// Current binding set. It is disposed and replaced on each AtualizarDataBinding call and
        /// stays disposed while the lifecycle is inactive.
        /// </summary>
        private IDisposable _dataBindings;
        private EdicaoAtendimentoViewModel _viewModel;

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (EdicaoAtendimentoViewModel)value;
        }

        public EdicaoAtendimentoViewModel ViewModel
        {
            get => _viewModel;
            // The setter dereferences value to reach its child view models, so it expects a
            // non-null view model.
            set
            {
                _viewModel = value;

                Data.ViewModel = _viewModel.Data;
                Hora.ViewModel = _viewModel.Hora;
                MeioDeContato.AtribuirViewModel(_viewModel.MeioDeContato);
                Resultado.AtribuirViewModel(_viewModel.Resultado);
                Detalhes.ViewModel = _viewModel.Detalhes;

                AtualizarDataBinding();
            }
        }

        public Context Context => Root.Context;

        public ViewGroup Root { get; }

        public TopAppBarView TopAppBar { get; }

        public CampoEdicaoDataView Data { get; }

        public CampoEdicaoHoraView Hora { get; }

        public SelectView MeioDeContato { get; }

        public SelectView Resultado { get; }

        public CampoEdicaoTextoView Detalhes { get; }

        /// <summary>
        /// Private; instances come from Inflate. Every Resource.Id looked up here must exist in the
        /// edicao_atendimento layout.
        /// </summary>
        private EdicaoAtendimentoView(ViewGroup root)
        {
            Root = root;
            TopAppBar = new TopAppBarView(Root.FindViewById<AppBarLayout>(Resource.Id.left_top_app_bar));
            Data = new CampoEdicaoDataView(Root.FindViewById<TextInputLayout>(Resource.Id.data));
            Hora = new CampoEdicaoHoraView(Root.FindViewById<TextInputLayout>(Resource.Id.hora));
            MeioDeContato = SelectView.FromLayoutTemplate("Meio de contato", Root.FindViewById<ViewGroup>(Resource.Id.meio_de_contato));
            Resultado = SelectView.FromLayoutTemplate("Resultado do atendimento", Root.FindViewById<ViewGroup>(Resource.Id.resultado_atendimento));
            Detalhes = new CampoEdicaoTextoView(Root.FindViewById<TextInputLayout>(Resource.Id.detalhes));

            BindLifecycleDosCampos();

            // WhenAnyValue fires at once with the current IsActivated value, so bindings are
            // evaluated during construction and again on every activation change.
            Lifecycle.WhenAnyValue(x => x.IsActivated).Subscribe(_ => AtualizarDataBinding());
        }

        /// <summary>
        /// With the defaults (null root, no attach), the inflated tree is left detached; the
        /// activity attaches it via SetContentView.
        /// </summary>
        public static EdicaoAtendimentoView Inflate(LayoutInflater layoutInflater, ViewGroup root = null, bool attachToRoot = false)
        {
            return new EdicaoAtendimentoView((ViewGroup)layoutInflater.Inflate(LayoutId, root, attachToRoot));
        }

        private void BindLifecycleDosCampos()
        {
            TopAppBar.Lifecycle.BindParent(Lifecycle);
            Data.Lifecycle.BindParent(Lifecycle);
            Hora.Lifecycle.BindParent(Lifecycle);
            MeioDeContato.Lifecycle.BindParent(Lifecycle);
            Resultado.Lifecycle.BindParent(Lifecycle);
            Detalhes.Lifecycle.BindParent(Lifecycle);
        }

        private void AtualizarDataBinding()
        {
            // Disposing before the activation check means that deactivation tears the old bindings
            // down even though no new set is made.
            _dataBindings?.Dispose();

            if (!Lifecycle.IsActivated)
                return;

            // New bindings belong in this composite, so the next rebuild or deactivation disposes
            // them.
            _dataBindings = new CompositeDisposable();
        }
    }
}
