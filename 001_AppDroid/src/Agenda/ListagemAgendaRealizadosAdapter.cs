/*
 * Feeds the ItensRealizados list of ListagemAgendaViewModel into a RecyclerView. While the
 * lifecycle is active, the list is resubmitted whenever the property changes, an item is updated
 * by position or a page is loaded, and the nested DiffUtil callback compares view states to work
 * out row changes. Each new row gets its own item view model from CriarItemRealizadoViewModel.
 * Binding a position only tells the list view model which item view model now shows that position;
 * the row data is not set here.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Extensions;
using ReactiveUI;
using Core.Agenda.UI;
using Core.Infraestrutura;

namespace App.Droid.Agenda
{
    public class ListagemAgendaRealizadosAdapter : ListAdapter
    {
        private readonly IActivatableView _lifecycle;
        private readonly ListagemAgendaViewModel _viewModel;

        public ListagemAgendaRealizadosAdapter(
            IActivatableView lifecycle,
            ListagemAgendaViewModel viewModel) : base(new ItemRealidadoAgendaDiffCallback())
        {
            _lifecycle = lifecycle;
            _viewModel = viewModel;

            _lifecycle
                .WhenActivated((CompositeDisposable disposable) =>
                {
                    _viewModel
                        .WhenAnyValue(vm => vm.ItensRealizados)
                        .Subscribe(SubmitList)
                        .DisposeWith(disposable);

                    // These streams carry no list, so the current ItensRealizados is read at the
                    // moment each one emits.
                    _viewModel
                        .ItemRealizadoAtualizadoPorPosicao
                        .Subscribe(_ => SubmitList(_viewModel.ItensRealizados))
                        .DisposeWith(disposable);

                    _viewModel
                        .ItensRealizadosPaginados
                        .Subscribe(_ => SubmitList(_viewModel.ItensRealizados))
                        .DisposeWith(disposable);
                });
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            OnBindViewHolder((ListagemAgendaRealizadosViewHolder)holder, position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = ItemRealizadoAgendaView.Inflate(parent.Context, parent, attachToRoot: false);
            // Rows share the adapter's lifecycle, so their bindings follow the same activation.
            view.Lifecycle = _lifecycle;
            view.ViewModel = _viewModel.CriarItemRealizadoViewModel();

            return new ListagemAgendaRealizadosViewHolder(view);
        }

        private void OnBindViewHolder(ListagemAgendaRealizadosViewHolder holder, int position)
        {
            // The holder's view model is passed together with its new position, since recycled
            // holders move between positions.
            _viewModel.NotificarViewModelReciclada(holder.ViewModel, position);
        }

        /// <summary>
        /// Identity decides whether a row moved or was replaced; content equality decides whether
        /// an unchanged row needs rebinding.
        /// </summary>
        private sealed class ItemRealidadoAgendaDiffCallback : DiffUtil.ItemCallback
        {
            public override bool AreItemsTheSame(Java.Lang.Object itemAntigo, Java.Lang.Object novoItem)
            {
                return ItemRealizadoAgendaViewState.SaoEntidadesEquivalentes(
                    itemAntigo.Cast<ItemRealizadoAgendaViewState>(),
                    novoItem.Cast<ItemRealizadoAgendaViewState>());
            }

            public override bool AreContentsTheSame(Java.Lang.Object itemAntigo, Java.Lang.Object novoItem)
            {
                return ItemRealizadoAgendaViewState.SaoConteudosEquivalentes(
                    itemAntigo.Cast<ItemRealizadoAgendaViewState>(),
                    novoItem.Cast<ItemRealizadoAgendaViewState>());
            }
        }
    }
}
