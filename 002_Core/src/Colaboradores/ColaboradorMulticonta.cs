/*
 * Stores one row per account that a login email can use, in the separate multi-account SQLite
 * database, with the staff name, admin flag, sync state and due dates.
 * CriarPrimeiroColaboradorMulticonta seeds that table from the current session and from the staff
 * record of the account in use. Before adding the new row, it clears EmUso on every other row. The
 * static Buscar methods read the rows back. BuscarAtivos and BuscarLiberados match them against
 * the logged staff member's email, which they read from the main database through
 * ColaboradorGatewaySQLite.
 */
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Colaboradores
{
    [Table("multicontas_empresa")]
    [JsonObject(MemberSerialization.OptIn)]
    public class ColaboradorMulticonta : ModelBaseMulticonta, IEquatable<ColaboradorMulticonta>
    {
        [Column("nome_empresa")]
        [Collation("NOCASE")]
        [JsonProperty("nome_empresa")]
        public string NomeEmpresa { get; set; } = string.Empty;

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        public int EmpresaID { get; set; }

        [Column("nome")]
        [Collation("NOCASE")]
        [JsonProperty("nome")]
        public string NomeColaborador { get; set; } = string.Empty;

        /// <summary>
        /// Marks the account currently in use. CriarPrimeiroColaboradorMulticonta clears it on all
        /// rows before setting it on the new one, and BuscarColaboradorEmUso returns the first row
        /// that has it set.
        /// </summary>
        [Column("em_uso")]
        [JsonProperty("em_uso")]
        public bool EmUso { get; set; }

        /// <summary>
        /// Guarda se o Colaborador possui o campo Administrador igual a "true".
        /// </summary>
        [Column("administrador")]
        [JsonProperty("administrador")]
        public bool Administrador { get; set; }

        [Column("sincronizacao_ativa")]
        [JsonProperty("sincronizacao_ativa")]
        public bool SincronizacaoAtiva { get; set; }

        [Column("forcar_sincronizar")]
        [JsonProperty("forcar_sincronizar")]
        public bool ForcarSincronizar { get; set; } = true;

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("email")]
        [JsonProperty("email")]
        [Collation("NOCASE")]
        public string Email { get; set; }

        [Column("email_senha_codificado")]
        [JsonProperty("email_senha_codificado")]
        [Collation("NOCASE")]
        public string EmailSenhaCodificado { get; set; }

        [Column("ultima_sincronizacao")]
        [JsonProperty("ultima_sincronizacao")]
        public DateTime UltimaSincronizacao { get; set; } = DateTime.Now;

        [Column("data_vencimento")]
        [JsonProperty("data_vencimento")]
        public DateTime DataVencimento { get; set; }

        /// <summary>
        /// Release cutoff: a non-administrator row counts as released while this date is today or
        /// later. For example, today at 15:00 passes and yesterday does not. default(DateTime), as
        /// set by CriarPrimeiroColaboradorMulticonta, releases only administrators.
        /// </summary>
        [Column("data_tolerancia")]
        [JsonProperty("data_tolerancia")]
        public DateTime DataTolerancia { get; set; }

        /// <summary>
        /// Equality looks at ID alone, so two rows with the same ID but different data compare
        /// equal. other must not be null, since it is dereferenced.
        /// </summary>
        public bool Equals(ColaboradorMulticonta other) => ID == other.ID;

        public override void Salvar()
        {
            //Limpa o campo CamposAlterados, pois somos donos do ColaboradorMulticonta na database Multicontas, então não precisamos enviar o CamposAlterados por SINCRONIZAR
            CamposAlterados = "";
            base.Salvar();
        }

        public static ColaboradorMulticonta CriarPrimeiroColaboradorMulticonta()
        {
            //Reseta os que estão em uso
            foreach (var colaboradorMulticonta in BuscarTodos().Where(e => e.EmUso == true))
            {
                colaboradorMulticonta.EmUso = false;
                colaboradorMulticonta.Salvar();
            }

            // BuscarPorId returns an empty Colaborador, not null, for a zero or missing ID. Email
            // and Nome below are then empty strings, and BuscarColaboradorEmUso, which skips empty
            // emails, will not find the new row.
            var colaborador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId);
            // The ID is the staff member's ID from the session, not a new key. Both dates stay at
            // default(DateTime), and UltimaSincronizacao keeps its DateTime.Now initializer.
            var novoColaboradorMulticonta = new ColaboradorMulticonta()
            {
                EmpresaID = Sessao.sessao.EmpresaLogada.ID,
                ID = Sessao.sessao.ColaboradorId,
                Email = colaborador.Email,
                EmailSenhaCodificado = Sessao.sessao.EmpresaLogada.EmailSenhaCodificado,
                NomeEmpresa = Sessao.sessao.EmpresaLogada.NomeEmpresa,
                NomeColaborador = colaborador.Nome,
                EmUso = true,
                Administrador = colaborador.Administrador,
                ForcarSincronizar = false,
                DataVencimento = default(DateTime),
                DataTolerancia = default(DateTime)
            };

            // Written with MulticontasBD.bd.SaveItem directly rather than through the Salvar
            // override.
            MulticontasBD.bd.SaveItem(novoColaboradorMulticonta);
            return novoColaboradorMulticonta;
        }

        public static ColaboradorMulticonta BuscarPorID(int id)
        {
            // Returns null when no row has the ID; it does not check Excluido.
            return MulticontasBD.bd.database.Table<ColaboradorMulticonta>().FirstOrDefault(e => e.ID == id);
        }

        public static ColaboradorMulticonta BuscarColaboradorEmUso()
        {
            // Returns null when no undeleted row in use has a non-empty email.
            return MulticontasBD.bd.database.Table<ColaboradorMulticonta>().FirstOrDefault(e => e.EmUso && e.Excluido == false && e.Email != string.Empty);
        }

        public static List<ColaboradorMulticonta> BuscarTodos()
        {
            return MulticontasBD.bd.database.Table<ColaboradorMulticonta>().ToList();
        }

        public static List<ColaboradorMulticonta> BuscarAtivos()
        {
            // ObterCampoEmail returns null for a zero ColaboradorId, and the check below turns
            // that into an empty list.
            var emailDoColaboradorLogado = ColaboradorGatewaySQLiteFactory.Make().ObterCampoEmail(Sessao.sessao.ColaboradorId);
            if (string.IsNullOrEmpty(emailDoColaboradorLogado))
            {
                return new List<ColaboradorMulticonta>();
            }
            // The email column's NOCASE collation makes this match ignore ASCII case.
            return MulticontasBD.bd.database.Table<ColaboradorMulticonta>().Where(cm => cm.Excluido == false && cm.Email == emailDoColaboradorLogado).ToList();
        }

        public static List<ColaboradorMulticonta> BuscarLiberados()
        {
            var emailDoColaboradorLogado = ColaboradorGatewaySQLiteFactory.Make().ObterCampoEmail(Sessao.sessao.ColaboradorId);
            if (string.IsNullOrEmpty(emailDoColaboradorLogado))
            {
                return new List<ColaboradorMulticonta>();
            }
            // Applies the release rule of FiltrarLiberados in SQL, on top of the email and
            // Excluido filters. Comparing the full DateTime with today's midnight gives the same
            // result as comparing its Date.
            return MulticontasBD.bd.database.Table<ColaboradorMulticonta>().Where(cm => 
                                                                                        cm.Excluido == false && 
                                                                                        cm.Email == emailDoColaboradorLogado && 
                                                                                        (cm.DataTolerancia >= DateTime.Today || cm.Administrador)).ToList();
        }

        public static List<ColaboradorMulticonta> FiltrarLiberados(List<ColaboradorMulticonta> colaboradoresMulticonta)
        {
            // In-memory version of the release rule for a list the caller already holds. It does
            // not filter on Excluido or email, and a null list throws.
            return colaboradoresMulticonta.Where(cm => cm.DataTolerancia.Date >= DateTime.Today || cm.Administrador).ToList();
        }
    }
}
