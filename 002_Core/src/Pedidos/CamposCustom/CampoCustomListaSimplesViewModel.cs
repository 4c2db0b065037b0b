/*
 * Single-select model for a list-type custom field, in which the empty option stands for "no
 * item". Make builds it from the field and its items, and SincronizarEstado selects an option from
 * a stored value. The two writers copy the selection back, either as an item ID or as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura;
using Core.Pedidos.CamposCustom;

namespace Core.Pedidos.CamposCustom
{
    public class CampoCustomListaSimplesViewModel : SelectViewModel
    {
        public CampoCustomListaSimplesViewModel(int id, string nome, bool makeOpcaoVazia = true) : base(id, nome,
            makeOpcaoVazia)
        {
        }

        protected override string NaoFoiInformadoONome => "Não foi informado o nome para o campo extra lista simples";

        public bool EhViewModelDoCampoCustom(CampoCustom campo) => Id == campo.ID;

        /// <summary>
        /// Wraps the base empty option so that it has the same type as the item options Make adds.
        /// </summary>
        public override SelectItemViewModel MakeOpcaoVazia() =>
            new CampoCustomListaItemViewModel(base.MakeOpcaoVazia());

        public void AtribuirSelecionadoAoCampoCustomPedido(CampoCustomPedido campoCustomPedido)
        {
            // The empty option is stored as null, never as its own Id.
            campoCustomPedido.ItemListaId = Selecionado.OpcaoVazia ? (int?) null : Selecionado.Id;
        }

        /// <summary>
        /// Unsaved records are skipped, leaving the current selection. For a saved record with no
        /// item, passing the field selects its first default item when
        /// PossuiItensComSelecionadoDefault holds, else 0. Without the field, or when no item is
        /// marked Selecionado, the null becomes 0 through GetValueOrDefault.
        /// </summary>
        public void SincronizarEstado(CampoCustomPedido campoCustomPedido, CampoCustom campoCustom = null)
        {
            if (!campoCustomPedido.Persistido)
            {
                return;
            }

            int? itemListaId = campoCustomPedido.ItemListaId;

            if (campoCustom != null && !itemListaId.HasValue)
            {
                itemListaId = campoCustom.PossuiItensComSelecionadoDefault
                    ? campoCustom.Itens.FirstOrDefault(item => item.Selecionado)?.ID
                    : 0;
            }

            SelecionarItem(itemListaId.GetValueOrDefault());
        }

        public void PopularCampoCustomPedido(CampoCustom campo, CampoCustomPedido valor)
        {
            // The empty option becomes an empty string; any other option becomes its Id as text,
            // e.g. 7 gives "7".
            string selecionadoId = Selecionado.OpcaoVazia ? string.Empty : Selecionado.Id.ToString();

            campo.SetValor(valor, selecionadoId);
        }

        /// <summary>
        /// Null and wrong-type fields raise argument exceptions here, unlike the multi-select
        /// model, which raises RegraDeNegocioException.
        /// </summary>
        public static CampoCustomListaSimplesViewModel Make(CampoCustom campoCustom)
        {
            if (campoCustom == null)
            {
                throw new ArgumentNullException("campoCustom", "Não foi possível criar o campo extra lista simples");
            }

            if (TipoDoCampoCustomNaoEhDoTipoLista(campoCustom))
            {
                throw new ArgumentException(
                    "Não foi possível criar um campo extra lista simples a partir de um campo extra que não é lista",
                    "campoCustom");
            }

            var viewModel = new CampoCustomListaSimplesViewModel(campoCustom.ID, campoCustom.Nome);
            IEnumerable<CampoCustomListaItemViewModel> itens =
                campoCustom.Itens.Select(CampoCustomListaItemViewModel.Make);

            viewModel.AdicionarItens(itens);

            return viewModel;
        }

        private static bool TipoDoCampoCustomNaoEhDoTipoLista(CampoCustom campoCustom) =>
            CampoCustomEntity.ObterTipo(campoCustom.Tipo) !=
            TiposCamposCustomEdicaoPedidoEnum.CampoLista;
    }
}
