/*
 * Stores extra addresses for a client in vendas_cliente_enderecos_adicionais. Like contacts,
 * saving one also flags the owning client as altered offline and saves that client.
 * EnderecoDeEntregaStruct is a plain holder for a delivery address. It joins its filled parts into
 * one comma-separated line and reports whether any part is filled.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Clientes;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Pedidos;
using Core.Sincronizacao;
using Newtonsoft.Json;

namespace Core.Contatos
{
    [SQLite.Table("vendas_cliente_enderecos_adicionais"), JsonObject(MemberSerialization.OptIn)]
    public class EnderecoAdicional : ModelBase
    {
        /// <summary>
        /// Every text field starts empty rather than null.
        /// </summary>
        public EnderecoAdicional()
        {
            Complemento = string.Empty;
            Bairro = string.Empty;
            Cidade = string.Empty;
            Numero = string.Empty;
            Cep = string.Empty;
            Endereco = string.Empty;
            Estado = string.Empty;
        }

        [SQLite.Column("cliente_id"), JsonProperty("cliente_id"), ReferenciaModel(typeof (Cliente))]
        public int ClienteID { get; set; }

        [SQLite.Column("complemento"), JsonProperty("complemento")]
        public string Complemento { get; set; }

        [SQLite.Column("bairro"), JsonProperty("bairro")]
        public string Bairro { get; set; }

        [SQLite.Column("cidade"), JsonProperty("cidade")]
        public string Cidade { get; set; }

        [SQLite.Column("numero"), JsonProperty("numero")]
        public string Numero { get; set; }

        [SQLite.Column("cep"), JsonProperty("cep")]
        public string Cep { get; set; }

        [SQLite.Column("endereco"), JsonProperty("endereco")]
        public string Endereco { get; set; }

        [SQLite.Column("estado"), JsonProperty("estado")]
        public string Estado { get; set; }

        [SQLite.Column("excluido"), JsonProperty("excluido")]
        public bool Excluido { get; set; }

        /// <summary>
        /// Read-only: it mirrors CadastradoOffline from ModelBase and is written to JSON as
        /// criado_offline.
        /// </summary>
        [SQLite.Column("criado_offline"), JsonProperty("criado_offline")]
        public bool CriadoOffline => CadastradoOffline;

        public override void Salvar()
        {
            base.Salvar();
            // A positive ClienteID is required before the owning client is loaded and flagged.
            if (ClienteID > 0)
            {
                Cliente clienteDoEndereco = MobileBD.bd.GetItem<Cliente>(ClienteID);

                clienteDoEndereco.AlteradoOffline = true;

                clienteDoEndereco.Salvar();
            }
        }
    }

    public class EnderecoDeEntregaStruct
    {
        public int? EnderecoEntregaId { get; set; }
        
        public string EnderecoEntregaNumero { get; set; }

        public string EnderecoEntregaEndereco { get; set; }

        public string EnderecoEntregaComplemento { get; set; }

        public string EnderecoEntregaEstado { get; set; }

        public string EnderecoEntregaCep { get; set; }

        public string EnderecoEntregaCidade { get; set; }

        public string EnderecoEntregaBairro { get; set; }

        public override string ToString()
        {
            // The parts run in this order: street, complement, number, CEP, neighbourhood, city
            // and state.
            var enderecDeEntrega = new List<string>
            {
                EnderecoEntregaEndereco,
                EnderecoEntregaComplemento,
                EnderecoEntregaNumero,
                EnderecoEntregaCep,
                EnderecoEntregaBairro,
                EnderecoEntregaCidade,
                EnderecoEntregaEstado
            };
    
            // Null or empty parts are dropped. For example, street "Rua A", number "10" and city
            // "X" with the rest empty give "Rua A, 10, X", and all parts empty give "".
            return string.Join(", ", enderecDeEntrega.Where(item => !string.IsNullOrEmpty(item)));
        }

        /// <summary>
        /// Returns false only when all seven text parts are null or empty, so a single filled part,
        /// even the state alone, makes the address valid. EnderecoEntregaId is not checked.
        /// </summary>
        public bool EnderecoEhValido()
        {
            if (string.IsNullOrEmpty(EnderecoEntregaNumero)         &&
                string.IsNullOrEmpty(EnderecoEntregaEndereco)       &&
                string.IsNullOrEmpty(EnderecoEntregaComplemento)    &&
                string.IsNullOrEmpty(EnderecoEntregaEstado)         &&
                string.IsNullOrEmpty(EnderecoEntregaCep)            &&
                string.IsNullOrEmpty(EnderecoEntregaCidade)         &&
                string.IsNullOrEmpty(EnderecoEntregaBairro))
            {
                return false;
            }
            return true;
        }
    }
}
