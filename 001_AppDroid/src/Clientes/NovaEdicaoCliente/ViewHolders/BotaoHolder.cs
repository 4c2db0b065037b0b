/*
 * Binds an ItemBotao to a BotaoPeltaro inside a RecyclerView row and reports its clicks through
 * the adapter's callback, passing the bound item's IndiceAcao and the button view.
 */
using Android.Views;
using App.Droid.Clientes.NovaEdicaoCliente.Models;
using App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao;
using App.Droid.Utils.Componentes;
using AndroidX.RecyclerView.Widget;
using System;

namespace App.Droid.Clientes.NovaEdicaoCliente.ViewHolders
{
    public class BotaoHolder:RecyclerView.ViewHolder, ICriarCampo
    {
        private readonly BotaoPeltaro _botaoPeltaro;
        private readonly Action<IndiceAcaoEdicaoCliente, View>? _viewClick;
        private ItemBotao? _botaoAtual;
        /// <summary>
        /// Private, so holders are built through Criar, which inflates the row layout.
        /// </summary>
        private BotaoHolder(View itemView, Action<IndiceAcaoEdicaoCliente, View> viewClick) : base(itemView)
        {
            this._botaoPeltaro = itemView.FindViewById<BotaoPeltaro>(Resource.Id.componenteBotaoConfigurado)!;
            this._viewClick = viewClick;
            // Until Configurar binds an item, _botaoAtual is null and clicks are ignored.
            this._botaoPeltaro.OnButtonClickListener += (_, _) =>
            {
                if (_botaoAtual != null)
                    _viewClick?.Invoke(_botaoAtual.IndiceAcao, _botaoPeltaro);
            };
        }

        public static BotaoHolder Criar(ViewGroup parent, Action<IndiceAcaoEdicaoCliente, View> viewClick)
        {
            var inflater = LayoutInflater.From(parent.Context);
            var view = inflater?.Inflate(Resource.Layout.item_botao_componente, parent, false);
            return new BotaoHolder(view, viewClick);
        }

        public void Configurar(BaseItemEdicaoCliente data)
        {
            var botao = (ItemBotao)data;
            _botaoPeltaro.Id = data.Id;
            _botaoPeltaro.ConfigurarBotao(botao.Texto, botao.Habilitado);
            // The click handler is added once in the constructor and reports the currently bound item.
            _botaoAtual = botao;
        }

        /// <summary>
        /// Refreshes only the enabled state, leaving the text and id as Configurar set them.
        /// </summary>
        public void AtualizarValidacoesEstado(BaseItemEdicaoCliente campo)
        {
            var itemEdit = (ItemBotao)campo;
            _botaoPeltaro.ConfigurarEnabled(itemEdit.Habilitado);
        }
    }
}
