/*
 * RecyclerView holder that keeps the inflated ItemProgramadoAgendaView so its item view model can
 * be reached again when the row is rebound.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Core.Agenda.UI;

namespace App.Droid.Agenda
{
    public class ListagemAgendaProgramadosViewHolder : RecyclerView.ViewHolder
    {
        private readonly ItemProgramadoAgendaView _view;

        public ListagemAgendaProgramadosViewHolder(ItemProgramadoAgendaView view) : base(view.Root)
        {
            _view = view;
        }

        public ItemProgramadoAgendaViewModel ViewModel => _view.ViewModel;
    }
}
