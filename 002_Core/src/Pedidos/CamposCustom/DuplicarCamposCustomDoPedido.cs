/*
 * Copies an order's custom-field values onto another order. Both orders must be non-null.
 * Single-value fields come first: both orders' field-to-value dictionaries are loaded, and each
 * destination field also found at the origin gets its value through CampoCustom.Duplicar. Then
 * every destination value is saved. Multi-value fields come next: for each destination list field
 * also present at the origin, new links are built from the origin's non-deleted option links. When
 * there are none, the field's default-selected options are used, and the links are saved only if
 * any exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.CamposCustom
{
    public static class DuplicarCamposCustomDoPedido
    {
        public static void Executar(Pedido pedidoDeOrigem, Pedido pedidoDeDestino)
        {
            ValidarParametros(pedidoDeOrigem, pedidoDeDestino);
            var camposCustomPedido = DuplicarCamposCustomPedido(pedidoDeOrigem, pedidoDeDestino);
            // Called even when the origin had no custom fields, in which case the sequence is
            // empty.
            pedidoDeDestino.Salvar(camposCustomPedido);

            var camposMultiplos = DuplicarCamposMultiplos(pedidoDeOrigem, pedidoDeDestino);
            // Skips the multi-value save when no field produced links.
            if (camposMultiplos.Any())
            {
                pedidoDeDestino.SalvarCamposDeValorMultiplo(camposMultiplos);
            }
        }

        private static void ValidarParametros(Pedido pedidoDeOrigem, Pedido pedidoDeDestino)
        {
            if (pedidoDeOrigem == null)
            {
                throw new Exception("Pedido de origem não existe.");
            }

            if (pedidoDeDestino == null)
            {
                throw new Exception("Pedido de destino não existe.");
            }
        }

        private static IEnumerable<CampoCustomPedido> DuplicarCamposCustomPedido(
            Pedido pedidoDeOrigem, 
            Pedido pedidoDeDestino)
        {
            var camposCustomDeOrigem = CampoCustomPedido.Buscar(pedidoDeOrigem);
            // Returning early skips loading the destination's fields when there is nothing to
            // copy.
            if (VerificarSeNaoTemCamposCustom(camposCustomDeOrigem))
            {
                return Enumerable.Empty<CampoCustomPedido>();
            }
            
            var camposCustomDeDestino = CampoCustomPedido.Buscar(pedidoDeDestino);
            CopiarValoresDoDestinoParaOrigem(camposCustomDeDestino, camposCustomDeOrigem);
            // Returns every destination value, including fields the origin lacks, which keep their
            // current content and are saved unchanged.
            return camposCustomDeDestino.Select(c => c.Value);
        }

        private static bool VerificarSeNaoTemCamposCustom(IDictionary<CampoCustom, CampoCustomPedido> camposCustomDeOrigem)
        {
            return !camposCustomDeOrigem.Any();
        }

        private static void CopiarValoresDoDestinoParaOrigem(
            IDictionary<CampoCustom, CampoCustomPedido> camposCustomDeDestino,
            IDictionary<CampoCustom, CampoCustomPedido> camposCustomDeOrigem)
        {
            foreach (var kvp in camposCustomDeDestino)
            {
                var campo = kvp.Key;
                // Fields present only in the destination are left untouched.
                if (camposCustomDeOrigem.TryGetValue(campo, out var valorOrigem))
                {
                    var valorDestino = kvp.Value;
                    // The field itself decides how a value moves from the origin record into the
                    // destination record.
                    campo.Duplicar(valorOrigem, valorDestino);
                }
            }
        }

        private static IEnumerable<CampoCustomPedido> DuplicarCamposMultiplos(Pedido pedidoDeOrigem, Pedido pedidoDeDestino)
        {
            var dicionarioDeVinculosNaOrigem = CampoCustomPedido.BuscarCamposDeValorMultiplo(pedidoDeOrigem);
            var dicionarioDeVinculosNoDestino = CampoCustomPedido.BuscarCamposDeValorMultiplo(pedidoDeDestino);
            // The capacity is only a size hint, since one field can yield several links or none.
            var resultado = new List<CampoCustomPedido>(dicionarioDeVinculosNoDestino.Count);

            foreach (var vinculosNoDestino in dicionarioDeVinculosNoDestino)
            {
                var campoDestino = vinculosNoDestino.Campo();
                
                if (dicionarioDeVinculosNaOrigem.TryGetValue(campoDestino, out var vinculosNaOrigem))
                {
                    // Takes the origin dictionary's own key instance, matched by ID, so the
                    // non-deleted-option filter later runs on the origin field's options.
                    var chaveDoCampoNaOrigem = dicionarioDeVinculosNaOrigem.Keys.First(key => key.ID == campoDestino.ID)!;
                    var vinculosDaOrigem = new KeyValuePair<CampoCustom, IEnumerable<CampoCustomPedido>>(chaveDoCampoNaOrigem, vinculosNaOrigem);
                    var vinculosDuplicados = DuplicarCampoMultiplo(
                        pedidoDeDestino, 
                        vinculosDaOrigem, 
                        vinculosNoDestino);
                    // Each destination field's links are appended in dictionary order, so the
                    // result can mix links of several fields.
                    resultado.AddRange(vinculosDuplicados!);
                }
            }

            return resultado;
        }

        private static IEnumerable<CampoCustomPedido> DuplicarCampoMultiplo(
            Pedido pedidoDeDestino,
            KeyValuePair<CampoCustom, IEnumerable<CampoCustomPedido>> origem,
            KeyValuePair<CampoCustom, IEnumerable<CampoCustomPedido>> destino)
        {
            var resultado = CriarVinculosDuplicadosDaOrigemParaODestino(pedidoDeDestino, origem, destino);
            
            /*
                Se a política está forçar opção de campo extra de lista múltipla na opção padrão, mas a ordem não bate com o pronto, 
                eu preciso atribuir as opções em branco do destino com a política aplicada.
             */
            if (!resultado.Any())
            {
                // Uses the destination field's options flagged Selecionado. If none are flagged,
                // the field ends with no links.
                resultado = CriarVinculosDeOpcoesSelecionadasPorPadrao(pedidoDeDestino, destino.Campo());
            }

            return resultado;
        }

        private static IEnumerable<CampoCustomPedido> CriarVinculosDuplicadosDaOrigemParaODestino(
            Pedido pedidoDeDestino, 
            KeyValuePair<CampoCustom, IEnumerable<CampoCustomPedido>> origem,
            KeyValuePair<CampoCustom, IEnumerable<CampoCustomPedido>> destino)
        {
            // Example: origin links to options 4 and 7, where option 7 no longer passes
            // VinculoDeOpcaoNaoExcluida, give one new destination link with ItemListaId 4.
            return origem
                .Vinculos()
                .Where(origem.Campo().VinculoDeOpcaoNaoExcluida)
                .Select(vinculoDeOrigem => CriarVinculoDeListaMultipla(pedidoDeDestino, destino.Campo(), vinculoDeOrigem.ItemListaId));
        }

        private static IEnumerable<CampoCustomPedido> CriarVinculosDeOpcoesSelecionadasPorPadrao(Pedido pedidoDeDestino, CampoCustom campo)
        {
            return campo.Itens
                .Where(opcao => opcao.Selecionado)
                .Select(opcaoSelecionadaPadrao => CriarVinculoDeListaMultipla(pedidoDeDestino, campo, opcaoSelecionadaPadrao.ID));
        }

        /// <summary>
        /// Each call builds a new link object for the destination order, so links are never shared
        /// with the origin.
        /// </summary>
        private static CampoCustomPedido CriarVinculoDeListaMultipla(Pedido pedidoDeDestino, CampoCustom campo, int? itemListaId)
        {
            // Starts from an empty list link bound to the field and destination order, then points
            // it at the chosen option.
            var vinculosParaSalvar = CampoCustomPedido.MakeVinculoVazioDeListaMultipla(campo, pedidoDeDestino);
            vinculosParaSalvar.ItemListaId = itemListaId;
            return vinculosParaSalvar;
        }
    }
}
