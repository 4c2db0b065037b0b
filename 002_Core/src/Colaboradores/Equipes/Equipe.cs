/*
 * Team record, stored as a row of equipes_equipe and sent as JSON with opt-in members. Its member
 * list is not a table column because it is marked Ignore. It is serialised under "usuarios" and
 * marked as nested EquipeColaborador rows linked by EquipeID. The explicit IEquipe.Colaboradores
 * property converts between interface items and concrete rows.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Empresas;
using Core.Sincronizacao;
using Core.Infraestrutura;
using Newtonsoft.Json;
using SQLite;

namespace Core.Colaboradores.Equipes
{
    [Table("equipes_equipe")]
    [JsonObject(MemberSerialization.OptIn)]
    public class Equipe : ModelBase, IEquipe
    {
        /// <summary>
        /// Starting with an empty list lets a new team take members right away, without a null
        /// check.
        /// </summary>
        public Equipe()
        {
            Colaboradores = new List<EquipeColaborador>();
        }

        [Column("empresa_id"), Collation("NOCASE")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public string EmpresaID { get; set; }

        [Column("nome"), Collation("NOCASE")]
        [JsonProperty("nome")]
        public string NomeEquipe { get; set; }

        /// <summary>
        /// The column name and the JSON key differ: "quantidade_usuarios" against
        /// "quantidade_de_usuarios".
        /// </summary>
        [Column("quantidade_usuarios")]
        [JsonProperty("quantidade_de_usuarios")]
        public int QuantidadeDeUsuarios { get; set; }

        [Ignore]
        [JsonProperty("usuarios")]
        [ModelAninhado(typeof(EquipeColaborador), "EquipeID")]
        public List<EquipeColaborador> Colaboradores { get; set; }

        [Ignore]
        List<IColaboradorEquipe> IEquipe.Colaboradores
        {
            // Builds a new list on every read. Items added to or removed from the returned list do
            // not change Colaboradores.
            get => Colaboradores.Cast<IColaboradorEquipe>().ToList();
            // Each incoming item is rebuilt with the copy constructor. Only EquipeID,
            // ColaboradorID and Responsavel carry over, and a null value makes Select throw
            // ArgumentNullException.
            set => Colaboradores = value.Select(colab => new EquipeColaborador(colab)).ToList();
        }

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }
    }
}
