/*
 * Maps an e-mail address and its type label to vendas_email, linked to a client, a represented
 * company or a contact. The text fields start empty. The link ids have no JsonProperty, so opt-in
 * serialization leaves them out of JSON.
 */
using Core.Clientes;
using Core.Representadas;
using Core.Sincronizacao;
using Newtonsoft.Json;

namespace Core.Contatos
{
    [SQLite.Table("vendas_email"), JsonObject(MemberSerialization.OptIn)]
    public class Email : Infraestrutura.ModelBase
    {
        public Email()
        {
            Email_ = string.Empty;
            Tipo = string.Empty;
        }

        /// <summary>
        /// NOCASE collation makes SQLite ignore ASCII case when comparing addresses.
        /// </summary>
        [SQLite.Column("email"), SQLite.Collation("NOCASE"), JsonProperty("email")]
        public string Email_ { get; set; }

        [SQLite.Column("tipo"), JsonProperty("tipo")]
        public string Tipo { get; set; }

        [SQLite.Column("cliente_id"), ReferenciaModel(typeof(Cliente))]
        public int ClienteID { get; set; }

        [SQLite.Column("representada_id"), ReferenciaModel(typeof(Representadas.Representada))]
        public int RepresentadaID { get; set; }

        [SQLite.Column("contato_id"), ReferenciaModel(typeof(Contato))]
        public int ContatoID { get; set; }

    }
}
