/*
 * Row that links a collaborator to a team, with a flag for the team's responsible member and a
 * deletion flag. Saving a link also saves its parent team with AlteradoOffline set, so a change in
 * membership marks the team as changed too.
 */
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;

namespace Core.Colaboradores.Equipes
{
    [Table("equipes_equipecolaborador")]
    [JsonObject(MemberSerialization.OptIn)]
    public class EquipeColaborador : ModelBase, IColaboradorEquipe
    {
        /// <summary>
        /// The parameterless constructor lets sqlite-net's Table&lt;EquipeColaborador&gt;() and the
        /// JSON deserialiser create instances.
        /// </summary>
        public EquipeColaborador() { }

        /// <summary>
        /// Copies EquipeID, ColaboradorID and Responsavel; every other field keeps its default.
        /// </summary>
        public EquipeColaborador(IColaboradorEquipe colaboradorEquipe)
        {
            EquipeID = colaboradorEquipe.EquipeID;
            ColaboradorID = colaboradorEquipe.ColaboradorID;
            Responsavel = colaboradorEquipe.Responsavel;
        }

        [Column("equipe_id")]
        [JsonProperty("equipe_id")]
        [ReferenciaModel(typeof(Equipe))]
        public int EquipeID { get; set; }

        [Column("responsavel")]
        [JsonProperty("responsavel")]
        public bool Responsavel { get; set; }

        [Column("colaborador_id")]
        [JsonProperty("colaborador_id")]
        public int ColaboradorID { get; set; }

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }

        public override void Salvar()
        {
            // The link is saved first. Only after that is the parent team loaded and saved again.
            base.Salvar();

            // An EquipeID of 0 or less means the row points at no team, so no team is loaded or
            // marked.
            if(EquipeID > 0)
            {
                var equipe = MobileBD.bd.GetItem<Equipe>(EquipeID);
                equipe.AlteradoOffline = true;
                equipe.Salvar();
            }
        }
    }
}
