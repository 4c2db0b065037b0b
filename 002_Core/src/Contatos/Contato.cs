/*
 * Models a contact person in vendas_contato, linked to a client or a represented company, with
 * nested lists of e-mails and phones. Saving a contact also marks its client as altered offline
 * and saves that client, so any change to a contact flags the owning client as well. A static
 * query returns a client's contacts that are not deleted.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Clientes;
using Core.Sincronizacao;
using Newtonsoft.Json;

namespace Core.Contatos
{
    [SQLite.Table("vendas_contato"), JsonObject(MemberSerialization.OptIn)]
    public class Contato : Infraestrutura.ModelBase
    {
        public Contato()
        {
            // Both lists start empty, so callers can add to them without checking for null.
            Emails = new List<Email>();
            Telefones = new List<Telefone>();
        }

        [SQLite.Column("nome"), SQLite.Collation("NOCASE"), JsonProperty("nome")]
        public string Nome
        {
            get;
            set;
        }

        [SQLite.Column("cargo"), JsonProperty("cargo")]
        public string Cargo
        {
            get;
            set;
        }

        [SQLite.Column("excluido"), JsonProperty("excluido")]
        public bool Excluido
        {
            get;
            set;
        }

        /// <summary>
        /// ClienteID and RepresentadaID have no JsonProperty, so opt-in serialization leaves them
        /// out of JSON.
        /// </summary>
        [SQLite.Column("cliente_id"), ReferenciaModel(typeof(Cliente))]
        public int ClienteID
        {
            get;
            set;
        }

        [SQLite.Column("representada_id"), ReferenciaModel(typeof (Representadas.Representada))]
        public int RepresentadaID
        {
            get;
            set;
        }

        /// <summary>
        /// Ignored by SQLite because e-mails and phones live in their own tables; ModelAninhado
        /// names each nested type and its ContatoID link column.
        /// </summary>
        [SQLite.Ignore, JsonProperty("emails"), ModelAninhado(typeof(Email), "ContatoID")]
        public List<Email> Emails
        {
            get;
            set;
        }

        [SQLite.Ignore, JsonProperty("telefones"), ModelAninhado(typeof(Telefone), "ContatoID")]
        public List<Telefone> Telefones
        {
            get;
            set;
        }

        public override void Salvar()
        {
            base.Salvar();
            // Only a positive ClienteID updates a client; a contact tied only to a represented
            // company has no client to flag.
            if (ClienteID > 0)
            {
                Cliente clienteDoContato = Infraestrutura.Database.MobileBD.bd.GetItem<Cliente>(ClienteID);

                clienteDoContato.AlteradoOffline = true;

                clienteDoContato.Salvar();
            }
        }

        public override string ToString()
        {
            return Nome;
        }

        public static IEnumerable<Contato> BuscarContatosDoClienteSelecionado(int clienteId)
        {
            // Returns a sqlite-net query that runs against the database each time it is
            // enumerated, not a fixed list.
            return Infraestrutura.Database.MobileBD.bd
                               .database
                                    .Table<Contato>()
                                    .Where(contato => contato.ClienteID == clienteId && contato.Excluido == false);
        }
    }
}
