/*
 * Membership of one colaborador in one equipe, with a responsible flag.
 */
namespace Core.Colaboradores.Equipes
{
    public interface IColaboradorEquipe
    {
        int EquipeID { get; set; }
        bool Responsavel { get; set; }
        int ColaboradorID { get; set; }
    }
}
