using System;
using SQLite;
using System.Reflection;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using Core.Colaboradores;
using Core.Empresas;
using Core.Infraestrutura.Exceptions;
using Core.Infraestrutura.Utils;
using Environment = System.Environment;
using System.Globalization;
using System.IO;

namespace Core.Infraestrutura.Database
{
    /// <summary>
    /// Singleton that owns one cached SQLite connection per database name; company databases are
    /// named by the company ID, so company 42 is stored as "42.db3" in the system folder.
    /// </summary>
    public sealed class MobileBD
    {
        /// <summary>
        /// FullMutex lets one connection be shared across threads; every connection in this class
        /// is opened with these same settings, so all files read and write dates the same way.
        /// </summary>
        private const SQLiteOpenFlags DefaultOpenFlags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex;
        /// <summary>
        /// Dates are stored as text in this format when ticks are off, for example
        /// "2024-03-05T14:07:09.120".
        /// </summary>
        private const string DefaultDateTimeStringFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff";

        private static bool _storeDateTimeAsTicks = false;  
        private static bool _storeTimeSpanAsTicks = false;
        private static volatile MobileBD _instancia; //Referência para a instância única da classe 
        /// <summary>
        /// Keyed by database name without extension; it is read and written under
        /// _obterConexaoCacheadaLock, except in the test path and in RecriarBanco.
        /// </summary>
        private Dictionary<string, SQLiteConnection> _databases;
        public string ErroBD { get; set; }
        public SQLiteConnection database
        {
            get
            {
                // Under NUnit every caller shares the single "testes" database, whatever the
                // session holds.
                if(UnitTestDetector.IsRunningFromNUnit)
                {
                    return ObterDatabaseDeTestes();
                }

                var nomeDatabase = ObterNomeDatabase();

                // An empty name can come back from ObterNomeDatabase, and in that case this
                // returns null, not a connection.
                return ObterConexaoCacheada(nomeDatabase);
            }
        }

        public SQLiteConnection ObterInstanciaDoBanco(string nomeDatabase)
        {
            return ObterConexaoCacheada(nomeDatabase);
        }

        public string ObterNomeDoBancoSemExtensao(FileInfo banco)
        {
            // Removes every ".db3" in the name, not only the one at the end.
            return banco.Name.Replace(".db3", "");
        }

        //Controle de cache do banco
        public void Fechar(SQLiteConnection instanciaDoBanco)
        {
            // The connection is closed before it is removed from the cache, so a later lookup by
            // the same name opens a new connection.
            instanciaDoBanco.Close();
            RemoveAInstanciaDaListagemDeBancos(instanciaDoBanco);
        }

        private void RemoveAInstanciaDaListagemDeBancos(SQLiteConnection instanciaDoBanco)
        {
            var nomeDatabaseParaRemover = _databases
                .FirstOrDefault(bd => bd.Value == instanciaDoBanco);

            // FirstOrDefault on a dictionary returns a default pair with a null Value when no
            // entry matches, so closing a connection that is not cached leaves the cache
            // unchanged.
            if (nomeDatabaseParaRemover.Value == default(SQLiteConnection))
            {
                return;
            }
            
            _databases.Remove(nomeDatabaseParaRemover.Key);
        }

        readonly static object _obterConexaoCacheadaLock = new object();
        private SQLiteConnection ObterConexaoCacheada(string nomeDatabase)
        {
            // A cached connection is returned without taking locker, so callers holding other
            // locks do not wait on it.
            lock (_obterConexaoCacheadaLock)
            {
                if (_databases.ContainsKey(nomeDatabase))
                {
                    return _databases[nomeDatabase];
                }
            }

            // Opening takes locker before the cache lock, the same order as CriarTabelas inside
            // it and as callers that already hold locker.
            lock (locker)
            lock (_obterConexaoCacheadaLock)
            {
                // The cache is checked before the name is validated; a blank name is never added,
                // so the order has no effect on the result.
                if (_databases.ContainsKey(nomeDatabase))
                {
                    return _databases[nomeDatabase];
                }

                if (string.IsNullOrWhiteSpace(nomeDatabase))
                {
                    return null;
                }

                var conexao = new SQLiteConnection(ObterSQLiteConnectionString(nomeDatabase));

                // The connection is cached before its tables are created; if CriarTabelas throws,
                // the cached connection stays without its tables.
                _databases.Add(nomeDatabase, conexao);

                // CreateTables with CreateFlags.None creates missing tables and adds new columns,
                // so calling it on every first open keeps older files in step with the models.
                CriarTabelas(conexao);

                return conexao;
            }
        }

        private SQLiteConnectionString ObterSQLiteConnectionString(string nomeDatabase)
        {
            return new SQLiteConnectionString(
                    CaminhoBd(nomeDatabase),
                    DefaultOpenFlags,
                    _storeDateTimeAsTicks,
                    dateTimeStringFormat: DefaultDateTimeStringFormat,
                    storeTimeSpanAsTicks: _storeTimeSpanAsTicks);
        }

        /// <summary>
        /// Order of choice: the logged-in company, then the multi-account collaborator in use, then
        /// the first active one. If none exists, the result is an empty string and the singleton is
        /// reset.
        /// </summary>
        private static string ObterNomeDatabase()
        {
            string nomeDatabase = string.Empty;

            // An ID of 0 means no company is logged in.
            if (Sessao.sessao.EmpresaLogada.ID != 0)
            {
                nomeDatabase = Sessao.sessao.EmpresaLogada.ID.ToString();
            }
            else 
            {
                ColaboradorMulticonta colaboradorEmUso = ColaboradorMulticonta.BuscarColaboradorEmUso();

                if (colaboradorEmUso != null)
                {
                    nomeDatabase = colaboradorEmUso.EmpresaID.ToString();
                }
                else 
                {
                    List<ColaboradorMulticonta> colaboradoresMulticontaAtivos = ColaboradorMulticonta.BuscarAtivos();
                    if (colaboradoresMulticontaAtivos.Count > 0)
                    {
                        nomeDatabase = colaboradoresMulticontaAtivos.First().EmpresaID.ToString();
  
                        //Nessa situacao, (Nao ter empresa logada nem colaborador em uso, mas ter algum colaborador multiconta ativo), o razoavel seria logar o primeiro user da lista nao?
                        //Para efeitos de funcionalidade, nao faz diferenca, uma vez que o if(colaboradoresMulticontaAtivos.Count > 0) sera passado dnv 
                        //E na hora em que abrir a tela de multiconta, sera exibido o card do colaborador que esta em uso
                        //Mas para efeitos de semantica, coloca ativo = true para exibir no fora de sincronia do colab.
                        //O fato de que o ColaboradorMulticonta teria que ser alterado ao trocar de sincronizacao,
                        //pode justificar que ele deva estar sempre ativo ao trocar de empresa
                        colaboradoresMulticontaAtivos.First().SincronizacaoAtiva = true;
                        // This writes to the multi-account database as a side effect of a simple
                        // read of the database name.
                        colaboradoresMulticontaAtivos.First().Salvar();
                    }
                    else
                    {
                        //Caso contrário, o app iria crashar quando até que a MobileBD.bd fosse reinstanciada depois de login multiconta
                        ReiniciarInstancia();
                    }
                }
            }

            return nomeDatabase;
        }

        private SQLiteConnection ObterDatabaseDeTestes()
        {
            const string databaseTestes = "testes";

            if (_databases.ContainsKey(databaseTestes))
            {
                return _databases[databaseTestes];
            }

            var conexao = new SQLiteConnection(
                new SQLiteConnectionString(
                    CaminhoBd(databaseTestes),
                    DefaultOpenFlags,
                    _storeDateTimeAsTicks,
                    dateTimeStringFormat: DefaultDateTimeStringFormat,
                    storeTimeSpanAsTicks: _storeTimeSpanAsTicks));

            _databases.Add(databaseTestes, conexao);

            CriarTabelas(conexao);

            return conexao;
        }

        public static object locker = new object(); 

        /// <summary>
        /// ErroBD was just set to empty, so the log branch below never runs.
        /// </summary>
        private MobileBD()
        {
            ErroBD = string.Empty;
            if (!string.IsNullOrWhiteSpace(ErroBD))
            {
                DevLogGateway.LogarErro(new Exception(ErroBD));
            }

            // Opening the multi-account database here guarantees that it exists before any company
            // database lookup consults ColaboradorMulticonta.
            MulticontasBD.IniciarInstancia();
            _databases = new Dictionary<string, SQLiteConnection>();

            var cultureInfo = new CultureInfo("pt-BR");
            // Only the thread that builds the instance gets the pt-BR culture.
            Thread.CurrentThread.CurrentCulture = cultureInfo;
        }

        
        
        //Propriedade Thread Safe para acessar a instância da classe MobileBD
        public static MobileBD bd
        {
            get
            {
                // Double-checked locking; the volatile field keeps other threads from seeing an
                // instance that is not fully built.
                if(_instancia == null)
                {
                    lock (locker)
                    {
                        if (_instancia == null)
                        {
                            _instancia = new MobileBD();
                        }
                    }
                }
                return _instancia;
            }
        }

        /*Método usado para fazer a db ser criada assim que o app inicia 
          evitando que o constructor tenha que ser chamado apenas algum tempo depois*/
        public static void IniciarInstancia()
        {
            // Despite its name, this only runs the migration and does not build the singleton.
            MigrarMobileBD();            
        }

        /// <summary>
        /// Opens every .db3 file in the system folder on its own short-lived connection, outside
        /// the cache, and runs integrity_check on it; a file on which the check fails is listed as
        /// corrupted and the next file is checked. If any other exception occurs, the loop stops and
        /// whatever was found up to that point is returned; nomeBancoCorrompido then names the file
        /// being checked when it failed.
        /// </summary>
        public static ResultadoIntegridadeDoBanco VerificarBancosCorrompidos()
        {
            var resultado = new ResultadoIntegridadeDoBanco();
            resultado.TemBancoCorrompido = false;
            var nomeBancoCorrompido = string.Empty;

            try
            {
                var bancosExistentes = BuscarBancosExistentes();

                foreach (var banco in bancosExistentes)
                {
                    nomeBancoCorrompido = banco.FullName;

                    var conexao = new SQLiteConnection(
                    new SQLiteConnectionString(
                        banco.FullName,
                        DefaultOpenFlags,
                        _storeDateTimeAsTicks,
                        dateTimeStringFormat: DefaultDateTimeStringFormat,
                        storeTimeSpanAsTicks: _storeTimeSpanAsTicks));


                    // integrity_check returns a first row of "ok" when the file is sound; only
                    // that first row is read. A file too damaged to run it counts as corrupted.
                    bool estaCorrompido;
                    try
                    {
                        estaCorrompido = ObterResultadoDeIntegridade(conexao).EstaCorrompido;
                    }
                    catch (SQLiteException)
                    {
                        estaCorrompido = true;
                    }

                    if (estaCorrompido)
                    {
                        resultado.TemBancoCorrompido = true;
                        resultado.BancosCorrompidos.Add(banco.FullName);
                    }

                    conexao.Close();
                }
                
            }
            catch (Exception ex)
            {
                DevLogGateway.LogarErro(new FalhaInesperadaException("Erro ao verificar integridade dos bancos", ex), new Dictionary<string, string>
                {
                    { "tem_banco_corrompido", resultado.TemBancoCorrompido.ToString() },
                    { "banco_corrompido", nomeBancoCorrompido }
                });
            }

            return resultado;
        }

        private static IntegridadeDoBanco ObterResultadoDeIntegridade(SQLiteConnection conexao)
        {
            lock (locker)
            {
                return conexao.Query<IntegridadeDoBanco>("PRAGMA integrity_check").First();
            }
        }
        public static IntegridadeDoBanco ObterResultadoDeIntegridadeDoBancoAtual()
        {
            return ObterResultadoDeIntegridade(bd.database);
        }

         ///<summary>
         ///Metodo que checa se existe algum banco sendo utilizado atualmente
         /// </summary>
         /// <returns>True caso exista algum banco criado</returns> 
        public static bool TemBancoCriado()
        {
            // True whenever a database name could be resolved, because ObterConexaoCacheada
            // creates the file on demand.
            return !(bd.database is null);
        }

        //Metodo util para iniciarmos a instancia novamente caso seja necessario 
        public static void ReiniciarInstancia()
        {
            // This only drops the reference; cached connections of the old instance are not
            // closed.
            lock (locker)
            {
                _instancia = null;
            }            
        }

        
        static SQLiteConnection _recuperacaoMobileBD = null;
       
        /// <summary>
        /// Connection to the legacy single database "MobileBD.db3", opened lazily and used only by
        /// the migration.
        /// </summary>
        private static SQLiteConnection RecuperacaoMobileBD
        {
            get
            {
                if(_recuperacaoMobileBD == null) 
                {
                     _recuperacaoMobileBD =  new SQLiteConnection(
                        new SQLiteConnectionString(
                       CaminhoBd("MobileBD"),
                       DefaultOpenFlags,
                       _storeDateTimeAsTicks,
                       dateTimeStringFormat: DefaultDateTimeStringFormat,
                       storeTimeSpanAsTicks: _storeTimeSpanAsTicks));

                    //Uma vez aberto, eh fechado apenas na exclusao do bd, e pra reabrir de novo, preciso reiniciar o app
                    //Foi uma forma encontrada pra evitar o erro "Cannot close while transaction is active"
                }

                return _recuperacaoMobileBD;
            }
           
        }

        /// <summary>
        /// Runs only when the legacy MobileBD.db3 exists. It keeps the legacy file and the
        /// multi-account file and deletes every other database, copies the legacy file to
        /// "&lt;companyId&gt;.db3", then renames the legacy file to
        /// "MobileBD_&lt;companyId&gt;.db3" so the migration does not run again.
        /// </summary>
        public static void MigrarMobileBD()
        {
            string mobileDBPath = CaminhoBd("MobileBD");
            ArquivosDeBancoDoMobile arquivosDeBancoDoMobile = MobileBD.BuscarBancosExistentes();
            var bancosExistentes = arquivosDeBancoDoMobile.Caminhos;

            if(bancosExistentes.Contains(mobileDBPath))
            {
                foreach (var bancoExistente in bancosExistentes)
                {
                    if (!bancoExistente.Contains("MobileBD.db3") && !bancoExistente.Contains("MulticontasBD.db3")) //ta bom que dps que eu migrar, o unico banco de empresa existente sera o MobileBD.bd
                        File.Delete(bancoExistente);
                }

                //Pra migrar, eu preciso da empresa logada, e se eu nao tenho o EmpresaLogada pra fazer o select, 
                //eu posso usar a sessao, pois uma vez que eu to migrando, eh pq sei quem eh o ultimo organismo 
                //que entrou no app, e assim nao preciso fazer o select do banco
                Empresa empresaLogada = null;

                if (Sessao.sessao.EmpresaLogada.ID > 0)
                {
                    empresaLogada = Sessao.sessao.EmpresaLogada;
                }
                else
                {
                    // With no session, this falls back to a company that has already synced and
                    // has a logged-in collaborator; if none exists, nothing is migrated and the
                    // legacy file stays in place.
                    empresaLogada = RecuperacaoMobileBD.Table<Empresa>()
                       .Where(e => e.ID > 0 && e.PrimeiraSincronizacao == false && e.ColaboradorLogadoID != 0).FirstOrDefault();
                }

                if (empresaLogada != null)
                {
                    //E eu so preciso do colaborador logado pra fechar a sessao aqui, nao pra recriar o Multiconta em si

                    Colaborador colaboradorLogado = null;

                    if(Sessao.sessao.ColaboradorId > 0)
                    {
                        colaboradorLogado = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId);
                    }
                    else
                    {
                        colaboradorLogado = RecuperacaoMobileBD.Table<Colaborador>()
                                    .Where(e => e.ID == empresaLogada.ColaboradorLogadoID).FirstOrDefault();
                    }

                    // The session must be set before the copy, because the target file name is
                    // read from Sessao.sessao.EmpresaLogada.
                    Sessao.sessao.IniciarSessaoMigracao(empresaLogada, colaboradorLogado);

                    ColaboradorMulticonta.CriarPrimeiroColaboradorMulticonta();

                    File.Copy(mobileDBPath, CaminhoBd(Sessao.sessao.EmpresaLogada.ID.ToString()));

                    // The connection must be closed before File.Move, or the move can fail while
                    // the file is still open.
                    RecuperacaoMobileBD.Close();

                    File.Move(mobileDBPath, CaminhoBd("MobileBD_" + Sessao.sessao.EmpresaLogada.ID.ToString()));
                }
           }
        }

        public void DroparTabelas()
        {
            DroparTabelas(database);
        }

        public void Executar(SQLiteConnection instanciaDoBanco, string sql)
        {
            lock (locker)
            {
                instanciaDoBanco.Execute(sql);
            }
        }

        public T ExecutarScalar<T>(SQLiteConnection instanciaDoBanco, string sql, params object[] args)
        {
            lock (locker)
            {
                return instanciaDoBanco.ExecuteScalar<T>(sql, args);
            }
        }


    /// <summary>
    /// All public ModelBase subclasses in this assembly are dropped and then recreated, which
    /// leaves the tables empty.
    /// </summary>
    public void DroparTabelas(SQLiteConnection databaseConnection)
        {
                var tipos = Assembly.GetExecutingAssembly().GetTypes()
                    .Where(t =>
                        t.IsClass && t.IsPublic && t.IsSubclassOf(typeof(ModelBase)));


            lock (locker)
            {
                foreach (var tipo in tipos)
                {
                    var tableMapping = new TableMapping(tipo);
                    databaseConnection.DropTable(tableMapping);
                }
            }

            CriarTabelas(databaseConnection);
        }

        public void CriarTabelas(SQLiteConnection databaseConnection)
        {
            var tipos = Assembly.GetExecutingAssembly().GetTypes()
                .Where(t =>
                    t.IsClass && t.IsPublic && t.IsSubclassOf(typeof(ModelBase)));

            lock (locker)
            {
                databaseConnection.CreateTables(CreateFlags.None, tipos.ToArray());
            }
        }

        /// <summary>
        /// Deletes the current company's file and reopens it with empty tables. Every cached
        /// connection is removed from the cache, but only the current one is closed.
        /// </summary>
        public void RecriarBanco()
        {
            var nomeDatabase = ObterNomeDatabase();
            string dbPath = CaminhoBd(nomeDatabase);

            database.Close();

            _databases.Clear();
            File.Delete(dbPath);
            // Reading the property recreates the file and its tables; the value itself is not
            // used.
            var instanciaDoBanco = MobileBD.bd.database;
        }

        public static string CaminhoBd(string sqliteFilename)
        {
            return Path.Combine(CaminhoPadraoDoSistema, sqliteFilename + ".db3");
        }

        /// <summary>
        /// Busca os arquivos de bancos dentro da pasta padrão do sistema
        /// </summary>
        public static ArquivosDeBancoDoMobile BuscarBancosExistentes()
        {
            var listaDeCaminhoDeBanco = Directory.EnumerateFiles(CaminhoPadraoDoSistema, "*.db3");
            return new ArquivosDeBancoDoMobile(listaDeCaminhoDeBanco);
        }

        /// <summary>
        /// Throws FormatException on a name that is not numeric, so check EhBancoDeEmpresa first.
        /// </summary>
        public static int ObterEmpresaIdDoBanco(FileInfo arquivoDoBanco)
        {
            return Convert.ToInt32(Path.GetFileNameWithoutExtension(arquivoDoBanco.Name));
        }

        /// <summary>
        /// Avalia se o parametro recebido eh um arquivo de banco pertencente a uma empresa, o que inclui apenas arquivos cujo nome = id da empresa + extensao .db3
        /// </summary>
        /// <returns>True caso o parametro recebido seja um arquivo de banco pertencente a uma empresa, False caso nao seja</returns>
        public static bool EhBancoDeEmpresa(FileInfo arquivoDoBanco)
        {
            return int.TryParse(Path.GetFileNameWithoutExtension(arquivoDoBanco.Name), out _);
        }

        public static string CaminhoPadraoDoSistema
        {
            get { return CaminhosPadrao.CaminhoPadraoDoSistema; }
        }

        public static string DefaultPathImagensSistema
        {
            // Images are kept per company, for example Imagens/42 for company 42.
            get { return Path.Combine(CaminhoPadraoDoSistema, "Imagens", Sessao.sessao.EmpresaLogada.ID.ToString()); }
        }


        public T GetItem<T>(int id) where T : class, IModel, new()
        {
            lock (locker)
            {
                // Filters first and then loads the nested models of the single match, if there is
                // one.
                T instancia = database.Table<T>().Where(x => x.ID == id).ToList().FirstOrDefault<T>();
                if (instancia != null)
                {
                    instancia.CarregarModelsAninhados();                   
                }
                return instancia;
            }
        }

        /// <summary>
        /// Returns the saved ID. New records get max(id)+1 of the table, so an empty table starts
        /// at 1; this is safe from races only because everything runs inside the lock.
        /// </summary>
        public int SaveItem<T>(T item) where T : class, IModel, new()
        {
            lock (locker)
            {
                // The change time is recorded before the write, even if the write then fails.
                Sessao.sessao.ModelObserver.DefinirUltimaAlteracao(item, DateTime.Now);

                
                if (item.IsNovoRegistro()) //Registro novo eh insert
                {
                    // The model needs a [Table] attribute, or tableattribute is null and this
                    // throws.
                    var tableattribute = typeof(T).GetCustomAttributes(typeof(TableAttribute), true).FirstOrDefault() as TableAttribute;
                    //Maior id usado ate o momento
                    var sqlvalor = "select ifnull(max(id),0) as ID from " + tableattribute.Name;
                    var firstValue = database.ExecuteScalar<int>(sqlvalor) + 1;
                    item.ID = firstValue;
                    database.Insert(item);
                    item.SalvarModelsAninhados();
                    return firstValue;
                }
                else
                {
                    // A non-new ID that is not yet in the table is inserted with that same ID, for
                    // example a record received from the server.
                    if (this.GetItem<T>(item.ID) != null)
                    {
                        database.Update(item); //Eh um update     
                        
                    }
                    else
                    {
                        database.Insert(item); //Nao existia ainda, eh um insert
                        
                    }

                    item.SalvarModelsAninhados();
                    return item.ID;
                }
            }

        }

        public int DeleteItem<T>(int id) where T : class, IModel, new()
        {
            lock (locker)
            {

                // A fresh instance is passed so the observer can find the type; only the type is
                // known here.
                Sessao.sessao.ModelObserver.DefinirUltimaAlteracao(new T(), DateTime.Now);
                return database.Delete<T>(id);
                
            }
        }

        /// <summary>
        /// Both singletons are reset first, but their open connections are not closed before the
        /// files are deleted.
        /// </summary>
        public static void RemoverTodosOsBancos()
        {
            ReiniciarInstancia();
            MulticontasBD.ReiniciarInstancia();

            var bancosExistentes = BuscarBancosExistentes();

            foreach (var banco in bancosExistentes)
            {
                banco.Delete();
            }

            // The WAL and shared-memory sidecar files are removed as well, so that leftovers
            // cannot be applied to a database created later.
            var arquivosShm = Directory.EnumerateFiles(CaminhoPadraoDoSistema, "*.db3-shm");
            arquivosShm.ToList().ForEach(File.Delete);

            var arquivosWal = Directory.EnumerateFiles(CaminhoPadraoDoSistema, "*.db3-wal");
            arquivosWal.ToList().ForEach(File.Delete);

            var caminhoPasta = Path.Combine(CaminhoPadraoDoSistema, "Imagens");
            if (Directory.Exists(caminhoPasta))
            {
                Directory.Delete(path: caminhoPasta, recursive: true);
            }
        }
    }
}
