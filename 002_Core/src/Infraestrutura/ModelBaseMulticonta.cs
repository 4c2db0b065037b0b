/*
 * Same offline-tracking base as ModelBase, but for models stored in MulticontasBD.bd. Salvar flags
 * new records as created offline, or records the changed JSON names on existing ones, before
 * saving. Nested child collections are loaded and rewritten by reflection against that database.
 * Unlike ModelBase, it has no UniqueID, and its UltimaAlteracao is not indexed and not set by the
 * constructor. Salvar treats only ID 0 as new, and child queries never filter out deleted rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Infraestrutura.Database;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Infraestrutura
{
    public class ModelBaseMulticonta : IModel
    {
        /// <summary>
        /// Leaves UltimaAlteracao at DateTime's default value until Salvar or a caller sets it.
        /// </summary>
        public ModelBaseMulticonta()
        {
        }

        [JsonProperty("id")]
        [SQLite.PrimaryKey]
        [SQLite.Column("id")]
        public int ID { get; set; }

        [JsonProperty("ultima_alteracao")]
        [SQLite.Column("ultima_alteracao")]
        public DateTime UltimaAlteracao { get; set; }

        [SQLite.Column("cadastrado_offline")]
        [JsonProperty("cadastrado_offline")]
        public bool CadastradoOffline { get; set; }

        [SQLite.Column("alterado_offline")]
        [JsonProperty("alterado_offline")]
        public bool AlteradoOffline { get; set; }

        [SQLite.Column("campos_alterados")]
        [JsonProperty("campos_alterados")]
        public string CamposAlterados { get; set; }

        public virtual void Salvar()
        {

            // Only exactly zero counts as new here. A negative ID takes the comparison branch,
            // although IsNovoRegistro reports it as new.
            if(ID == 0)
            {
                CadastradoOffline = true;
                UltimaAlteracao = new DateTime(2000, 1, 1);
            }
            else
            {
                // Loads the stored row of the runtime type through MulticontasBD.GetItem<T>,
                // invoked by reflection.
                var getById = typeof(MulticontasBD).GetMethod("GetItem").MakeGenericMethod(GetType());
                var modelAntigo = getById.Invoke(MulticontasBD.bd, new object[] { ID });

                var resultado = BuscarCamposAlterados(this, modelAntigo as IModel);
                if(!string.IsNullOrWhiteSpace(resultado))
                {
                    // Appends the changed names with a trailing comma, for example 'nome,' and
                    // then 'nome,valor,'; a name that changes again is repeated.
                    CamposAlterados += resultado + ",";
                    AlteradoOffline = true;
                }
            }
            // Unchanged records that carry no offline flag are not written.
            if(CadastradoOffline || AlteradoOffline)
            {
                var save = typeof(MulticontasBD).GetMethod("SaveItem").MakeGenericMethod(GetType());
                save.Invoke(MulticontasBD.bd,  new object[] { this });
            }
        }

        private string BuscarCamposAlterados(IModel atual, IModel antigo) 
        {
            var properties = new List<string>();

            // Only JsonProperty-tagged properties declared on the concrete subclass are compared,
            // using object.Equals.
            foreach(var property in atual.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                var name = property.GetCustomAttributes(typeof(JsonPropertyAttribute), false).FirstOrDefault() as JsonPropertyAttribute;
                if(name != null && !Equals(property.GetValue(antigo, null), property.GetValue(atual, null)))
                {
                    properties.Add(name.PropertyName);
                }
            }

            return string.Join(",", properties);
        }

        public List<KeyValuePair<Type, PropertyInfo>> BuscarAssociacoes()
        {
            // Delegates to ModelBase's static scan, which searches ModelBase subclasses. The
            // static overload below is the one that searches ModelBaseMulticonta subclasses.
            return ModelBase.BuscarAssociacoes(GetType());
        }

        /// <summary>
        /// Returns each (type, property) pair among public ModelBaseMulticonta subclasses in the
        /// executing assembly whose ReferenciaModel attribute names tipoModel. The list is empty
        /// when none match.
        /// </summary>
        public static List<KeyValuePair<Type, PropertyInfo>> BuscarAssociacoes(Type tipoModel)
        {
            var types = System.Reflection.Assembly.GetExecutingAssembly().GetTypes()
                .Where(t => t.IsClass && t.IsPublic && t.IsSubclassOf(typeof(ModelBaseMulticonta)));
            
            var tipos = new List<KeyValuePair<Type, PropertyInfo>>();

            foreach (var type in types)
            {
                var properties = type.GetProperties();
                foreach(var property in properties)
                {
                    var referencia = property.GetCustomAttributes(typeof(ReferenciaModel), false).FirstOrDefault() as ReferenciaModel;
                    if(referencia != null && referencia.Model == tipoModel)
                    {
                        tipos.Add(new KeyValuePair<Type, PropertyInfo>(type, property));
                    }
                }
            }

            return tipos;                                            
        }

        public void CarregarModelsAninhados()
        {
            var properties = GetType().GetProperties();
            foreach(var property in properties)
            {
                var aninhado = property.GetCustomAttributes(typeof(ModelAninhado), false).FirstOrDefault() as ModelAninhado;
                if(aninhado != null)
                {
                    // Reads the children, lets each one load its own nested children, then
                    // replaces the property value with the list.
                    var aninhados = BuscarModelAninhado(aninhado);
                    foreach(var item in aninhados as IEnumerable)
                    {
                        var model = item as IModel;
                        model.CarregarModelsAninhados();
                    }
                    property.SetValue(this, aninhados);                  
                }    
            }
        }

        private object BuscarModelAninhado(ModelAninhado model)
        {
            var tipoModel = model.Model;
            var tabela = tipoModel.GetCustomAttributes(typeof(TableAttribute), false)[0] as TableAttribute; 
            var propriedade = tipoModel.GetProperties().Where(p => p.Name == model.Propriedade).First();
            var coluna = propriedade.GetCustomAttributes(typeof(SQLite.ColumnAttribute), false)[0] as SQLite.ColumnAttribute;

            // For table itens, column pedido_id and ID 7 this is 'select * from itens where
            // pedido_id = ? order by id', with 7 bound to the placeholder. Deleted rows are not
            // filtered out.
            var sql = $"select * from {tabela.Name} where {coluna.Name} = ? order by id";

            return typeof(SQLiteConnection).GetMethod("Query", new[] { typeof(string), typeof(object[]) }).MakeGenericMethod(tipoModel).Invoke(MulticontasBD.bd.database, new object[] { sql, new object[] { ID } });
        }

        /// <summary>
        /// Deletes every stored child of each ModelAninhado property by ID, then links each
        /// in-memory item to this ID and saves it, so storage ends up matching the collection. The
        /// parent needs its ID before this call.
        /// </summary>
        public void SalvarModelsAninhados()
        {
            var properties = GetType().GetProperties();
            foreach(var property in properties)
            {
                var aninhado = property.GetCustomAttributes(typeof(ModelAninhado), false).FirstOrDefault() as ModelAninhado;
                if(aninhado != null)
                {
                    var delete = typeof(MulticontasBD).GetMethod("DeleteItem").MakeGenericMethod(aninhado.Model);
                    var aninhados = BuscarModelAninhado(aninhado) as IEnumerable;
                    foreach(var item in aninhados)
                    {
                        var itemBase = item as IModel;
                         delete.Invoke(MulticontasBD.bd, new object[] { itemBase.ID });
                    }

                    var save = typeof(MulticontasBD).GetMethod("SaveItem").MakeGenericMethod(aninhado.Model);
                    var models = property.GetValue(this, null) as IEnumerable;
                    foreach(var item in models)
                    {
                        item.GetType().GetProperty(aninhado.Propriedade).SetValue(item, ID);
                        save.Invoke(MulticontasBD.bd, new object[] { item });
                    }
                }                                                
            }
        }

        /// <summary>
        /// Empty hook for subclasses to override.
        /// </summary>
        public virtual void OnAntesSalvarItemQueVeioDaSincronizacao()
        {

        }

        /// <summary>
        /// True for zero or negative IDs.
        /// </summary>
        public bool IsNovoRegistro() => ID <= 0;
    }
}
