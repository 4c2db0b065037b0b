/*
 * Reads staff rows from the mobile SQLite database for a single account, the EmpresaID given at
 * construction, which every query filters on except the two single-column lookups by ID. List
 * queries also drop soft-deleted rows. Where the results are sorted, the sort runs in memory on
 * the trimmed name passed through Formatacao.RemoverAcentos. BuscarPorId goes through Cached under
 * a key that Colaborador.Salvar clears, and each single-ID lookup logs an error and returns a
 * fallback when the ID is zero.
 */
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Colaboradores
{
    public class ColaboradorGatewaySQLite : Gateway<Colaborador>, IColaboradorGateway
    {
        private readonly int _empresaID;
        public static readonly string ChaveDoCacheObterPorId = "ColaboradorGatewaySQLite.BuscarPorId";

        public ColaboradorGatewaySQLite(int empresaID)
        {
            _empresaID = empresaID;
        }

        public IEnumerable<Colaborador> Buscar()
        {
            // The SQL order by Nome only settles ties: LINQ's OrderBy below is stable and re-sorts
            // the list by the normalized name. The returned sequence is deferred, so that sort
            // runs each time a caller enumerates it.
            var colaboradores = MobileBD.bd.database.Table<Colaborador>()
                                           .Where(c => c.EmpresaID == _empresaID && c.Excluido == false)
                                           .OrderBy(c => c.Nome)
                                           .ToList();
            var colaboradoresOrdenados = colaboradores.OrderBy(c => Formatacao.RemoverAcentos(c.ToString().Trim()));

            return colaboradoresOrdenados;
        }

        public IEnumerable<IColaborador> Buscar(string pesquisa)
        {
            // A null pesquisa throws here, before any query runs. The lower-cased text is matched
            // as a substring of the lower-cased Nome.
            string pesquisaLower = pesquisa.ToLower();
            var objetos = MobileBD.bd.database.Table<Colaborador>()
                            .Where(c => c.EmpresaID == _empresaID
                                            && c.Nome.ToLower().Contains(pesquisaLower)
                                            && c.Excluido == false)
                            .ToList();
            var ordenados = objetos.OrderBy(c => Formatacao.RemoverAcentos(c.ToString().Trim()));

            return ordenados;
        }

        public List<Colaborador> ObterColaboradoresAtivos()
        {
            return MobileBD.bd.database.Table<Colaborador>()
                              .Where(c => c.EmpresaID == _empresaID && c.Excluido == false)
                              .ToList();
        }

        public Colaborador BuscarPorEmail(string email)
        {
            // Returns null when no row matches. The email column's NOCASE collation makes the SQL
            // equality ignore ASCII case.
            return MobileBD.bd.database.Table<Colaborador>().FirstOrDefault(c => c.EmpresaID == _empresaID && c.Email == email && c.Excluido == false);
        }
        
        public Colaborador BuscarPorId(int idColaborador)
        {
            // ID zero is logged and answered with a new empty Colaborador rather than null, so
            // callers can read its fields without a null check.
            if (LogarErroSeColaboradorIdForZero(idColaborador, nameof(BuscarPorId))) return new Colaborador();

            // The cache key holds both the ID and the account, so a cached entry is only returned
            // to a gateway built for the same account.
            Colaborador colaborador = Cached.Get(ChaveDoCacheObterPorId, new List<object> { idColaborador, _empresaID }, () => Obter(c => c.ID == idColaborador && c.EmpresaID == _empresaID), null);
            // A missing row gets the same empty-object fallback, after logging.
            if (colaborador == null)
            {
                DevLogGateway.LogarErro(new Exception("Colaborador nulo ao chamar método BuscarPorId de ColaboradorGatewaySQLite"));
                return new Colaborador();
            }
            return colaborador;
        }

        /// <summary>
        /// Explicit interface members forward to the public methods, which return the concrete
        /// Colaborador types to direct callers.
        /// </summary>
        IEnumerable<IColaborador> IColaboradorGateway.Buscar() => Buscar();

        public bool ObterCampoBloquearClientes(int colaboradorId)
        {
            if (LogarErroSeColaboradorIdForZero(colaboradorId, nameof(ObterCampoBloquearClientes))) return false;

            // Unlike the other queries, this one filters only by id, not by account or Excluido.
            return MobileBD.bd.database.ExecuteScalar<bool>(@"SELECT bloquear_clientes
                                   FROM vendas_colaborador
                                  WHERE id = ?",
                                   colaboradorId);
        }

        public string ObterCampoEmail(int colaboradorId)
        {
            if (LogarErroSeColaboradorIdForZero(colaboradorId, nameof(ObterCampoEmail))) return null;

            return MobileBD.bd.database.ExecuteScalar<string>(@"SELECT email
                                   FROM vendas_colaborador
                                  WHERE id = ?",
                                   colaboradorId);
        }

        /// <summary>
        /// Logs and returns true only for zero; negative IDs pass through to the query.
        /// </summary>
        private static bool LogarErroSeColaboradorIdForZero(int colaboradorId, string nomeMetodoParaLogDeErro)
        {
            if (colaboradorId == 0) DevLogGateway.LogarErro(new Exception($"Colaborador é zero ao chamar método {nomeMetodoParaLogDeErro} de ColaboradorGatewaySQLite"));
            return colaboradorId == 0;
        }

        /// <summary>
        /// Staff of this account whose ID is in the list; deleted records are left out, as in
        /// Buscar. The order is not defined, callers sort.
        /// </summary>
        public List<Colaborador> FiltrarPorIds(IEnumerable<int> colaboradoresIds)
        {
            // Materialized once, so the LINQ-to-SQLite translation receives a concrete list for
            // the Contains test. A null argument throws here.
            var ids = colaboradoresIds.ToList();
            return MobileBD.bd.database.Table<Colaborador>()
                              .Where(c => c.EmpresaID == _empresaID && ids.Contains(c.ID) && c.Excluido == false)
                              .ToList();
        }

        IColaborador IColaboradorGateway.BuscarPorId(int idColaborador) => BuscarPorId(idColaborador);

        IEnumerable<IColaborador> IColaboradorGateway.FiltrarPorIds(IEnumerable<int> colaboradoresIds) => FiltrarPorIds(colaboradoresIds);
    }
}
