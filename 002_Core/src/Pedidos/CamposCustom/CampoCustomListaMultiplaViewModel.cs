/*
 * Builds a multi-select list model for a custom field of the list-multiple type. Its options come
 * from the field's items, and it converts between the selected options and the per-item link
 * records stored for an order. Loading goes through MakeFromPedido, which fetches fields with
 * their links, keeps only list-multiple ones, creates one model per field and syncs its selection
 * from those links. Saving goes the other way through ObterVinculos, which emits one link per
 * selected option, or a single empty link when nothing is selected. The empty link, whose
 * ItemListaId is null, is how "no selection" is stored, and the sync step reads it back the same
 * way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura;

namespace Core.Pedidos.CamposCustom
{
    public class CampoCustomListaMultiplaViewModel : MultiSelectViewModel
    {
        /// <summary>
        /// Source field, kept so that new and empty links can carry its ID and so callers can get
        /// it back through ObterCampoCustom.
        /// </summary>
        private readonly CampoCustom _campoCustom;

        /// <summary>
        /// Arguments are evaluated left to right, so the null check in ObterIdOuDispararExcecao
        /// runs before campoCustom.Nome is read, and a null field raises RegraDeNegocioException
        /// rather than a null dereference. The type check runs after the base constructor, and
        /// options are added only once it passes.
        /// </summary>
        private CampoCustomListaMultiplaViewModel(CampoCustom campoCustom) : base(ObterIdOuDispararExcecao(campoCustom), campoCustom.Nome)
        {
            _campoCustom = campoCustom;

            ValidarSeTipoDoCampoCustomEhDoTipoListaMultipla();

            AdicionarItens();
        }

        public bool EhViewModelDoCampoCustom(CampoCustom campo) => Id == campo.ID;

        private void AdicionarItens()
        {
            // Each field item becomes one option, in the order Itens yields them.
            IEnumerable<CampoCustomListaItemViewModel> itens = _campoCustom.Itens.Select(CampoCustomListaItemViewModel.Make);

            AdicionarItens(itens);
        }

        private static int ObterIdOuDispararExcecao(CampoCustom campoCustom)
        {
            if (campoCustom == null)
            {
                throw new RegraDeNegocioException("Não foi possível criar o campo extra lista multipla");
            }

            return campoCustom.ID;
        }

        private void ValidarSeTipoDoCampoCustomEhDoTipoListaMultipla()
        {
            if (_campoCustom.TipoDoCampoEhListaMultipla)
            {
                return;
            }

            throw new RegraDeNegocioException(
                "Não foi possível criar um campo extra lista multipla a partir de um campo extra que não é lista");
        }

        public void SelecionarItens(params CampoCustomPedido[] vinculos) => SelecionarItens(vinculos.AsEnumerable());

        public void SelecionarItens(IEnumerable<CampoCustomPedido> vinculos)
        {
            // Every link must belong to this field; a single foreign link rejects the whole call
            // before any option is selected.
            ValidarCampoCustomPedido(vinculos);

            base.SelecionarItens(ObterIdsDosItens(vinculos));
        }

        /// <summary>
        /// A link with no item (ItemListaId null) maps to 0 here, so empty links must be filtered
        /// out first, as the sync method does.
        /// </summary>
        private static IEnumerable<int> ObterIdsDosItens(IEnumerable<CampoCustomPedido> vinculos) =>
            vinculos.Select(i => i.ItemListaId.GetValueOrDefault());

        private void ValidarCampoCustomPedido(IEnumerable<CampoCustomPedido> vinculos)
        {
            // Any detects a foreign link, and First fetches that same link again so its ID can be
            // named in the message.
            if (vinculos.Any(VinculoNaoPertenceAoCampoCustomDestaViewModel))
            {
                CampoCustomPedido vinculoInvalido = vinculos.First(VinculoNaoPertenceAoCampoCustomDestaViewModel);
                throw new RegraDeNegocioException($"Vinculo {vinculoInvalido.ID} não pertence a este Campo Extra");
            }
        }

        private bool VinculoNaoPertenceAoCampoCustomDestaViewModel(CampoCustomPedido vinculo) =>
            vinculo.CampoCustomID != Id;

        public static CampoCustomListaMultiplaViewModel Make(CampoCustom campo) =>
            new CampoCustomListaMultiplaViewModel(campo);

        /// <summary>
        /// The Select is deferred: view models are built and synced each time the result is
        /// enumerated, and again on every new enumeration.
        /// </summary>
        public static IEnumerable<CampoCustomListaMultiplaViewModel> MakeFromPedido(Pedido pedido) =>
            CampoCustomPedido.BuscarCamposDeValorMultiplo(pedido)
                .Where(campoComVinculos => KeyValuePairCampoCustomComVinculos.Campo(campoComVinculos)
                    .TipoDoCampoEhListaMultipla)
                .Select(MakeFromCampoComVinculos);

        /// <summary>
        /// Same pipeline, but the fetch takes the order's online flag, company and ID instead of a
        /// Pedido.
        /// </summary>
        public static IEnumerable<CampoCustomListaMultiplaViewModel> MakeFromPedido(
            bool ehPedidoOnline,
            int empresaId,
            int pedidoId)
        {
            IDictionary<CampoCustom, IEnumerable<CampoCustomPedido>> camposComVinculosDeCamposMultiplos =
                CampoCustomPedido.BuscarCamposDeValorMultiplo(ehPedidoOnline, empresaId, pedidoId);
            return camposComVinculosDeCamposMultiplos
                .Where(campoComVinculos => KeyValuePairCampoCustomComVinculos.Campo(campoComVinculos)
                    .TipoDoCampoEhListaMultipla)
                .Select(MakeFromCampoComVinculos);
        }

        private static CampoCustomListaMultiplaViewModel MakeFromCampoComVinculos(
            KeyValuePair<CampoCustom, IEnumerable<CampoCustomPedido>> campoComVinculos)
        {
            // The model is built before it is synced, so the options exist before the links select
            // among them.
            CampoCustomListaMultiplaViewModel campoCustomListaMultiplaViewModel =
                Make(KeyValuePairCampoCustomComVinculos.Campo(campoComVinculos));
            campoCustomListaMultiplaViewModel.SincronizarEstadoDaViewModelComEstadoDosItensVinculadosAoPedido(
                KeyValuePairCampoCustomComVinculos.Vinculos(campoComVinculos));
            return campoCustomListaMultiplaViewModel;
        }

        public CampoCustom ObterCampoCustom() => _campoCustom;

        /// <summary>
        /// Rules by case: no links leaves the current selection untouched; a single empty link
        /// clears everything and stops; otherwise everything is cleared and only the non-empty
        /// links are selected. Example: links with ItemListaId 5, null and 8 clear the model and
        /// then select 5 and 8.
        /// </summary>
        public void SincronizarEstadoDaViewModelComEstadoDosItensVinculadosAoPedido(
            IEnumerable<CampoCustomPedido> vinculos)
        {
            if (!vinculos.Any())
            {
                return;
            }

            DesselecionarTodos();

            if (EhVinculoUnicoQueRepresentaVazio(vinculos))
            {
                return;
            }

            vinculos = vinculos.Where(v => !v.EhVinculoVazioDeListaMultipla);

            SelecionarItens(vinculos);
        }

        /// <summary>
        /// When Preenchido is false, this yields one empty link so that storing it records "nothing
        /// selected" rather than leaving no trace. Otherwise it yields one new link per selected
        /// option, built lazily when enumerated.
        /// </summary>
        public IEnumerable<CampoCustomPedido> ObterVinculos(Pedido pedido)
        {
            if (!Preenchido)
            {
                IEnumerable<CampoCustomPedido> vinculosQuandoViewModelVazia = ObterVinculosQuandoViewModelVazia(pedido);
                return vinculosQuandoViewModelVazia;
            }

            return ObterVinculosQuandoViewModelPreenchida(pedido);
        }

        public IEnumerable<CampoCustomPedido> ObterVinculos(int pedidoId, int empresaId)
        {
            if (!Preenchido)
            {
                IEnumerable<CampoCustomPedido> vinculosQuandoViewModelVazia =
                    ObterVinculosQuandoViewModelVazia(pedidoId, empresaId);
                return vinculosQuandoViewModelVazia;
            }

            return ObterVinculosQuandoViewModelPreenchida(pedidoId, empresaId);
        }

        private IEnumerable<CampoCustomPedido> ObterVinculosQuandoViewModelPreenchida(Pedido pedido) =>
            Selecionados.Select(item => CriarVinculoEntrePedidoEItem(pedido, item));

        private IEnumerable<CampoCustomPedido> ObterVinculosQuandoViewModelPreenchida(int pedidoId, int empresaId) =>
            Selecionados.Select(item => CriarVinculoEntrePedidoEItem(pedidoId, empresaId, item));

        private CampoCustomPedido[] ObterVinculosQuandoViewModelVazia(Pedido pedido) =>
            new[] {CampoCustomPedido.MakeVinculoVazioDeListaMultipla(_campoCustom, pedido)};

        private CampoCustomPedido[] ObterVinculosQuandoViewModelVazia(int pedidoId, int empresaId) =>
            new[] {CampoCustomPedido.MakeVinculoVazioDeListaMultipla(pedidoId, empresaId, _campoCustom.ID)};

        private CampoCustomPedido CriarVinculoEntrePedidoEItem(int pedidoId, int empresaId, SelectItemViewModel item)
        {
            CampoCustomPedido vinculo =
                CampoCustomPedido.MakeVinculoVazioDeListaMultipla(pedidoId, empresaId, _campoCustom.ID);
            vinculo.ItemListaId = item.Id;
            return vinculo;
        }

        private CampoCustomPedido CriarVinculoEntrePedidoEItem(Pedido pedido, SelectItemViewModel item)
        {
            CampoCustomPedido vinculo = CampoCustomPedido.MakeVinculoVazioDeListaMultipla(_campoCustom, pedido);
            vinculo.ItemListaId = item.Id;
            return vinculo;
        }

        /// <summary>
        /// True only for exactly one link whose ItemListaId is null; a null link among several
        /// others is filtered out instead.
        /// </summary>
        private bool EhVinculoUnicoQueRepresentaVazio(IEnumerable<CampoCustomPedido> vinculos)
        {
            if (!vinculos.ContemSomenteUmElemento())
            {
                return false;
            }

            return vinculos.Single().EhVinculoVazioDeListaMultipla;
        }

        /// <summary>
        /// GroupJoin keeps every field, even one with no matching link, pairing campo.ID with
        /// CampoCustomID. Example: fields 1 and 2 with links for fields 1, 1 and 3 give (1, two
        /// links) and (2, none); the link for field 3 is dropped.
        /// </summary>
        public static IEnumerable<KeyValuePair<CampoCustom, IEnumerable<CampoCustomPedido>>> AgruparCampoComVinculos(
            IEnumerable<CampoCustom> campos,
            IEnumerable<CampoCustomPedido> vinculos)
        {
            IEnumerable<KeyValuePair<CampoCustom, IEnumerable<CampoCustomPedido>>> camposComVinculos =
                campos.GroupJoin(
                    vinculos,
                    campo => campo.ID,
                    vinculo => vinculo.CampoCustomID,
                    (campo, vinculo) => new KeyValuePair<CampoCustom, IEnumerable<CampoCustomPedido>>(campo, vinculo));

            return camposComVinculos;
        }
    }
}
