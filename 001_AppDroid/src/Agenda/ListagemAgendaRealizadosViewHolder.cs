/*
 * RecyclerView holder that keeps the inflated ItemRealizadoAgendaView so the adapter can pass its
 * item view model along with each new position.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Core.Agenda.UI;

namespace App.Droid.Agenda
{
    public class ListagemAgendaRealizadosViewHolder : RecyclerView.ViewHolder
    {
        private readonly ItemRealizadoAgendaView _view;

        public ListagemAgendaRealizadosViewHolder(ItemRealizadoAgendaView view) : base(view.Root)
        {
            _view = view;
        }

        public ItemRealizadoAgendaViewModel ViewModel => _view.ViewModel;
    }
}
