/*
 * Keeps one shared SQLite connection to the MulticontasBD.db3 file in the system folder. The
 * instance is built lazily under a lock. Its constructor opens the connection and creates a table
 * for each public ModelBaseMulticonta subclass. GetItem, SaveItem, DeleteItem and DroparTabelas
 * all take this class's own lock, not MobileBD.locker, so they do not wait on MobileBD work.
 * ReiniciarInstancia only clears the reference, so the next read of bd builds a new instance with
 * a new connection.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Core.Infraestrutura.Utils;
using SQLite;

namespace Core.Infraestrutura.Database
{
    public sealed class MulticontasBD
    {
        /// <summary>
        /// Set once in the constructor. Every instance method works on this connection.
        /// </summary>
        public readonly SQLiteConnection database;
        public string ErroBD { get; set; }

        #region Singleton Logic & Constructor
        public const string MulticontasbdDb3 = "MulticontasBD.db3";

        /// <summary>
        /// Volatile so the unlocked null check in bd sees a fully built instance.
        /// </summary>
        private static volatile MulticontasBD instancia;     
        /// <summary>
        /// Guards both building the instance and the item operations below.
        /// </summary>
        private static object locker = new object();

        private MulticontasBD()
        {
            // These are the same open flags and text date format that MobileBD uses, and DateTime
            // values are stored as text rather than ticks.
            var sqlitecstring = new SQLiteConnectionString(CaminhoBd,
                SQLiteOpenFlags.ReadWrite |
                SQLiteOpenFlags.Create |
                SQLiteOpenFlags.FullMutex,
                false,
                dateTimeStringFormat: "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff",
                storeTimeSpanAsTicks: false);
                
            database = new SQLite.SQLiteConnection(sqlitecstring);

            // This changes the culture of the constructing thread only.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");

            CriarTabelas();
        }

        public void CriarTabelas()
        { 
            var tipos = Assembly.GetExecutingAssembly().GetTypes()
                .Where(t =>
                    t.IsClass && t.IsPublic && t.IsSubclassOf(typeof(ModelBaseMulticonta)));

            // Looks up the CreateTable overload that takes only a CreateFlags. MakeGenericMethod
            // then closes it over each model type, because the types are only known at runtime.
            var method = typeof(SQLiteConnection)
                .GetMethod("CreateTable", new Type[] { typeof(CreateFlags) });

            foreach (var tipo in tipos)
            {
                method.MakeGenericMethod(tipo)
                    .Invoke(database, new object[] { CreateFlags.None });
            }
        }

        /// <summary>
        /// Drops every ModelBaseMulticonta table and recreates it in the same lock, so all existing
        /// rows are lost.
        /// </summary>
        public void DroparTabelas()
        {
            var tipos = Assembly.GetExecutingAssembly().GetTypes()
                    .Where(t =>
                        t.IsClass && t.IsPublic && t.IsSubclassOf(typeof(ModelBaseMulticonta)));

            lock (locker)
            {
                foreach (var tipo in tipos)
                {
                    var tableMapping = new TableMapping(tipo);
                    database.DropTable(tableMapping);
                }

                database.CreateTables(CreateFlags.None, tipos.ToArray());
            }
        }

        public static MulticontasBD bd
        {
            get
            {
                if(instancia == null)
                {
                    lock (locker)
                    {
                        if (instancia == null)
                        {
                            instancia = new MulticontasBD();
                        }
                    }
                }
                return instancia;
            }
        }

        /// <summary>
        /// Reading bd forces the constructor to run, which opens the file and creates the tables.
        /// The ToString result is thrown away.
        /// </summary>
        public static void IniciarInstancia()
        {
            var varTeste = bd.ToString();
        }

        public static void ReiniciarInstancia()
        {
            lock (locker)
            {
                instancia = null;
            }
        }
        #endregion

        public static string CaminhoBd
        {
            get
            {
                var baseDir = CaminhosPadrao.CaminhoPadraoDoSistema;
                var filename = MulticontasbdDb3;
                return Path.Combine(baseDir, filename);
            }
        }

        public T GetItem<T>(int id) where T : class, IModel, new()
        {
            lock (locker)
            {
                T instancia = database.Table<T>().Where(x => x.ID == id).ToList().FirstOrDefault<T>();
                if (instancia != null)
                {
                    instancia.CarregarModelsAninhados();
                }
                return instancia;
            }
        }

        public int SaveItem<T>(T item) where T : class, IModel, new()
        {
            lock (locker)
            {
                Sessao.sessao.ModelObserver.DefinirUltimaAlteracao(item, DateTime.Now);

                // An ID of 0 marks a new row. Its ID is the table's max(id) plus 1: ids 3 and 7
                // give 8, and an empty table gives 0 + 1 = 1. T must carry a TableAttribute,
                // because its Name is used in the query.
                if (item.ID == 0)
                {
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
                    // A nonzero ID is updated if the row exists, or else inserted with that ID.
                    // GetItem takes locker again, which a C# lock allows on the same thread.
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
                // Only the id is known here, so a fresh T is passed to mark the change. The call
                // returns the number of rows deleted.
                Sessao.sessao.ModelObserver.DefinirUltimaAlteracao(new T(), DateTime.Now);
                return database.Delete<T>(id);
            }
        }
        /// <summary>
        /// This is an exact, case-sensitive match on the file name alone.
        /// </summary>
        public static bool EhMulticontasBD(FileInfo arquivoDeBanco)
        {
            return arquivoDeBanco.Name == MulticontasbdDb3;
        }
    }
}
