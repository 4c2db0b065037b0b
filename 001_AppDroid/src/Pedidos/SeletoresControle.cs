/*
 * Keeps an order's custom list-field choices in memory while the order is edited, and turns them
 * into rows for saving. ConfigurarCamposExtras loads the order's multiple-choice and single-choice
 * fields, fills empty ones from items flagged Selecionado, and publishes both dictionaries through
 * LiveData. SalvarValorSelecionadoNoCampoExtra then applies each pick from the selection box to
 * the dictionaries and to the items' Selecionado flags. The two Obter methods read the
 * dictionaries back as flat lists. ConfigurarCamposExtras must run first, because single-choice
 * saving indexes the dictionary by field.
 */
using AndroidX.Lifecycle;
using App.Droid.Utils.UI;
using Core.Pedidos.CamposCustom;
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura;
using System;
using System.Collections.Generic;
using Core.Pedidos;
using System.Linq;

namespace App.Droid.Pedidos
{
    public class SeletoresControle
    {
        private MutableLiveData _camposExtrasSeletoresSimples { get; } = new MutableLiveData();
        public LiveData CamposExtrasSeletoresSimples => _camposExtrasSeletoresSimples;
        private MutableLiveData _camposExtrasSeletoresMultiplos { get; } = new MutableLiveData();
        public LiveData CamposExtrasSeletoresMultiplos => _camposExtrasSeletoresMultiplos;

        /// <summary>
        /// Both dictionaries are replaced as a whole by ConfigurarCamposExtras. The multiple-choice
        /// one also has single entries replaced by SalvarListaSelecaoMultipla. Neither change is
        /// posted again to the LiveData.
        /// </summary>
        IDictionary < CampoCustom, CampoCustomPedido > CamposExtrasSelecaoSimples = new Dictionary<CampoCustom, CampoCustomPedido>();
        IDictionary < CampoCustom, IEnumerable<CampoCustomPedido>> CamposExtrasSelecaoMultipla = new Dictionary<CampoCustom, IEnumerable<CampoCustomPedido>>();
                                  
        public void ConfigurarCamposExtras(Pedido pedido)
        {
            // The multiple-choice dictionary is posted inside its own method. The single-choice
            // one is posted here, after its defaults are filled.
            ConfigurarItensSelecionadosCampoMultiplos(pedido);
            ConfigurarItensSelecionadosCampoSelecaoSimples(pedido);
            _camposExtrasSeletoresSimples.PostValue(new LiveDataHolder<IDictionary<CampoCustom, CampoCustomPedido>>(CamposExtrasSelecaoSimples));
        }

        /// <summary>
        /// Configura indicadores marcados apartir do campo extra busca multipla do pedido
        /// </summary>

        private void ConfigurarItensSelecionadosCampoMultiplos(Pedido pedido)
        {
            var itensSelecionados = CampoCustomPedido.BuscarCamposDeValorMultiplo(pedido).Where(it => it.Key.TipoDoCampoEhListaMultipla)
                                        .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            //Quando for um registro novo e seleção padrão for vazio deverá ser configurado a lista de retorno com algum valor. 

            foreach (var campo in itensSelecionados.Keys.ToList())
            {
                // Only fields with no stored rows get defaults, so saved choices are never
                // overwritten. The keys were copied with ToList so the loop does not enumerate the
                // dictionary it writes to.
                if (itensSelecionados[campo].None())
                {
                    ConfigurarItensPadraoCamposMultiplos(pedido.ID, campo, itensSelecionados);
                }
            }

            CamposExtrasSelecaoMultipla = itensSelecionados;
            _camposExtrasSeletoresMultiplos.PostValue(new LiveDataHolder<IDictionary<CampoCustom, IEnumerable<CampoCustomPedido>>>(CamposExtrasSelecaoMultipla));
        }

        private void ConfigurarItensPadraoCamposMultiplos(int pedidoId, CampoCustom valorKey, Dictionary<CampoCustom, IEnumerable<CampoCustomPedido>> camposMultiplos)
        {
            // One row is built per item flagged Selecionado. For example, items A (flagged), B and
            // C (flagged) give two rows, with ItemListaId A.ID and C.ID. With no flagged item, the
            // field keeps an empty list.
            var itensPadroes = valorKey.Itens.Where(it => it.Selecionado)
                                    .Select(item => new CampoCustomPedido()
                                    {
                                        PedidoID = pedidoId,
                                        EmpresaID = Sessao.sessao.EmpresaLogada.ID,
                                        CampoCustomID = valorKey.ID,
                                        ItemListaId = item.ID
                                    }).ToList();

            camposMultiplos[valorKey] = itensPadroes;
        }

        /// <summary>
        /// Configura indicadores marcados apartir do campo extra busca simples do pedido
        /// </summary>
        private void ConfigurarItensSelecionadosCampoSelecaoSimples(Pedido pedido)
        {
            // Each list field maps to a single CampoCustomPedido whose ItemListaId holds the
            // chosen item.
            var itensSelecionados = CampoCustomPedido.Buscar(pedido).Where(it => it.Key.TipoDoCampoEhLista)
                                        .ToDictionary(kvp => kvp.Key,kvp => kvp.Value);


            //Seleção inicial padrão
            foreach (var campoCustomPedido in itensSelecionados.Where(campoCustomPedido => !campoCustomPedido.Value.ItemListaId.HasValue))
                SelecionarItemPadrao(campoCustomPedido.Key, itensSelecionados);

            CamposExtrasSelecaoSimples = itensSelecionados;
        }

        private void SelecionarItemPadrao(CampoCustom campo, Dictionary<CampoCustom, CampoCustomPedido> itensSelecionados)
        {
            // The first flagged item wins. If none is flagged, ItemListaId stays without a value.
            var itemSelecionado = campo.Itens.Find(it => it.Selecionado);

            if (itemSelecionado == null)
                return;

            itensSelecionados[campo].ItemListaId = itemSelecionado.ID;
        }

        public List<CampoCustomPedido> ObterCamposDeSelecaoSimplesParaSalvarRegistro(int pedidoID)
        {
            var campos = new List<CampoCustomPedido>();
            
            //código somente para garantir que nunca de pau ( não tem como obter um valor no indicador para empresa). 
            foreach (var campoExtraSeletor in CamposExtrasSelecaoSimples)
            {
                // A row with EmpresaID 0 takes the logged-in company. A field with a null row gets
                // a new row with no ItemListaId, so every field in the dictionary yields exactly
                // one entry.
                if (campoExtraSeletor.Value != null && campoExtraSeletor.Value.EmpresaID == 0)
                {
                    campoExtraSeletor.Value.EmpresaID = Sessao.sessao.EmpresaLogada.ID;
                }

                var campo = campoExtraSeletor.Value ?? new CampoCustomPedido
                {
                    PedidoID = pedidoID,
                    EmpresaID = Sessao.sessao.EmpresaLogada.ID,
                    CampoCustomID = campoExtraSeletor.Key.ID
                };

                campos.Add(campo);
            }

            return campos;
        }

        public List<CampoCustomPedido> ObterCamposDeSelecaoMultiplaParaSalvarRegistro()
        {
            var camposMultiplos = new List<CampoCustomPedido>();

            // Fields whose list is empty add nothing to the result.
            var campos = CamposExtrasSelecaoMultipla.SelectMany(i => i.Value);

            camposMultiplos.AddRange(campos);
            return camposMultiplos;
        }

        /// <summary>
        /// Salvar seleção do campo extra escolhido na caixa de seleção
        /// </summary>
        public void SalvarValorSelecionadoNoCampoExtra(int pedidoId, CampoCustom campoCustom, List<OptionModel> options)
        {
            // Any exception is logged and swallowed, including an unknown item id or a field
            // missing from the single-choice dictionary. Picks applied before the failure stay
            // applied.
            try
            {
                if (campoCustom.ListaMultipla)
                {
                    SalvarListaSelecaoMultipla(pedidoId, campoCustom, options);
                    return;
                }

                SalvarListaSelecaoSimples(campoCustom, options);
            }
            catch (Exception ex)
            {
                DevLogGateway.LogarErro(ex);
            }
        }

        /// <summary>
        /// Salvar campos multiplos CampoCustomPedido
        /// </summary>
        private void SalvarListaSelecaoMultipla(int pedidoId, CampoCustom campoCustom, List<OptionModel> options) 
        {
            var camposMultipla = new List<CampoCustomPedido>();

            foreach (var option in options)
            {
                // Inside the loop options.Any() is always true, so the item's flag simply follows
                // option.IsSelected, and later default lookups see the user's choice.
                SeleciononarItemDoCampoExtra(campoCustom.Itens, option.Id, options.Any() && option.IsSelected);

                if (options.None() == false && option.IsSelected)
                {
                    var campoPorDddurabilidade = new CampoCustomPedido()
                    {
                        PedidoID = pedidoId,
                        EmpresaID = Sessao.sessao.EmpresaLogada.ID,
                        CampoCustomID = campoCustom.ID,
                        ItemListaId = option.Id
                    };

                    camposMultipla.Add(campoPorDddurabilidade);
                }
            }

            // The field's whole list is replaced. For example, options 1 (selected), 2 (not
            // selected) and 3 (selected) leave rows for items 1 and 3.
            CamposExtrasSelecaoMultipla[campoCustom] = camposMultipla;
        }

        /// <summary>
        /// Salvar campos simples CampoCustomPedido
        /// </summary>
        private void SalvarListaSelecaoSimples(CampoCustom campoCustom, List<OptionModel> options)
        {
            var campoPedido = CamposExtrasSelecaoSimples[campoCustom];

            // An empty option list clears the choice. The lookup of id 0 only changes an item
            // whose ID is 0.
            if(options.None())
            {
                SeleciononarItemDoCampoExtra(campoCustom.Itens, 0, options.Any());
                campoPedido.AtribuirVinculoVazioDeListaMultipla();
            } else
            {
                // Each option overwrites ItemListaId, so the last option decides the value. An
                // unknown id throws before that option is applied, but earlier options remain
                // applied.
                foreach (var option in options)
                {
                    ValidarItemListaId(campoCustom, option.Id);
                    SeleciononarItemDoCampoExtra(campoCustom.Itens, option.Id, options.Any() && option.IsSelected);
                    campoPedido.ItemListaId = option.Id;
                }
            }
        }

        private void SeleciononarItemDoCampoExtra(List<CampoCustomItemLista> field, int selectedItemId, bool opcaoIsSelected) 
        {
            // An id with no matching item is ignored silently.
            var itemSelecionado = field.FirstOrDefault(item => item.ID == selectedItemId);
            if (itemSelecionado != null)
                itemSelecionado.Selecionado = opcaoIsSelected;
        }

        public OptionModel BuscarCampoSelecionado(string campoNome, List<CampoCustomItemLista> Itens, int itemSelecionado)
        {
            // A missing item shows "-----". The third argument is true only for ids above zero, so
            // id 0 gives "-----" with false.
            var valor = Itens.FirstOrDefault(i => i.ID == itemSelecionado)?.Valor ?? "-----";
            var optionModel = new OptionModel(itemSelecionado, valor, itemSelecionado > 0, true).GerarOptionModelDinamico(campoNome);
            return optionModel;
        }

        void ValidarItemListaId(CampoCustom campoCustom, int itemListaId)
        {
            // This throws when no item has the id, so an empty Itens list always throws.
            if (campoCustom.Itens.All(i => i.ID != itemListaId))
                throw new CampoCustomItemListaIdDesconhecidoException(campoCustom, itemListaId);
        }
    }
}
