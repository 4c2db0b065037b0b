/*
 * Queries representadas from SQLite for the logged session. Access to a single record is checked
 * through a delegate given at construction. Buscar builds its SQL by hand: non-administrators see
 * only representadas linked to them, and each search word appends a LIKE clause whose four
 * parameters go into the same list, in placeholder order.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Core.Sincronizacao;

namespace Core.Representadas
{
	public class RepresentadaGatewaySQLite : IRepresentadaGateway
	{
		public delegate bool ColaboradorTemAcessoARepresentada(int representadaID, Colaborador colaborador);
		private readonly ColaboradorTemAcessoARepresentada _colaboradorTemAcessoARepresentada;

		public RepresentadaGatewaySQLite(ColaboradorTemAcessoARepresentada colaboradorTemAcessoARepresentada)
		{
			_colaboradorTemAcessoARepresentada = colaboradorTemAcessoARepresentada;
		}

		public IRepresentada ObterPorID(int representadaID)
		{
			IRepresentada representada = MobileBD.bd.GetItem<Representada>(representadaID);

			// A missing row becomes RepresentadaInexistenteException instead of a null return.
			return representada != null ? representada : throw new RepresentadaInexistenteException(representadaID);
		}

		public IRepresentada ObterRepresentadaPadrao()
		{
			var representadas = MobileBD.bd.database.Table<Representada>().Where(representada => 
				representada.Excluido == false);
			
			// A default exists only when exactly one non-deleted representada is stored, across
			// all companies; zero or several give null.
			if (representadas == null || representadas.Count() != 1)
				return null;

			var representada = representadas.First();
			
			var colaborador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId);
			// Even the only candidate is withheld when the current collaborator has no access to
			// it.
			if (!_colaboradorTemAcessoARepresentada(representada.ID, colaborador))
				return null;

			return representada;
		}

		public IEnumerable<Representada> Buscar(string pesquisa)
		{
			var query = string.Empty;
			var listaParametros = new List<object>();

			var isAdmin = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId).Administrador;

			if (!isAdmin)
			{
				// The inner join keeps only rows linked to the current collaborator. MIN picks the
				// alphabetically smallest e-mail and phone number for each representada, not the
				// first one stored.
				query = @"select r.*, te.email as 'PrimeiroEmail', tt.numero as 'PrimeiroTelefone'
						from representadas_representada r
						inner join representadas_representadacolaborador rc on (rc.representada_id = r.id)
                        left join (select ve.representada_id as verepresentada_id, MIN(ve.email) as email from vendas_email ve group by ve.representada_id) as te on te.verepresentada_id = r.id
                        left join (select vt.representada_id as vtrepresentada_id, MIN(vt.Numero) as numero from vendas_telefone vt group by vt.representada_id) tt on tt.vtrepresentada_id = r.id	
						where r.empresa_id = ? and r.excluido = ? and rc.colaborador_id = ? ";
				
				listaParametros = new List<object> { Sessao.sessao.EmpresaLogada.ID, false, Sessao.sessao.ColaboradorId };
			}
			else
			{
				query = @"select r.*, te.email as 'PrimeiroEmail', tt.numero as 'PrimeiroTelefone'
						from representadas_representada r
                        left join (select ve.representada_id as verepresentada_id, MIN(ve.email) as email from vendas_email ve group by ve.representada_id) as te on te.verepresentada_id = r.id
                        left join (select vt.representada_id as vtrepresentada_id, MIN(vt.Numero) as numero from vendas_telefone vt group by vt.representada_id) tt on tt.vtrepresentada_id = r.id	
                        where r.empresa_id = ? and r.excluido = ? ";

				listaParametros = new List<object> { Sessao.sessao.EmpresaLogada.ID, false };
			}

			if (!string.IsNullOrWhiteSpace(pesquisa))
			{
				// Split with no arguments breaks the text on whitespace, and every word must match
				// because the clauses are joined with and. Consecutive spaces produce empty words
				// whose '%' pattern matches any non-null name.
				var palavras = pesquisa.Split();
				foreach (var palav in palavras)
				{
					query += GerarLikePesquisa(listaParametros, palav);
				}
			}

			query += " order by r.nome_fantasia ";

			// The in-memory sort by display name, with accents removed, replaces the SQL order.
			// OrderBy is stable, so names that tie keep their SQL order.
			return MobileBD.bd.database.Query<Representada>(query, listaParametros.ToArray()).OrderBy(r => Formatacao.RemoverAcentos(r.ToString().Trim()));
		}

		private string GerarLikePesquisa(List<object> argumentos, string palavra)
		{
			// For the word 'casa', this adds 'casa%' and '% casa%' for each name column, matching
			// names that start with the word or have a later word that starts with it.
			argumentos.Add($"{palavra}%");
			argumentos.Add($"% {palavra}%");
			argumentos.Add($"{palavra}%");
			argumentos.Add($"% {palavra}%");
			const string likePesquisa = " and (r.razao_social like ? or r.razao_social like ? or r.nome_fantasia like ? or r.nome_fantasia like ?) ";
			return likePesquisa;
		}
	}
}
