/*
 * A team with its name, a stored user count and its members as IColaboradorEquipe rows.
 */
using System.Collections.Generic;

namespace Core.Colaboradores.Equipes
{
    public interface IEquipe
    {
        int ID { get; set; }
        string NomeEquipe { get; set; }
        int QuantidadeDeUsuarios { get; set; }
        List<IColaboradorEquipe> Colaboradores { get; set; }
    }
}
