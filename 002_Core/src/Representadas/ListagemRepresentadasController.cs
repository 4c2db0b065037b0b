/*
 * Read-only listing of representadas. Searches go through the representada gateway's text search,
 * which already restricts rows by company, by the deletion flag and, for non-administrators, by
 * linked collaborator. Adding and editing are both refused.
 */
using System.Collections.Generic;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;

namespace Core.Representadas
{
	public class ListagemRepresentadasController : ListagemController<Representada>
	{
		public ListagemRepresentadasController(IDeviceContext context) : base(context) { }

		public override IEnumerable<Representada> BuscarRegistros(string pesquisa, Infraestrutura.TipoPesquisa opcaoPesquisa)
		{
			return RepresentadaGatewaySQLiteFactory.Make().Buscar(pesquisa);
		}

		public override bool PermiteAdicionar()
		{
			return false;
		}

		public override bool PermiteEditar()
		{
			return false;
		}
	}
}
