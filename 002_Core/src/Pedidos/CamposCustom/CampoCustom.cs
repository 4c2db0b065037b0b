/*
 * Defines a per-company custom order field that is stored in SQLite and serialized to JSON, and
 * converts a CampoCustomPedido's value to and from text according to the field's Tipo. GetValor
 * reads the one value slot that matches the type and formats it. SetValor clears every slot
 * through ReciclarValores and then parses text into the matching slot. Duplicar chains the two to
 * copy a value from one order to another. List fields store the chosen option's ID, checked
 * against Itens, which must already be loaded because all list logic reads only that in-memory
 * collection.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.CamposCustom
{
    [Table("pedidos_campocustom")]
    [JsonObject(MemberSerialization.OptIn)]
    public class CampoCustom : ModelBase
    {
        /// <summary>
        /// These are never assigned, so they hold default(DateTime) and null; ReciclarValores uses
        /// the hour and decimal ones as the cleared values.
        /// </summary>
        public static readonly DateTime ValorDataDefault;
        public static readonly TimeSpan? ValorHoraDefault;
        public static readonly decimal? ValorDecimalDefault;
        /// <summary>
        /// Backing field that starts true, so a field built in code is visible to customers until
        /// set otherwise.
        /// </summary>
        private bool _exibirParaClientes = true;

        /// <summary>
        /// Not a table column: the options live in their own table and are attached after loading,
        /// as the gateway does, including options flagged as deleted.
        /// </summary>
        [Ignore, JsonProperty("itens"), ModelAninhado(typeof(CampoCustomItemLista), nameof(CampoCustomItemLista.CampoCustomId))]
        public List<CampoCustomItemLista> Itens { get; set; } = new List<CampoCustomItemLista>();

        public CampoCustom()
        {
            Nome = string.Empty;
            Tipo = string.Empty;
        }

        /// <summary>
        /// NOCASE collation makes SQLite compare and order names without regard to case, which also
        /// governs the gateway's OrderBy on Nome.
        /// </summary>
        [Column("nome"), JsonProperty("nome"), Collation("NOCASE")]
        public string Nome { get; set; }
        
        /// <summary>
        /// Holds the enum's short value as decimal text, as written by AtribuirTipo; every read
        /// parses it again through CampoCustomEntity.ObterTipo.
        /// </summary>
        [Column("tipo"), JsonProperty("tipo")]
        public string Tipo { get; set; }
        
        [Column("obrigatorio"), JsonProperty("obrigatorio")]
        public bool Obrigatorio { get; set; }
        
        [Column("excluido"), JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("empresa_id"), JsonProperty("empresa_id"), ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        [Column("exibir_para_cliente"), JsonProperty("exibir_para_cliente")]
        public bool? ExibirParaClientes { get => _exibirParaClientes; set => _exibirParaClientes = value ?? true; }
        
        [Column("formato"), JsonProperty("formato")]
        public int Formato { get; set; }

        [Column("casas_decimais"), JsonProperty("casas_decimais")]
        public int CasasDecimais { get; set; }

        [Column("lista_multipla"), JsonProperty("lista_multipla")]
        public bool ListaMultipla { get; set; }

        [Ignore, JsonIgnore]
        public bool TipoDoCampoEhLista => CampoCustomEntity.ObterTipo(Tipo) == TiposCamposCustomEdicaoPedidoEnum.CampoLista;

        [Ignore, JsonIgnore]
        public bool TipoDoCampoEhListaMultipla => TipoDoCampoEhLista && ListaMultipla;

        /// <summary>
        /// AtribuirItemListaSelecionado uses this to decide whether a default option exists for
        /// Duplicar's fallback.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool PossuiItensComSelecionadoDefault => Itens.Any(i => i.Selecionado);

        public void AtribuirTipo(TiposCamposCustomEdicaoPedidoEnum tipo)
        {
            Tipo = ((short)tipo).ToString();
        }

        /// <summary>
        /// Turns the stored list option ID into its display text; for example, ItemListaId 7 with
        /// option 7 valued Azul gives Azul. If the matched option has a null Valor the ID text is
        /// kept, and an empty value matches no option and stays empty.
        /// </summary>
        public string GetValorUI(CampoCustomPedido value)
        {
            var valorTexto = GetValor(value);
            if (TipoDoCampoEhLista)
            {
                valorTexto = Itens.FirstOrDefault(i => i.ID.ToString() == valorTexto)?.Valor ?? valorTexto;
            }

            return valorTexto;
        }

        /// <summary>
        /// Obtém o valor do campo customizado, formatado, para ser exibido no UI
        /// ou então ser gravado no JSON, na versão 2.0.
        /// </summary>
        public string GetValor(CampoCustomPedido campoCustomPedido)
        {
            if (campoCustomPedido == null)
                return string.Empty;

            // Checked before ObterTipo, so an empty, non-numeric or blocked Tipo yields an empty
            // string instead of reaching short.Parse.
            if (!CampoCustomEntity.TipoEhSuportado(Tipo))
                return string.Empty;

            switch (CampoCustomEntity.ObterTipo(Tipo))
            {
                case TiposCamposCustomEdicaoPedidoEnum.CampoTexto:
                case TiposCamposCustomEdicaoPedidoEnum.CampoSomenteLeitura:
                    return campoCustomPedido.ValorTexto ?? string.Empty;

                case TiposCamposCustomEdicaoPedidoEnum.CampoData:
                    // The default DateTime is the empty marker that ReciclarValores writes, so it
                    // produces an empty string rather than a formatted date.
                    if (campoCustomPedido.ValorData != new DateTime())
                    {
                        return Formatacao.DataSimples(campoCustomPedido.ValorData);
                    }
                    break;

                case TiposCamposCustomEdicaoPedidoEnum.CampoHora:
                    if (campoCustomPedido.ValorHora != null)
                    {
                        return Formatacao.Hora((TimeSpan)campoCustomPedido.ValorHora);
                    }
                    break;

                case TiposCamposCustomEdicaoPedidoEnum.CampoNumerico:
                    if (campoCustomPedido.ValorDecimal != null)
                    {
                        return Formatacao.NumeroDecimal(campoCustomPedido.ValorDecimal, CasasDecimais);
                    }
                    break;

                case TiposCamposCustomEdicaoPedidoEnum.CampoLista:
                    if (campoCustomPedido.ItemListaId.HasValue)
                    {
                        // Throws CampoCustomItemListaIdDesconhecidoException when the ID matches
                        // no loaded option (deleted ones count as loaded) instead of emitting a
                        // dangling ID.
                        ValidarItemListaId(campoCustomPedido.ItemListaId.Value);
                        return campoCustomPedido.ItemListaId.ToString();
                    }
                    break;
            }

            return string.Empty;
        }

        public void SetValor(CampoCustomPedido origem, CampoCustomPedido destino)
        {
            // Copies by round-tripping through the text form, so the destination gets the source
            // value as formatted and reparsed, with its other slots cleared.
            SetValor(destino, GetValor(origem));
        }

        /// <summary>
        /// Seta o valor do campo customizado, recebido 
        /// de  uma fonte (UI, JSON etc) para ser gravado no
        /// objeto base.
        /// </summary>
        public void SetValor(CampoCustomPedido campoCustomPedido, string valor)
        {
            if (campoCustomPedido == null)
                return;

            // Clearing comes first so that blank text, an unsupported type or a type change all
            // leave the destination empty rather than holding a stale value in another slot.
            ReciclarValores(campoCustomPedido);

            if (string.IsNullOrWhiteSpace(valor))
                return;

            if (!CampoCustomEntity.TipoEhSuportado(Tipo))
                return;

            switch (CampoCustomEntity.ObterTipo(Tipo))
            {
                case TiposCamposCustomEdicaoPedidoEnum.CampoTexto:
                case TiposCamposCustomEdicaoPedidoEnum.CampoSomenteLeitura:
                    campoCustomPedido.ValorTexto = valor;
                    break;

                case TiposCamposCustomEdicaoPedidoEnum.CampoData:
                    campoCustomPedido.ValorData = Formatacao.ParseDataSimples(valor);
                    break;

                case TiposCamposCustomEdicaoPedidoEnum.CampoHora:
                    campoCustomPedido.ValorHora = Formatacao.ParseHoraSimples(valor);
                    break;

                case TiposCamposCustomEdicaoPedidoEnum.CampoNumerico:
                    campoCustomPedido.ValorDecimal = Formatacao.ParseNumeroDecimalV2(valor);
                    break;

                case TiposCamposCustomEdicaoPedidoEnum.CampoLista:
                    // Convert.ToInt32 throws FormatException on non-numeric text; the ID is
                    // validated before assignment, so on failure the destination stays cleared.
                    var itemListaId = Convert.ToInt32(valor);
                    ValidarItemListaId(itemListaId);
                    campoCustomPedido.ItemListaId = itemListaId;
                    break;
            }
        }

        /// <summary>
        /// Non-list fields can always be copied; a list value can be copied when it is empty or
        /// points to a known, non-deleted option.
        /// </summary>
        public bool PodeDuplicar(CampoCustomPedido origem)
        {
            return CampoCustomEntity.ObterTipo(Tipo) != TiposCamposCustomEdicaoPedidoEnum.CampoLista || PodeDuplicarItemListaId(origem);
        }

        private bool PodeDuplicarItemListaId(CampoCustomPedido origem)
        {
            if (!origem.ItemListaId.HasValue)
            {
                return true;
            }

            try
            {
                // An unknown ID becomes false here instead of an exception; once this succeeds,
                // First cannot fail because a matching option exists.
                ValidarItemListaId(origem.ItemListaId.Value);
            }
            catch (CampoCustomItemListaIdDesconhecidoException)
            {
                return false;
            }

            return !Itens.First(i => i.ID == origem.ItemListaId).Excluido;
        }

        private void ValidarItemListaId(int itemListaId)
        {
            if (Itens.All(i => i.ID != itemListaId))
            {
                throw new CampoCustomItemListaIdDesconhecidoException(this, itemListaId);
            }
        }

        private static void ReciclarValores(CampoCustomPedido campoCustomPedido)
        {
            campoCustomPedido.ValorTexto = string.Empty;
            campoCustomPedido.ValorData = new DateTime();
            campoCustomPedido.ValorHora = ValorHoraDefault;
            campoCustomPedido.ValorDecimal = ValorDecimalDefault;
            campoCustomPedido.ItemListaId = null;
        }

        /// <summary>
        /// Drops deleted options that no given order value still points to. For example, options 1,
        /// 2 and 3 with 2 and 3 deleted, and one value holding 2, leaves options 1 and 2. With no
        /// arguments or a null array, every deleted option is dropped.
        /// </summary>
        public void RemoverItensExcluidosNaoReferenciados(params CampoCustomPedido[] itensReferenciados)
        {
            var idsDosReferenciados = itensReferenciados?
                .Where(i => i.ItemListaId.HasValue)?
                .Select(i => i.ItemListaId.Value) ?? new int[0];

            Itens = Itens
                .Where(i => !i.Excluido || idsDosReferenciados.Contains(i.ID))
                .ToList();
        }

        public void Duplicar(
            CampoCustomPedido origem,
            CampoCustomPedido destino
        )
        {
            // The destination is cleared even when nothing is copied, so a refused copy never
            // keeps an old value.
            ReciclarValores(destino);

            if (PodeDuplicar(origem))
            {
                SetValor(origem, destino);
            }
            else
            {
                // Fallback for a list value that cannot be copied: the first option marked
                // Selecionado becomes the value, or the destination stays empty if none is marked.
                if (TipoDoCampoEhLista)
                {
                    AtribuirItemListaSelecionado(destino);
                }
            }
        }

        private void AtribuirItemListaSelecionado(CampoCustomPedido destino)
        {
            if (PossuiItensComSelecionadoDefault)
            {
                SetValor(destino, Itens.First(i => i.Selecionado).ID.ToString());
            }
        }

        public bool VinculoDeOpcaoExcluida(CampoCustomPedido vinculo)
        {
            // An empty multiple-list link counts as not deleted; any other link must point to an
            // option in Itens, since First throws InvalidOperationException when none matches.
            return !vinculo.EhVinculoVazioDeListaMultipla && Itens.First(opcao => opcao.ID == vinculo.ItemListaId).Excluido;
        }

        public bool VinculoDeOpcaoNaoExcluida(CampoCustomPedido vinculo)
        {
            return !VinculoDeOpcaoExcluida(vinculo);
        }
    }
}
