/*
 * Holds the views of one contact card so the adapter can fill them without searching the layout
 * again. The email and phone lists are looked up inside their own sections, because the adapter
 * hides a whole section when a contact has no entries of that kind.
 */
using Android.Content;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Core.Contatos;
using System;

namespace App.Droid.Clientes
{
    public class ContatosViewHolder : RecyclerView.ViewHolder, Android.Views.View.IOnClickListener
    {
        public TextView TextNome { get; private set; }
        public TextView TextCargo { get; private set; }
        public LinearLayout LayoutListaEmail { get; private set; }
        public LinearLayout LayourListaTelefone { get; private set; }
        public LinearLayout LayoutEmail { get; private set; }
        public LinearLayout LayoutTelefone { get; private set; }

        private readonly Action<int> _abrirEdicaoContato;

        public ContatosViewHolder(Android.Views.View itemView, Action<int> abrirEdicaoContato) : base(itemView)
        {
            _abrirEdicaoContato = abrirEdicaoContato;

            // Carrega o layout do Contato
            LayoutEmail = itemView.FindViewById<LinearLayout>(Resource.Id.emailsContato);
            LayoutTelefone = itemView.FindViewById<LinearLayout>(Resource.Id.telefonesContato);

            // Carrega os elementos do Contato
            TextNome = itemView.FindViewById<TextView>(Resource.Id.tvNomeContato);
            TextCargo = itemView.FindViewById<TextView>(Resource.Id.tvCargoContato);

            // Carrega as listas de Email e Telefone
            LayoutListaEmail = LayoutEmail.FindViewById<LinearLayout>(Resource.Id.emails);
            LayourListaTelefone = LayoutTelefone.FindViewById<LinearLayout>(Resource.Id.telefones);

            // Listners
            (itemView.FindViewById(Resource.Id.cardContato) as AndroidX.CardView.Widget.CardView).SetOnClickListener(this);
        }

        public void OnClick(Android.Views.View v)
        {
            // LayoutPosition is passed as is, and the fragment's callback uses it as an index into
            // its contact list.
            _abrirEdicaoContato(LayoutPosition);
        }
    }
}
