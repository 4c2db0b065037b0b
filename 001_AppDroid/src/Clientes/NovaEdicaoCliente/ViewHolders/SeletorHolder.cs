/*
 * Binds a picker row of the client editing list to an ItemSeletor and reports picker actions to
 * the owner. Configurar sets the hint, the initial text and the description of current selections.
 * When a data class is given, it also sets a SeletorConfiguracaoBase for the picker. Event
 * handlers are attached only on the first bind and always read _seletor, so after recycling they
 * act on the latest item.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.NovaEdicaoCliente.Models;
using App.Droid.Clientes.NovaEdicaoCliente.Seletores;
using App.Droid.Utils.Componentes.ComponenteDeBusca;
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao;
using System.Linq;

namespace App.Droid.Clientes.NovaEdicaoCliente.ViewHolders
{
    public class SeletorHolder : RecyclerView.ViewHolder, ICriarCampo
    {
        private readonly SelecionadorDeItensView _siSeletor;
        private readonly Action<IndiceAcaoEdicaoCliente, View> _viewClick;
        private ItemSeletor _seletor;
        private bool _eventosConfigurados;

        private SeletorHolder(View itemView, Action<IndiceAcaoEdicaoCliente, View> viewClick) : base(itemView)
        {
            _siSeletor = itemView.FindViewById<SelecionadorDeItensView>(Resource.Id.siSeletor);
            _viewClick = viewClick;
        }
        
        public static SeletorHolder Criar(ViewGroup parent, Action<IndiceAcaoEdicaoCliente, View> viewClick)
        {
            return new SeletorHolder(LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.HolderSelecionadorDeItens, parent, false), viewClick);
        }
        
        public void Configurar(BaseItemEdicaoCliente data)
        {
            var seletor = (ItemSeletor)data;

            _siSeletor.Id = data.Id;
            _siSeletor.ConfigurarHint(seletor.Label);
            ConfigurarSeletor(seletor);
        }

        private void ConfigurarSeletor(ItemSeletor seletor)
        {
            // Texto takes precedence over Placeholder. For example, an empty Texto with
            // Placeholder "Selecione" shows the placeholder, and if both are empty the picker's
            // initial text is left unchanged.
            var texto = string.IsNullOrEmpty(seletor.Texto) ? seletor.Placeholder : seletor.Texto;
            
            if(!string.IsNullOrEmpty(texto))
                _siSeletor.ConfigurarTextoInicial(texto);

            if (seletor.ItensSelecionados.Any())
                _siSeletor.ConfigurarDescricao(seletor.ItensSelecionados);

            if (seletor.ClasseDeDado is not null)
            {
                var configuracaoSeletor = new SeletorConfiguracaoBase(seletor.ItensSelecionados, seletor.ClasseDeDado);
                _siSeletor.AdicionarClasseConfiguracaoSeletor(configuracaoSeletor);
            }
            
            // Handlers act on the item currently bound to this holder.
            _seletor = seletor;
            // Subscribing again on each rebind would stack handlers and fire the callback several
            // times per click.
            if (_eventosConfigurados)
                return;
            _eventosConfigurados = true;
            _siSeletor.OnSelectorClickListener += (_, _) => _viewClick(_seletor.IndiceAcao, _siSeletor);
            // A new selection replaces the item's list and copies the picker's resulting
            // description into Texto, keeping the item in step with what is shown.
            _siSeletor.OnItemSelectedListener += (_, args) =>
            {
                _seletor.ItensSelecionados = args;
                _seletor.Texto = _siSeletor.Descricao;
            };
            // Clearing empties the item before notifying, so the owner sees the cleared state when
            // handling IndiceAcaoLimpar.
            _siSeletor.AoLimparClickListener += (_, _) =>
            {
                _seletor.ItensSelecionados = new List<OptionModel>();
                _seletor.Texto = _siSeletor.Descricao;
                _viewClick(_seletor.IndiceAcaoLimpar, _siSeletor);
            };
        }
    }
}
