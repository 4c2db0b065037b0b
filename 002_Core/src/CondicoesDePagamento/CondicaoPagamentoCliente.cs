/*
 * SQLite row and JSON shape for the link table representadas_condicaopagamentocliente, tying a
 * client to a payment condition under a supplier and company. The gateway joins it to
 * pedidos_condicaopagamento on condicao_pagamento_id and drops rows whose excluido flag is set on
 * either side. A link therefore counts only while both it and its condition are not deleted.
 */
using Core.Clientes;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Pedidos;
using Core.Representadas;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.CondicoesDePagamento
{
    [Table("representadas_condicaopagamentocliente"), JsonObject(MemberSerialization.OptIn)]
    public class CondicaoPagamentoCliente : ModelBase, ICondicaoPagamentoCliente
    {
        #region SQLite Columns
        [Column("cliente_id"), JsonProperty("cliente_id"), ReferenciaModel(typeof(Cliente))]
        public int ClienteID { get; set; }

        [Column("condicao_pagamento_id"), JsonProperty("condicao_pagamento_id"), ReferenciaModel(typeof(CondicaoPagamento))]
        public int CondicaoPagamentoID { get; set; }

        [Column("representada_id"), JsonProperty("representada_id"), ReferenciaModel(typeof(Representada))]
        public int RepresentadaID { get; set; }

        [Column("empresa_id"), JsonProperty("empresa_id"), ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        [Column("excluido"), JsonProperty("excluido")]
        public bool Excluido { get; set; }
        #endregion
    }
}
