/*
 * Records the result of a creator filter check and shows, under "nomes", only the logged-in
 * collaborator's name, and only when that collaborator's ID is in the configured set.
 */
using Core.Colaboradores;
using Core.Pedidos;
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public class UsuarioAvaliado : FiltroAvaliado
    {
        public const string Nomes = "nomes";
        private readonly HashSet<int> _ids;
        private readonly IColaborador _colaboradorLogado;
        public UsuarioAvaliado(Filtro filtro, bool satisfeito, HashSet<int> ids, IColaborador colaboradorLogado) : base(filtro, satisfeito, false)
        {
            _ids = ids;
            _colaboradorLogado = colaboradorLogado;
        }

        public override IDictionary<string, object> Apresentar()
        {
            var usuario = new Dictionary<string, object>();
            // With ids {3, 7}: a logged-in collaborator with ID 7 yields a one-name array, while
            // ID 5 yields an empty array, never null.
            usuario.Add(Nomes, _ids.Contains(_colaboradorLogado.ID) ? new[] { _colaboradorLogado.Nome } : new string[] { });
            return usuario;
        }
    }
}
