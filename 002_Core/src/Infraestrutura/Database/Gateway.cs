using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Core.Infraestrutura.Utils;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Infraestrutura.Database
{
    /// <summary>
    /// Gateway que é necessário criar para cada entidade que foi mapeada com o Sqlite.NET.
    /// </summary>
    public class Gateway<T> where T : class, IModel, new()
    {
        /// <summary>
        /// One lock is shared by every Gateway of the same T, so reads and writes of one entity
        /// type are serialized across instances; other entity types use their own lock.
        /// </summary>
        static object _locker = new object();

        /// <summary>
        /// Seta qual será a conexão. ATENÇÃO: Somente usar este método caso este objeto for utilizado por outro objeto onde a conexão pode variar de acordo com a singularidade.
        /// </summary>
        public virtual SQLiteConnection ObterConexao()
        {
            // Subclasses override this to point the same logic at another database; every query
            // here goes through it.
            return MobileBD.bd.database;
        }

        /// <summary>
        /// Retorna uma lista de acordo com o filtro.
        /// </summary>
        /// <returns>List[T] model.</returns>
        public List<T> Filtrar(Expression<Func<T, bool>> filtro)
        {
            lock(_locker)
            {
                return ObterConexao().Table<T>().Where(filtro).ToList();
            }
        }

        /// <summary>
        /// Retorna uma lista de TResultado conforme a filtragem aplicada, ex.: Gateway.Filtrar( t => t.Aplicar(q => q.Where(f => f.Nome.Contains("a")).Select(s => s.Nome) , você obterá uma List(string) apenas com os nomes qu pttem a letra 'a'), . 
        /// </summary>
        /// <typeparam name="TResultado"> A classe ex.: string</typeparam>
        /// <returns>List[TReusltado] </returns>
        internal TResultado Filtrar<TResultado>(Func<TableQuery<T>, TResultado> filtro)
        {
            lock(_locker)
            {
                // The callback runs inside the lock, so the query should be materialized within
                // it; a deferred query returned from it would run unlocked.
                return filtro(ObterConexao().Table<T>());
            }
        }

        /// <summary>
        /// Retorna uma model com base no filtro informado.
        /// </summary>
        /// <returns>T model.</returns>
        public T Obter(Expression<Func<T, bool>> filtro)
        {
            lock(_locker)
            {
                return ObterConexao().Table<T>().FirstOrDefault(filtro);
            }
        }

        /// <summary>
        /// Conta a quantidade de itens de acordo com filtro informado.
        /// </summary>
        /// <returns>int Quantidade de itens.</returns>
        public int Contar(Expression<Func<T, bool>> filtro)
        {
            // Runs without the lock, unlike the other reads.
            return ObterConexao().Table<T>().Count(filtro);
        }

        /// <summary>
        /// Retorna uma model de acordo com o ID.
        /// </summary>
        /// <returns>T model.</returns>
        public virtual T ObterPorID(int id)
        {
            lock(_locker)
            {
                T model = ObterConexao().Table<T>().FirstOrDefault(m => m.ID == id);
                // Child records are loaded only when a row was found; a missing ID returns null.
                model?.CarregarModelsAninhados();

                return model;
            }
        }

        /// <summary>
        /// Executa qualquer comando direto no SQLite.
        /// </summary>
        /// <returns>int Quantidade de linhas afetadas.</returns>
        protected int Executar(string sql, params object[] args)
        {
            return ObterConexao().Execute(sql, args);
        }

        /// <summary>
        /// Pesquisa generica no banco.
        /// </summary>
        /// <typeparam name="T0">Entidade que a query retornará. O mesmo é obrigatório para qualquer consulta que gera uma table.</typeparam>
        /// <param name="sql">Query sql utilizada, podendo conter ponteiros '?, onde os args será os valores de cada ponteiro, necessário que os valores estejam na ordem dos ponteiros.</param>
        /// <param name="args">Valores da consulta caso tenha ponteiros.</param>
        /// <returns>Lista entidades solicitada no sql.</returns>
        public List<T0> Pesquisar<T0>(string sql, params object[] args) where T0 : new()
        {
            return ObterConexao().Query<T0>(sql, args);
        }

        /// <summary>
        /// Pesquisa generica no banco.
        /// </summary>
        /// <typeparam name="T0">Entidade que a query retornará. O mesmo é obrigatório para qualquer consulta que gera uma table.</typeparam>
        /// <param name="sql">Query sql utilizada, podendo conter ponteiros '?, onde os args será os valores de cada ponteiro, necessário que os valores estejam na ordem dos ponteiros.</param>
        /// <param name="args">Valores da consulta caso tenha ponteiros.</param>
        /// <returns>Lista entidades solicitada no sql.</returns>
        public List<T0> Pesquisar<T0>(string sql, Dictionary<string, object> args) where T0 : new()
        {
            return ObterConexao().Pesquisar<T0>(sql, args);
        }

        /// <summary>
        /// Salva a informação no banco de acordo com a model informada. 
        /// </summary>
        public void Salvar(T model)
        {
            PopularCamposDeControle(model);

            // A record that is neither new nor changed offline is not written, so saving an
            // unchanged existing record is a no-op.
            if (ModelNaoFoiCadastradoEAlteradoNoOffline(model))
                return;

            SalvarNoBanco(model);
        }

        private void PopularCamposDeControle(T model)
        {
            if (EhNovoCadastro(model))
                PopularCamposDeControleEmNovoCadastro(model);
            else
                PopularCamposDeControleEmCadastroExistente(model);
        }

        /// <summary>
        /// ID 0 marks a record that has not been inserted yet; Inserir assigns the real ID.
        /// </summary>
        private bool EhNovoCadastro<T>(T model) where T : IModel => model.ID == 0;

        private void PopularCamposDeControleEmNovoCadastro(T model)
        {
            model.CadastradoOffline = true;
            // A fixed placeholder date, overwritten by DefinirUltimaAlteracao in SalvarNoBanco
            // before the insert.
            model.UltimaAlteracao = new DateTime(2000, 1, 1);
        }

        private void PopularCamposDeControleEmCadastroExistente(T model)
        {
            // Compares against the stored row; if no row exists, every JSON-mapped property counts
            // as changed.
            var modelBanco = ObterPorID(model.ID);
            var camposAlterados = BuscarCamposAlterados(model, modelBanco);

            if (string.IsNullOrWhiteSpace(camposAlterados))
                return;

            // Names accumulate across saves with a trailing comma, e.g. "nome," then
            // "nome,valor,", so the same name can appear more than once.
            model.CamposAlterados += camposAlterados + ",";
            model.AlteradoOffline = true;
        }

        private bool ModelNaoFoiCadastradoEAlteradoNoOffline(T model) => !model.CadastradoOffline && !model.AlteradoOffline;

        private void SalvarNoBanco<T>(T model) where T : class, IModel, new()
        {
            lock(_locker)
            {
                // Set before the write so the timestamp is persisted with the row.
                Sessao.sessao.ModelObserver.DefinirUltimaAlteracao(model, DateTime.Now);
                if (EhNovoCadastro(model))
                {
                    Inserir(model);
                }
                else
                {
                    Atualizar(model);
                }
            }
        }

        private int Inserir<T>(T model) where T : class, IModel, new()
        {
            var tabela = (TableAttribute) (typeof(T).GetCustomAttribute(typeof(TableAttribute), true));
            // The next ID is max(id)+1, e.g. rows 1, 2 and 7 give 8; an empty table gives 1.
            // Running this inside the lock keeps two saves of the same T from getting the same ID.
            var sql = $"select ifnull(max(id),0) as ID from {tabela.Name}";
            int idNovo;
            lock(Gateway<T>._locker)
            {
                idNovo = ObterConexao().ExecuteScalar<int>(sql) + 1;

                model.ID = idNovo;
                ObterConexao().Insert(model);
            }

            // Children run after the parent insert so they can be linked to the ID just assigned.
            SalvarModelsAninhados(model);

            return idNovo;
        }

        private int Atualizar<T>(T model) where T : class, IModel, new()
        {
            PersistirModel(model);
            SalvarModelsAninhados(model);
            return model.ID;
        }

        private void PersistirModel<T>(T model) where T : IModel
        {
            // Falls back to an insert when a nonzero ID has no stored row.
            if (ObterConexao().Update(model) == 0)
            {
                ObterConexao().Insert(model);
            }
        }

        private static Type TipoDoGateway() => typeof(Gateway<T>);

        private void SalvarModelsAninhados<T>(T model) where T : class, IModel, new()
        {
            foreach (var prop in typeof(T).GetProperties())
            {
                var attr = prop.GetCustomAttribute(typeof(ModelAninhado), false) as ModelAninhado;

                if (attr == null)
                    continue;

                // Existing children are deleted and all current ones saved again, so a child left
                // out of the collection is removed from the database.
                var itensJaSalvos = BuscarModelAninhado(model.ID, attr);
                Deletar(attr.Model, itensJaSalvos);

                // Each child is saved through SalvarNoBanco built for its own type, so it gets the
                // same timestamp, ID assignment and nested saving.
                var método = TipoDoGateway().GetMethod("SalvarNoBanco", BindingFlags.Instance | BindingFlags.NonPublic);
                método = método.MakeGenericMethod(attr.Model);

                var valor = prop.GetValue(model, null) as System.Collections.IEnumerable;
                // A null collection on the property throws here.
                foreach (var item in valor)
                {
                    // Writes the parent ID into the child's link property before the child is
                    // saved.
                    item.GetType().GetProperty(attr.Propriedade).SetValue(item, model.ID, null);
                    método.Invoke(this, new[] {item});
                }
            }
        }

        private IEnumerable<IModel> BuscarModelAninhado(int id, ModelAninhado attr)
        {
            // Picks the generic overload by name so the child type from the attribute can be
            // supplied at run time.
            var buscarModelAninhado = typeof(Gateway<T>).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).First(a => a.Name == nameof(BuscarModelAninhado) && a.IsGenericMethod);
            buscarModelAninhado = buscarModelAninhado.MakeGenericMethod(attr.Model);
            return (IEnumerable<IModel>) buscarModelAninhado.Invoke(this, new object[] {id, attr});
        }

        private IEnumerable<TModelAninhado> BuscarModelAninhado<TModelAninhado>(int id, ModelAninhado model) where TModelAninhado : IModel, new()
        {
            var modelAninhado = model.Model;
            var tabela = (TableAttribute) modelAninhado.GetCustomAttribute(typeof(TableAttribute), false);
            var propModelPai = modelAninhado.GetProperties().First(p => p.Name == model.Propriedade);
            var existeColunaExcluido = modelAninhado.GetProperties().Any(p => p.Name == model.Excluido);
            var colModelPai = (ColumnAttribute)propModelPai.GetCustomAttribute(typeof(ColumnAttribute), false);

            var sql = $"select * from {tabela.Name} where {colModelPai.Name} = ?";
            // The extra filter applies only when the child type has a property with the name given
            // in the attribute's Excluido.
            if (existeColunaExcluido)
                sql += " and excluido=0";
            sql += " order by id";

            return ObterConexao().Query<TModelAninhado>(sql, id);
        }

        private string BuscarCamposAlterados(IModel atual, IModel antigo)
        {
            var listaDeCampos = new List<string>();

            // DeclaredOnly skips inherited properties, so control fields on a base class are never
            // reported as changed; only properties with a JsonProperty name are recorded.
            foreach (var prop in atual.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                var attr = prop.GetCustomAttribute(typeof(JsonPropertyAttribute), false) as JsonPropertyAttribute;
                var valorDaPropriedadeContinuaOMesmo = ValorDaPropriedadeContinuaOMesmo(prop, antigo, atual);

                if (attr != null && !valorDaPropriedadeContinuaOMesmo)
                    listaDeCampos.Add(attr.PropertyName);
            }

            return string.Join(",", listaDeCampos);
        }

        private bool ValorDaPropriedadeContinuaOMesmo(System.Reflection.PropertyInfo prop, IModel antigo, IModel novo)
        {
            if (antigo == null && novo == null)
                return true;

            if (antigo == null || novo == null)
                return false;

            return Equals(prop.GetValue(antigo, null), prop.GetValue(novo, null));
        }

        private void Deletar(Type tipo, IEnumerable<IModel> models)
        {
            lock(_locker)
            {
                var tabela = (TableAttribute) Attribute.GetCustomAttribute(tipo, typeof(TableAttribute));
                var pk = (ColumnAttribute) Attribute.GetCustomAttribute(tipo.GetProperty("ID"), typeof(ColumnAttribute));

                var ids = string.Join(",", models.Select(a => a.ID));
                // An empty list means no DELETE statement is run.
                if (string.IsNullOrWhiteSpace(ids))
                {
                    return;
                }

                // IDs are integers joined into the SQL, e.g. "IN (3,5,9)".
                ObterConexao().Execute($"DELETE FROM {tabela.Name} WHERE {pk.Name} IN ({ids})");

                // Reports the latest UltimaAlteracao among the deleted rows against a fresh
                // instance of the child type.
                Sessao.sessao.ModelObserver.DefinirUltimaAlteracao((IModel) Activator.CreateInstance(tipo), models.Max(a => a.UltimaAlteracao));
            }
        }

        public void Deletar(Type tipo, int id)
        {
            var tabela = (TableAttribute) Attribute.GetCustomAttribute(tipo, typeof(TableAttribute));

            // Unlike the private overload, this records no change time.
            lock(_locker)
            {
                ObterConexao().Execute($"DELETE FROM {tabela.Name} WHERE id = ?", id);
            }
        }
    }
}
