/*
 * Copies one client's registration, address and contact data into a read-only value whose
 * properties Newtonsoft.Json writes under fixed snake_case keys. The constructor reads every field
 * straight from a Cliente and reduces its phone and email collections to plain string lists.
 */
using Core.Clientes;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.PDF
{
    public struct ModeloClientePDF
    {
        /// <summary>
        /// The JsonProperty names set the serialized keys, so renaming a C# property leaves the
        /// JSON output unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "inscricao_estadual")]
        public string InscricaoEstadual { get; }
        [JsonProperty(PropertyName = "nome_fantasia")]
        public string NomeFantasia { get; }
        [JsonProperty(PropertyName = "razao_social")]
        public string RazaoSocial { get; }
        [JsonProperty(PropertyName = "cnpj")]
        public string Cnpj { get; }
        [JsonProperty(PropertyName = "tipo")]
        public string Tipo { get; }
        [JsonProperty(PropertyName = "suframa")]
        public string Suframa { get; }
        [JsonProperty(PropertyName = "rua")]
        public string Rua { get; }
        [JsonProperty(PropertyName = "numero")]
        public string Numero { get; }
        [JsonProperty(PropertyName = "bairro")]
        public string Bairro { get; }
        [JsonProperty(PropertyName = "cep")]
        public string Cep { get; }
        [JsonProperty(PropertyName = "cidade")]
        public string Cidade { get; }
        [JsonProperty(PropertyName = "observacao")]
        public string Observacao { get; }
        [JsonProperty(PropertyName = "sigla_estado")]
        public string SiglaEstado { get; }
        [JsonProperty(PropertyName = "complemento")]
        public string Complemento { get; }
        [JsonProperty(PropertyName = "telefones")]
        public List<string> Telefones { get; }
        [JsonProperty(PropertyName = "emails")]
        public List<string> Emails { get; }
        /// <summary>
        /// A null cliente throws NullReferenceException on the first member read.
        /// default(ModeloClientePDF) skips this constructor and leaves every property null.
        /// </summary>
        public ModeloClientePDF(Cliente cliente)
        {
            InscricaoEstadual = cliente.InscricaoEstadual;
            NomeFantasia = cliente.NomeFantasia;
            RazaoSocial = cliente.RazaoSocial;
            Cnpj = cliente.CNPJ;
            Tipo = cliente.Tipo;
            Suframa = cliente.Suframa;
            Rua = cliente.Rua;
            Numero = cliente.Numero;
            Bairro = cliente.Bairro;
            Cep = cliente.CEP;
            Cidade = cliente.Cidade;
            Observacao = cliente.Observacao;
            // The source property is Estado, but the JSON key is sigla_estado.
            SiglaEstado = cliente.Estado;
            Complemento = cliente.Complemento;
            // ToList builds new lists, so later changes to cliente's collections do not show here.
            // A null collection makes Select throw ArgumentNullException.
            Telefones = cliente.Telefones.Select(t => t.Numero).ToList();
            Emails = cliente.Emails.Select(e => e.Email_).ToList();
        }
    }
}
