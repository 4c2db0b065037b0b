/*
 * Maps a phone number and its type label to vendas_telefone, which can be linked to a client,
 * represented company, carrier or contact. It also provides a field validator for phone input.
 * ValidacaoTelefone just passes the work to ValidacaoTexto, using the maximum length given when it
 * is built.
 */
using Core.Clientes;
using Core.Infraestrutura.Validacao;
using Core.Infraestrutura.Validacao.Interfaces;
using Core.Representadas;
using Core.Sincronizacao;
using Newtonsoft.Json;

namespace Core.Contatos
{
    [SQLite.Table("vendas_telefone"), JsonObject(MemberSerialization.OptIn)]
    public class Telefone : Infraestrutura.ModelBase
    {
        public Telefone()
        {
            Numero = string.Empty;
            Tipo = string.Empty;
        }

        /// <summary>
        /// NOCASE collation makes SQLite ignore ASCII case when comparing numbers.
        /// </summary>
        [SQLite.Column("numero"), SQLite.Collation("NOCASE"), JsonProperty("numero")]
        public string Numero { get; set; }

        [SQLite.Column("tipo"), JsonProperty("tipo")]
        public string Tipo { get; set; }

        [SQLite.Column("cliente_id"), ReferenciaModel(typeof(Cliente))]
        public int ClienteID { get; set; }

        [SQLite.Column("representada_id"), ReferenciaModel(typeof(Representadas.Representada))]
        public int RepresentadaID { get; set; }

        [SQLite.Column("transportadora_id"), ReferenciaModel(typeof(Transportadoras.Transportadora))]
        public int TransportadoraID { get; set; }

        [SQLite.Column("contato_id"), ReferenciaModel(typeof(Contato))]
        public int ContatoID { get; set; }
    }

    public class ValidacaoTelefone : IValidacaoCampo
    {
        private readonly int _tamanhoMaximo;

        public ValidacaoTelefone(int tamanhoMaximo)
        {
            _tamanhoMaximo = tamanhoMaximo;
        }

        /// <summary>
        /// Builds a new ValidacaoTexto on each call, with the length limit fixed at construction,
        /// and returns whatever that validation produces.
        /// </summary>
        public ErroValidacao Validar(string dados)
        {
            var validacao = new ValidacaoTexto
            {
                TamanhoMaximo = _tamanhoMaximo
            };
            return validacao.Validar(dados);
        }
    }
}
