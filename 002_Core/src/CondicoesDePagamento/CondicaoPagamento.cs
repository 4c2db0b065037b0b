/*
 * SQLite row and JSON shape for a payment condition in table pedidos_condicaopagamento. Because of
 * MemberSerialization.OptIn, only members marked JsonProperty are serialized. The gateway's
 * supplier listings read a RepresentadaID of 0 as a condition offered alongside every supplier's
 * own.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Representadas;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.CondicoesDePagamento
{
    [Table("pedidos_condicaopagamento"), JsonObject(MemberSerialization.OptIn)]
    public class CondicaoPagamento : ModelBase, ICondicaoPagamento
    {
        public CondicaoPagamento()
        {
            // Starts Nome empty so callers that trim or format it do not receive null from a new
            // instance.
            Nome = string.Empty;
        }

        [Column("nome"), Collation("NOCASE"), JsonProperty("nome")]
        public string Nome { get; set; }

        [Column("excluido"), JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("empresa_id"), JsonProperty("empresa_id"), ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        [Column("representada_id"), JsonProperty("representada_id"), ReferenciaModel(typeof(Representada))]
        public int RepresentadaID { get; set; }

        [Column("valor_minimo"), JsonProperty("valor_minimo")]
        public decimal? ValorMinimo { get; set; }

        [Column("considerar_limite_credito"), JsonProperty("considerar_limite_credito")]
        public bool ConsiderarLimiteCredito { get; set; }
    }
}
