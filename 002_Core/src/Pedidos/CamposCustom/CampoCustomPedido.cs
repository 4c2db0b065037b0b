/*
 * Holds the persisted value of a custom field for one order, stored in SQLite and serialized to
 * JSON, together with static lookups that load each field with its value or links. Single-value
 * fields pair with one record, which is created blank when the order has none; multiple-value
 * fields pair with their whole set of links. Field definitions always come from the company in the
 * session, while records are looked up per order. Deleted fields are kept only when the order
 * still holds a value for them, and each kept field drops deleted items that its records do not
 * reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Core.Pedidos.CamposCustom;
using Core.Pedidos.Modelo;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Pedidos.CamposCustom
{
    [Table("pedidos_campocustompedido")]
    [JsonObject(MemberSerialization.OptIn)]
    public class CampoCustomPedido : ModelBase
    {
        /// <summary>
        /// ValorTexto starts empty rather than null, so new records carry an empty text value.
        /// </summary>
        public CampoCustomPedido()
        {
            ValorTexto = string.Empty;
        }

        /// <summary>
        /// New records start with the shared default hour from CampoCustom rather than null.
        /// </summary>
        [Column("valor_hora")]
        [JsonProperty("valor_hora")]
        public TimeSpan? ValorHora { get; set; } = CampoCustom.ValorHoraDefault;

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("pedido_id")]
        [JsonProperty("pedido_id")]
        [ReferenciaModel(typeof(Pedido))]
        public int PedidoID { get; set; }

        [Column("campo_custom_id")]
        [JsonProperty("campo_custom_id")]
        [ReferenciaModel(typeof(CampoCustom))]
        public int CampoCustomID { get; set; }

        [Column("valor_texto")]
        [JsonProperty("valor_texto")]
        public string ValorTexto { get; set; }

        [Column("valor_data")]
        [JsonProperty("valor_data")]
        public DateTime ValorData { get; set; }

        [Column("valor_decimal")]
        [JsonProperty("valor_decimal")]
        public decimal? ValorDecimal { get; set; }

        /// <summary>
        /// The JSON name differs from the column name. A null value also marks the empty link of a
        /// multi-select list.
        /// </summary>
        [Column("item_lista_id")]
        [JsonProperty("item_lista")]
        public int? ItemListaId { get; set; }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }


        /// <summary>
        /// The default DateTime value is read as "no date" and becomes null.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public DateTime? ValorDataNullable => ValorData != default(DateTime) ? ValorData : (DateTime?) null;

        /// <summary>
        /// This property has no setter and no initializer, so it is always null; empty links are
        /// therefore those whose ItemListaId is null.
        /// </summary>
        private static int? VinculoVazioDeListaMultipla { get; }

        [Ignore]
        [JsonIgnore]
        public bool EhVinculoVazioDeListaMultipla => ItemListaId == VinculoVazioDeListaMultipla;

        public void AtribuirVinculoVazioDeListaMultipla()
        {
            ItemListaId = VinculoVazioDeListaMultipla;
        }

        /// <summary>
        /// The dictionary compares keys with the EqualityComparer instance, and Add throws if two
        /// fields compare equal. A missing value is replaced by a new record for this order,
        /// company and field, so every kept field has a record.
        /// </summary>
        public static IDictionary<CampoCustom, CampoCustomPedido> Buscar(Pedido pedido)
        {
            int empresaID = Sessao.sessao.EmpresaLogada.ID;
            var camposCustomComValores = new Dictionary<CampoCustom, CampoCustomPedido>(new EqualityComparer());
            CampoCustomGateway campoCustomGateway = CampoCustomGatewayFactory.Make();
            CampoCustomPedidoGateway campoCustomPedidoGateway = CampoCustomPedidoGatewayFactory.Make();

            foreach (CampoCustom campo in campoCustomGateway.ObterCamposCustomDeValorUnico(empresaID))
            {
                CampoCustomPedido campoCustomPedido = campoCustomPedidoGateway
                    .ObterCampoCustomDoPedidoDeValorUnico(pedido, campo);

                if (CampoExcluidoEComValorInformadoOuCampoNaoExcluido(campo, campoCustomPedido))
                {
                    CampoCustomPedido campoCustomPedidoAux =
                        campoCustomPedido ?? Make(campo, pedido);
                    campo.RemoverItensExcluidosNaoReferenciados(campoCustomPedidoAux);
                    camposCustomComValores.Add(campo, campoCustomPedidoAux);
                }
            }

            return camposCustomComValores;
        }

        /// <summary>
        /// Works like the Pedido overload, but records are read through the online flag and the
        /// model's company and ID. List-type fields with no stored item are preset to the first
        /// item marked Selecionado. Example: items 3 (Selecionado) and 4 with ItemListaId null give
        /// ItemListaId 3.
        /// </summary>
        public static IDictionary<CampoCustom, CampoCustomPedido> Buscar(ModeloPedido modeloPedido, bool ehOnline)
        {
            int empresaID = Sessao.sessao.EmpresaLogada.ID;
            var camposCustomComValores = new Dictionary<CampoCustom, CampoCustomPedido>(new EqualityComparer());
            CampoCustomGateway campoCustomGateway = CampoCustomGatewayFactory.Make();
            CampoCustomPedidoGateway campoCustomPedidoGateway = CampoCustomPedidoGatewayFactory.Make();

            foreach (CampoCustom campo in campoCustomGateway.ObterCamposCustomDeValorUnico(empresaID))
            {
                CampoCustomPedido campoCustomPedido = campoCustomPedidoGateway
                    .ObterCampoCustomDoPedidoDeValorUnico(ehOnline, modeloPedido.EmpresaId, modeloPedido.Id, campo);

                if (CampoExcluidoEComValorInformadoOuCampoNaoExcluido(campo, campoCustomPedido))
                {
                    CampoCustomPedido campoCustomPedidoAux =
                        campoCustomPedido ?? Make(modeloPedido.Id, modeloPedido.EmpresaId, campo.ID);

                    campo.RemoverItensExcluidosNaoReferenciados(campoCustomPedidoAux);

                    // Tipo holds the enum's number as text, so the comparison uses the int value's
                    // string form.
                    if (campo.Tipo != ((int) TipoCampoCustom.CampoLista).ToString())
                    {
                        camposCustomComValores.Add(campo, campoCustomPedidoAux);
                    }
                    else
                    {
                        if (campoCustomPedidoAux.ItemListaId == null)
                        {
                            if (campo.Itens.Any(x => x.Selecionado))
                            {
                                campoCustomPedidoAux.ItemListaId = campo.Itens.FirstOrDefault(x => x.Selecionado)?.ID;
                            }
                        }

                        camposCustomComValores.Add(campo, campoCustomPedidoAux);
                    }
                }
            }

            return camposCustomComValores;
        }

        /// <summary>
        /// Unlike the single-value lookups, no record is created for fields without links, and a
        /// deleted field needs at least one link to be kept.
        /// </summary>
        public static IDictionary<CampoCustom, IEnumerable<CampoCustomPedido>> BuscarCamposDeValorMultiplo(
            Pedido pedido)
        {
            int empresaID = Sessao.sessao.EmpresaLogada.ID;
            var camposCustomComValores =
                new Dictionary<CampoCustom, IEnumerable<CampoCustomPedido>>(new EqualityComparer());
            CampoCustomGateway campoCustomGateway = CampoCustomGatewayFactory.Make();
            CampoCustomPedidoGateway campoCustomPedidoGateway = CampoCustomPedidoGatewayFactory.Make();

            foreach (CampoCustom campo in campoCustomGateway.ObterCamposCustomDeValorMultiplo(empresaID))
            {
                IEnumerable<CampoCustomPedido> campoCustomPedido = campoCustomPedidoGateway
                    .ObterCampoCustomDoPedidoDeValorMultiplo(pedido, campo);

                if (CampoExcluidoEComValorInformadoOuCampoNaoExcluido(campo, campoCustomPedido))
                {
                    campo.RemoverItensExcluidosNaoReferenciados(campoCustomPedido.ToArray());
                    camposCustomComValores.Add(campo, campoCustomPedido);
                }
            }

            return camposCustomComValores;
        }

        public static IDictionary<CampoCustom, IEnumerable<CampoCustomPedido>> BuscarCamposDeValorMultiplo(
            bool ehPedidoOnline,
            int empresaId,
            int pedidoId)
        {
            // Definitions use the session company while links use empresaId, so the two can
            // differ.
            int logadaEmpresaId = Sessao.sessao.EmpresaLogada.ID;
            var camposCustomComValores =
                new Dictionary<CampoCustom, IEnumerable<CampoCustomPedido>>(new EqualityComparer());
            CampoCustomGateway campoCustomGateway = CampoCustomGatewayFactory.Make();
            CampoCustomPedidoGateway campoCustomPedidoGateway = CampoCustomPedidoGatewayFactory.Make();

            foreach (CampoCustom campo in campoCustomGateway.ObterCamposCustomDeValorMultiplo(logadaEmpresaId))
            {
                IEnumerable<CampoCustomPedido> campoCustomPedido = campoCustomPedidoGateway
                    .ObterCampoCustomDoPedidoDeValorMultiplo(ehPedidoOnline, empresaId, pedidoId, campo);

                if (CampoExcluidoEComValorInformadoOuCampoNaoExcluido(campo, campoCustomPedido))
                {
                    campo.RemoverItensExcluidosNaoReferenciados(campoCustomPedido.ToArray());
                    camposCustomComValores.Add(campo, campoCustomPedido);
                }
            }

            return camposCustomComValores;
        }

        /// <summary>
        /// &amp;&amp; binds before ||, so this reads as (deleted and non-blank value) or not
        /// deleted. A live field always passes; a deleted one passes only when its value is not
        /// null, empty or whitespace.
        /// </summary>
        private static bool CampoExcluidoEComValorInformadoOuCampoNaoExcluido(CampoCustom campo,
            CampoCustomPedido campoPedido) =>
            campo.Excluido && !string.IsNullOrWhiteSpace(campo.GetValor(campoPedido)) || !campo.Excluido;

        /// <summary>
        /// A deleted field passes only when it has at least one link.
        /// </summary>
        private static bool CampoExcluidoEComValorInformadoOuCampoNaoExcluido(CampoCustom campo,
            IEnumerable<CampoCustomPedido> campoPedidoList) =>
            campo.Excluido && campoPedidoList.Any() || !campo.Excluido;

        private static CampoCustomPedido Make(CampoCustom campo, Pedido pedido)
        {
            return Make(pedido.ID, pedido.EmpresaID, campo.ID);
        }

        /// <summary>
        /// Builds a blank record with only the order, company and field IDs set; all other values
        /// keep their defaults.
        /// </summary>
        private static CampoCustomPedido Make(int pedidoId, int empresaId, int campoId)
        {
            return new CampoCustomPedido {PedidoID = pedidoId, EmpresaID = empresaId, CampoCustomID = campoId};
        }

        /// <summary>
        /// Make already leaves ItemListaId null; the call keeps the empty-link marker explicit.
        /// </summary>
        public static CampoCustomPedido MakeVinculoVazioDeListaMultipla(CampoCustom campo, Pedido pedido)
        {
            CampoCustomPedido vinculo = Make(campo, pedido);
            vinculo.AtribuirVinculoVazioDeListaMultipla();

            return vinculo;
        }

        public static CampoCustomPedido MakeVinculoVazioDeListaMultipla(int pedidoId, int empresaId, int campoId)
        {
            CampoCustomPedido vinculo = Make(pedidoId, empresaId, campoId);
            vinculo.AtribuirVinculoVazioDeListaMultipla();

            return vinculo;
        }
    }
}
