/*
 * Base for SQLite-stored, JSON-serialized models kept in MobileBD.bd, tracking offline creation
 * and edits for synchronization. Salvar flags a new record as created offline, or compares an
 * existing one with its stored copy and records the changed JSON names, then saves. MobileBD's
 * generic methods are called by reflection with the runtime subclass type. Attribute-driven
 * reflection also finds models that reference a given type, and loads or rewrites child
 * collections linked by this record's ID.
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
    public class ModelBase : IModel
    {
        private string _uniqueID;

        public ModelBase()
        {
            UltimaAlteracao = DateTime.Now;
        }

        [JsonProperty("id")]
        [SQLite.PrimaryKey]
        [SQLite.Column("id")]
        public int ID { get; set; }

        [JsonProperty("unique_id")]
        [SQLite.Column("unique_id")]
        public string UniqueID
        {
            get
            {
                // Any read while the value is empty creates a GUID and keeps it, so the value is
                // fixed from the first read on.
                if (string.IsNullOrEmpty(_uniqueID))
                {
                    _uniqueID = Guid.NewGuid().ToString();
                }
                return _uniqueID;
            }
            set => _uniqueID = value;
        }

        [JsonProperty("ultima_alteracao")]
        [SQLite.Column("ultima_alteracao")]
        [Indexed]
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

        [Ignore]
        [JsonIgnore]
        public bool Persistido => ID > 0;
        
        public virtual void Salvar()
        {

            // A record without a positive ID is flagged as created offline, gets UltimaAlteracao
            // set to 1 January 2000 and is always saved below.
            if(IsNovoRegistro())
            {
                CadastradoOffline = true;
                UltimaAlteracao = new DateTime(2000, 1, 1);
            }
            else
            {
                // Loads the stored row of the same concrete type through MobileBD.GetItem<T>,
                // invoked by reflection because T is only known at run time.
                var getById = typeof(MobileBD).GetMethod("GetItem").MakeGenericMethod(GetType());
                var modelAntigo = getById.Invoke(MobileBD.bd, new object[] { ID });

                var resultado = BuscarCamposAlterados(this, modelAntigo as IModel);
                if(!string.IsNullOrWhiteSpace(resultado))
                {
                    // Names are appended with a trailing comma, so two saves may build 'nome,' and
                    // then 'nome,valor,'; a name that changes again is repeated.
                    CamposAlterados += resultado + ",";
                    AlteradoOffline = true;
                }
            }
            // An existing record with no detected change and no earlier offline flag is not
            // written.
            if(CadastradoOffline || AlteradoOffline)
            {
                var save = typeof(MobileBD).GetMethod("SaveItem").MakeGenericMethod(GetType());
                save.Invoke(MobileBD.bd,  new object[] { this });
            }
        }

        public bool IsNovoRegistro() => ID <= 0;

        private string BuscarCamposAlterados(IModel atual, IModel antigo) 
        {
            var properties = new List<string>();

            // DeclaredOnly limits the comparison to properties declared on the concrete subclass,
            // so this base's own fields never count as changed. Only JsonProperty-tagged
            // properties are compared, using object.Equals.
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
            return BuscarAssociacoes(GetType());
        }

        /// <summary>
        /// Returns every (type, property) pair among public ModelBase subclasses in the executing
        /// assembly whose ReferenciaModel attribute names tipoModel, inherited properties included.
        /// The list is empty when none match.
        /// </summary>
        public static List<KeyValuePair<Type, PropertyInfo>> BuscarAssociacoes(Type tipoModel)
        {
            var types = System.Reflection.Assembly.GetExecutingAssembly().GetTypes()
                .Where(t => t.IsClass && t.IsPublic && t.IsSubclassOf(typeof(ModelBase)));
            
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
                // The children are read from the database, each one loads its own nested children,
                // and then the list replaces the property value.
                if(aninhado != null)
                {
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
            // Needs a Table attribute on the child type and a Column attribute on the child
            // property named by Propriedade.
            var tabela = tipoModel.GetCustomAttributes(typeof(TableAttribute), false)[0] as TableAttribute; 
            var propriedade = tipoModel.GetProperties().Where(p => p.Name == model.Propriedade).First();
            var deletado = tipoModel.GetProperties().Where(p => p.Name == model.Excluido).Any();
            var coluna = propriedade.GetCustomAttributes(typeof(SQLite.ColumnAttribute), false)[0] as SQLite.ColumnAttribute;

            var query = "select * from " + tabela.Name + " where " + coluna.Name + " = ?";
            // The excluido=0 filter is added when the child type has a property named as Excluido.
            // For table itens, column pedido_id and ID 7 the query becomes 'select * from itens
            // where pedido_id = ? and excluido=0 order by id', with 7 bound to the placeholder.
            if(deletado)
            {
                query += " and excluido=0";
            }
            query += " order by id";

            return typeof(SQLiteConnection).GetMethod("Query", new[] { typeof(string), typeof(object[]) }).MakeGenericMethod(tipoModel).Invoke(MobileBD.bd.database, new object[] { query, new object[] { ID } });
        }

        /// <summary>
        /// Replaces the stored children of each ModelAninhado property with the in-memory
        /// collection. Every stored child is deleted by ID, then each in-memory item is linked to
        /// this ID and saved. Call this after the parent has its ID, or the children are linked to
        /// zero.
        /// </summary>
        public void SalvarModelsAninhados()
        {
            var properties = GetType().GetProperties();
            foreach(var property in properties)
            {
                var aninhado = property.GetCustomAttributes(typeof(ModelAninhado), false).FirstOrDefault() as ModelAninhado;
                if(aninhado != null)
                {
                    var delete = typeof(MobileBD).GetMethod("DeleteItem").MakeGenericMethod(aninhado.Model);
                    var aninhados = BuscarModelAninhado(aninhado) as IEnumerable;

                    if (aninhados != null)
                    {
                        foreach (var item in aninhados)
                        {
                            var itemBase = item as IModel;
                            delete.Invoke(MobileBD.bd, new object[] { itemBase.ID });
                        }
                    }

                    var save = typeof(MobileBD).GetMethod("SaveItem").MakeGenericMethod(aninhado.Model);
                    var models = property.GetValue(this, null);
                    // A null property only deletes the stored children.
                    if(models != null)
                    {
                        var modelComVinculo = models as IEnumerable;
                        if(modelComVinculo != null)
                        {
                            foreach(var item in modelComVinculo)
                            {
                                item.GetType().GetProperty(aninhado.Propriedade).SetValue(item, ID);
                                save.Invoke(MobileBD.bd, new object[] { item });
                            }
                        }    
                    }
                }                                                
            }
        }

        /// <summary>
        /// Empty hook that subclasses may override.
        /// </summary>
        public virtual void OnAntesSalvarItemQueVeioDaSincronizacao()
        {

        }
    }
}
