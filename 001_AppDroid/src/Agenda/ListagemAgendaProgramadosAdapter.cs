/*
 * Feeds the RecyclerView of scheduled agenda items. Each view holder gets its own item view model
 * from the core, and binding a position asks the core to fill that view model for the position
 * instead of giving item data to the view. While the activity is active, the list is resubmitted
 * from the core's ItensProgramados whenever that property changes or the core signals an update, a
 * removal or a new page. DiffUtil compares items with the state type's equivalence helpers, and
 * clicks from the item views are raised again as adapter events.
 */
using AndroidX.RecyclerView.Widget;
using Android.Views;
using System;
using Core.Agenda.UI;
using ReactiveUI;
using System.Reactive.Disposables;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;
using Java.Lang;
using Core.Infraestrutura.UI;
using App.Droid.Extensions;

namespace App.Droid.Agenda
{
  public class ListagemAgendaProgramadosAdapter : ListAdapter
  {
    private readonly IDialogView _dialogView;

    private readonly IActivatableView _lifecycle;

    private readonly ListagemAgendaViewModel _viewModel;

    public event EventHandler<int> AoClicar;

    public ListagemAgendaProgramadosAdapter(IDialogView dialogView, IActivatableView lifecycle, ListagemAgendaViewModel viewModel) : base(new ItemProgramadoAgendaDiffCallback())
    {
      _dialogView = dialogView;
      _lifecycle = lifecycle;
      _viewModel = viewModel;

      // The view model subscriptions run only while the activity is resumed, and they are rebuilt,
      // with a fresh list submission, on every resume.
      _lifecycle.WhenActivated(ObservarViewModel);
    }

    public event EventHandler<int> AoClicarNoPopupMenuDeEdicao;

    public event EventHandler<int> AoClicarNoPopupMenuDeExclusao;

    public event EventHandler<ItemProgramadoAgendaViewState> AoClicarNoBotaoDeAcao;

    /// <summary>
    /// This cast works because every holder comes from OnCreateViewHolder.
    /// </summary>
    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position) => OnBindViewHolder((ListagemAgendaProgramadosViewHolder)holder, position);

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
      var view = ItemProgramadoAgendaView.Inflate(parent.Context, parent, false);

      view.Lifecycle = _lifecycle;
      view.DialogView = _dialogView;

      // The view model belongs to the holder, not to an item. It is reused for whatever item the
      // holder is rebound to.
      view.ViewModel = _viewModel.CriarItemProgramadoViewModel();

      view.AoClicar += (_, itemId) => AoClicar?.Invoke(this, itemId);
      view.AoClicarNoPopupMenuDeEdicao += (_, itemId) => AoClicarNoPopupMenuDeEdicao?.Invoke(this, itemId);
      view.AoClicarNoPopupMenuDeExclusao += (_, itemId) => AoClicarNoPopupMenuDeExclusao?.Invoke(this, itemId);
      view.AoClicarNoBotaoDeAcao += (_, itemId) => AoClicarNoBotaoDeAcao?.Invoke(this, itemId);

      return new ListagemAgendaProgramadosViewHolder(view);
    }

    private void ObservarViewModel(CompositeDisposable disposable)
    {
      _viewModel
          .WhenAnyValue(vm => vm.ItensProgramados)
          .Subscribe(SubmitList)
          .DisposeWith(disposable);

      // Updates, removals and paging all resubmit the core's whole current list and leave the diff
      // callback to find what changed.
      _viewModel
          .ItemProgramadoAtualizadoPorPosicao
          .Subscribe(_ => SubmitList(_viewModel.ItensProgramados))
          .DisposeWith(disposable);

      _viewModel
          .ItemProgramadoRemovidoPorPosicao
          .Subscribe(_ => SubmitList(_viewModel.ItensProgramados))
          .DisposeWith(disposable);

      _viewModel
          .ItensProgramadosPaginados
          .Subscribe(_ => SubmitList(_viewModel.ItensProgramados))
          .DisposeWith(disposable);
    }

    private void OnBindViewHolder(ListagemAgendaProgramadosViewHolder holder, int position)
    {
      // Only the position goes to the core, which fills the holder's view model with the item at
      // that position.
      _viewModel.NotificarViewModelReciclada(holder.ViewModel, position);
    }

    #region DiffUtils

    private sealed class ItemProgramadoAgendaDiffCallback : DiffUtil.ItemCallback
    {
      /// <summary>
      /// Decides whether two entries are the same entity, so a row can be kept or moved instead of
      /// removed and added again.
      /// </summary>
      public override bool AreItemsTheSame(Java.Lang.Object oldItem, Java.Lang.Object newItem)
      {
        var notaLocalOld = oldItem.Cast<ItemProgramadoAgendaViewState>();
        var notaLocalNew = newItem.Cast<ItemProgramadoAgendaViewState>();

        return ItemProgramadoAgendaViewState.SaoEntidadesEquivalentes(notaLocalOld, notaLocalNew);
      }

      /// <summary>
      /// Used only for entries judged the same entity. It returns false when the row must be
      /// redrawn.
      /// </summary>
      public override bool AreContentsTheSame(Java.Lang.Object oldItem, Java.Lang.Object newItem)
      {
        var notaLocalOld = oldItem.Cast<ItemProgramadoAgendaViewState>();
        var notaLocalNew = newItem.Cast<ItemProgramadoAgendaViewState>();

        return ItemProgramadoAgendaViewState.SaoConteudosEquivalentes(notaLocalOld, notaLocalNew);
      }
    }

    #endregion
  }
}
