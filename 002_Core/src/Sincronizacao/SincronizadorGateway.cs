/*
 * Keeps the local SQLite data in step with the server during sync. When the server returns its own
 * id for a record created offline, AtualizarReferencias renumbers the local row, every foreign-key
 * column that points to it, and the matching id_local values in the server JSON. It then recurses
 * into nested models marked with ModelAninhado. Other methods pick the records waiting to be
 * uploaded, clear their offline flags after upload, and bulk-replace downloaded records and their
 * nested lists by deleting by id and re-inserting. The rest update company sync data, order
 * numbers, image download status and multi-account collaborator rows, which live in a separate
 * database.
 */
using Core.Agenda;
using Core.Agenda.Gateways;
using Core.Clientes.Atendimentos;
using Core.Clientes.Atendimentos.CheckInCheckOuts;
using Core.Colaboradores;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Produtos;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Core.Sincronizacao
{
    public class SincronizadorGateway : ISincronizadorGateway
    {
        #region Private Fields

        /// <summary>
        /// Created lazily, only the first time an offline Evento has to be deleted because a synced
        /// event with the same main key already exists.
        /// </summary>
        Gateway<Evento> _gatewayEvento;

        #endregion Private Fields


        #region Public Methods

        /// <summary>
        /// Walks the server JSON tree starting at a node of type tipoRegistroAtual. On every node
        /// whose type is T, it replaces an id_local equal to antigoId with novoId. For example,
        /// with antigoId 5 and novoId 120, a node whose id_local is 5 gets 120. It recurses into
        /// each array named by a property that carries both ModelAninhado and JsonProperty.
        /// </summary>
        public void AtualizarReferenciasJson<T>(int antigoId, int novoId, Type tipoRegistroAtual, JObject jsonServidor) where T : class, IModel, new()
        {
            if (typeof(T) == tipoRegistroAtual)
            {
                // The values are compared as strings, so an id_local stored as the number 5 or as
                // the text "5" both match.
                if (jsonServidor["id_local"]?.ToString() == antigoId.ToString())
                {
                    jsonServidor["id_local"] = novoId;
                }
            }

            foreach (var propriedade in tipoRegistroAtual.GetProperties())
            {
                var modelAninhado = (ModelAninhado)propriedade.GetCustomAttributes(typeof(ModelAninhado), false).FirstOrDefault();
                var jsonAttribute = (JsonPropertyAttribute)propriedade.GetCustomAttributes(typeof(JsonPropertyAttribute), false).FirstOrDefault();

                if (modelAninhado != null && jsonAttribute != null)
                {
                    var registrosAninhadosServidor = jsonServidor[jsonAttribute.PropertyName];

                    for (int i = 0; i < registrosAninhadosServidor.Count(); i++)
                    {
                        var registroAninhadoServidor = registrosAninhadosServidor[i] as JObject;

                        // The nested node is walked as the nested model's type, so only nodes of
                        // type T deeper in the tree are rewritten.
                        AtualizarReferenciasJson<T>(antigoId, novoId, modelAninhado.Model, registroAninhadoServidor);
                    }
                }
            }
        }

        /// <summary>
        /// Renumbers every element of each nested list in jsonAtual. It calls AtualizarReferencias
        /// with modelAninhado set to true and passes along the same root record and full server
        /// JSON.
        /// </summary>
        public void AtualizarReferenciasAninhados<T>(JObject jsonAtual, IModel registroRaiz, JObject jsonServidorCompleto) where T : class, IModel, new()
        {
            foreach (var propriedade in typeof(T).GetProperties())
            {
                var modelAninhado = (ModelAninhado)propriedade.GetCustomAttributes(typeof(ModelAninhado), false).FirstOrDefault();
                var jsonAttribute = (JsonPropertyAttribute)propriedade.GetCustomAttributes(typeof(JsonPropertyAttribute), false).FirstOrDefault();

                if (modelAninhado != null && jsonAttribute != null)
                {
                    var registrosAninhados = jsonAtual[jsonAttribute.PropertyName];

                    for (int i = 0; i < registrosAninhados.Count(); i++)
                    {
                        var registroAninhado = registrosAninhados[i];

                        // Reflection is needed because the nested element type is only known at
                        // runtime, from ModelAninhado.Model.
                        typeof(SincronizadorGateway).GetMethod(nameof(AtualizarReferencias), BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).MakeGenericMethod(modelAninhado.Model)
                                                    .Invoke(this, new object[] { registroAninhado, true, registroRaiz, jsonServidorCompleto });
                    }
                }
            }
        }

        /// <summary>
        /// Moves the local record from its current id to the id the server assigned, and returns it
        /// as stored under that id. The current id is id_local, or id when id_local is absent. If
        /// the target id is already taken, the occupant is either removed (duplicate Evento),
        /// rejected with an exception, or shifted out of the way first.
        /// </summary>
        public T AtualizarReferencias<T>(JObject jsonAtual, bool modelAninhado, IModel registroRaiz, JObject jsonServidorCompleto) where T : class, IModel, new()
        {
            var atualId = Convert.ToInt32((jsonAtual["id_local"] ?? jsonAtual["id"]).ToString());
            var novoId = Convert.ToInt32(jsonAtual["id"].ToString());

            // Nothing to move, but nested records may still carry local ids of their own.
            if (atualId == novoId)
            {
                AtualizarReferenciasAninhados<T>(jsonAtual, registroRaiz, jsonServidorCompleto);

                return MobileBD.bd.GetItem<T>(atualId);
            }

            var registroNovo = MobileBD.bd.GetItem<T>(novoId);
            if (registroNovo != null)
            {
                // The target id belongs to a record that already came from the server. Only a
                // top-level Evento with a duplicated main key is resolved, by deleting the offline
                // copy. Any other case throws.
                if (!modelAninhado && !registroNovo.CadastradoOffline)
                {
                    if (registroNovo is Evento evento && EventoGateway.ExisteEventoComChavePrincipalDuplicada(evento))
                    {
                        _gatewayEvento ??= new Gateway<Evento>();

                        _gatewayEvento.Deletar(typeof(Evento), atualId);
                    }
                    else
                    {
                        throw new Exception("Não é possível deslocar um registro que não é cadastrado_offline (com exceção para Evento)");
                    }
                }
                else
                {
                    // Here the target id is held by another offline record, or the call is for a
                    // nested record. The occupant is moved aside instead of being overwritten.
                    DevLogGateway.LogarErro(new Exception("Um ID retornado pelo Online já está sendo utilizado em um registro cadastrado_offline."));

                    // The occupant is turned into JSON so it can go through the same renumbering
                    // path as a server response.
                    var registroNovoJson = JObject.Parse(JsonConvert.SerializeObject(registroNovo, new JsonSerializerSettings()
                    {
                        Converters = { new IsoDateTimeConverter() { DateTimeFormat = "yyyy-MM-dd" } }
                    }));

                    // The occupant moves to novoId + 100000. For example, if 42 is taken, the
                    // occupant becomes 100042, with id_local 42 as its current id.
                    registroNovoJson["id"] = novoId + 100000;
                    registroNovoJson["id_local"] = novoId;

                    AtualizarReferencias<T>(registroNovoJson, modelAninhado, registroRaiz, jsonServidorCompleto);
                }
            }

            // The row's own id and every column that refers to it are changed together, so a
            // failure leaves no half-renumbered references.
            RodarEmTransacao.Executar(() =>
            {
                TableAttribute tableAttribute = (TableAttribute)typeof(T).GetCustomAttributes(typeof(TableAttribute), false)[0];
                string query = @"UPDATE " + tableAttribute.Name + " SET id = ? WHERE id = ?";

                MobileBD.bd.database.Execute(query, new object[] { novoId, atualId });

                // BuscarAssociacoes gives each referencing model type paired with its foreign-key
                // property. The column name comes from that property's Column attribute.
                foreach (var entrySet in ModelBase.BuscarAssociacoes(typeof(T)))
                {
                    tableAttribute = (TableAttribute)entrySet.Key.GetCustomAttributes(typeof(TableAttribute), false)[0];

                    var associacaoAttribute = (ColumnAttribute)entrySet.Value.GetCustomAttributes(typeof(ColumnAttribute), false)[0];

                    query = $@"UPDATE {tableAttribute.Name} SET {associacaoAttribute.Name} = ? WHERE {associacaoAttribute.Name} = ?";

                    MobileBD.bd.database.Execute(query, new object[] { novoId, atualId });
                }
            });

            // The full server JSON belongs to the root record, so the walk starts at the root's
            // type and rewrites every place where this record's old id appears.
            AtualizarReferenciasJson<T>(atualId, novoId, registroRaiz.GetType(), jsonServidorCompleto);

            AtualizarReferenciasAninhados<T>(jsonAtual, registroRaiz, jsonServidorCompleto);

            return MobileBD.bd.GetItem<T>(novoId);
        }

        /// <summary>
        /// Returns records that came from the server and were changed offline, in ID order. Records
        /// created offline are excluded because BuscarCadastradosOffline returns them. Pedido
        /// always yields an empty list here.
        /// </summary>
        public List<T> BuscarAlteradosOffline<T>() where T : class, IModel, new()
        {
            if (typeof(T) == typeof(Pedido))
            {
                return new List<T>();
            }

            return MobileBD.bd.database.Table<T>()
                                       .Where(r => r.AlteradoOffline && r.CadastradoOffline == false)
                                       .OrderBy(r => r.ID)
                                       .ToList();
        }

        /// <summary>
        /// Returns records created offline that are waiting to be uploaded. Atendimento,
        /// CheckInCheckOut and Pedido use their own SQL. Every other type returns all rows with
        /// CadastradoOffline set, in ID order.
        /// </summary>
        public List<T> BuscarCadastradosOffline<T>() where T : class, IModel, new()
        {
            var dbConnection = MobileBD.bd.database;

            if (typeof(T) == typeof(Atendimento))
            {
                return dbConnection.Query<Atendimento>(ObterSqlAtendimentosCadastradosOffline())
                                   .Cast<T>()
                                   .ToList();
            }

            if (typeof(T) == typeof(CheckInCheckOut))
            {
                return dbConnection.Query<CheckInCheckOut>(ObterSqlCheckInCheckOutCadastradosOffline())
                                   .Cast<T>()
                                   .ToList();
            }

            if (typeof(T) == typeof(Pedido))
            {
                return dbConnection.Query<Pedido>(ObterSqlPedidosCanceladosCadastradosOffline())
                                   .Cast<T>()
                                   .ToList();
            }

            return dbConnection.Table<T>()
                               .Where(r => r.CadastradoOffline)
                               .OrderBy(r => r.ID)
                               .ToList();
        }

        /// <summary>
        /// Selects offline-created attendances whose client and collaborator, and whose event and
        /// result when set, exist locally and are flagged neither as created nor as changed
        /// offline.
        /// </summary>
        private static string ObterSqlAtendimentosCadastradosOffline()
        {
            return @"SELECT ate.*
                       FROM clientes_atendimento ate
                      WHERE ate.cadastrado_offline = 1
                        AND EXISTS (SELECT 1
                                      FROM vendas_cliente cli
                                     WHERE cli.id = ate.cliente_id
                                       AND cli.cadastrado_offline = 0
                                       AND cli.alterado_offline = 0)
                        AND EXISTS (SELECT 1
                                      FROM vendas_colaborador col
                                     WHERE col.id = ate.colaborador_id
                                       AND col.cadastrado_offline = 0
                                       AND col.alterado_offline = 0)
                        AND (ate.evento_id IS NULL OR
                             EXISTS (SELECT 1
                                       FROM agenda_evento eve
                                      WHERE eve.id = ate.evento_id
                                        AND eve.cadastrado_offline = 0
                                        AND eve.alterado_offline = 0))
                        AND (ate.resultado_id IS NULL OR
                             EXISTS (SELECT 1
                                       FROM clientes_resultadoatendimento res
                                      WHERE res.id = ate.resultado_id
                                        AND res.cadastrado_offline = 0
                                        AND res.alterado_offline = 0))
                      ORDER BY ate.id";
        }

        /// <summary>
        /// Selects offline-created check-ins whose attendance and client exist locally and are
        /// flagged neither as created nor as changed offline.
        /// </summary>
        private static string ObterSqlCheckInCheckOutCadastradosOffline()
        {
            return @"SELECT che.*
                       FROM clientes_checkincheckout che
                      WHERE che.cadastrado_offline = 1
                        AND EXISTS (SELECT 1
                                      FROM clientes_atendimento ate
                                     WHERE ate.id = che.atendimento_id
                                       AND ate.cadastrado_offline = 0
                                       AND ate.alterado_offline = 0)
                        AND EXISTS (SELECT 1
                                      FROM vendas_cliente cli
                                     WHERE cli.id = che.cliente_id
                                       AND cli.cadastrado_offline = 0
                                       AND cli.alterado_offline = 0)
                      ORDER BY che.id";
        }

        /// <summary>
        /// Selects offline-created orders that are linked to an attendance through
        /// clientes_atendimentopedido and have status 0, id_online 0 and a non-zero
        /// representada_id.
        /// </summary>
        private static string ObterSqlPedidosCanceladosCadastradosOffline()
        {
            return @"SELECT pedido.* FROM pedidos_pedido AS pedido
                       WHERE EXISTS (SELECT 1
                                       FROM clientes_atendimentopedido AS vinculo
                                      WHERE vinculo.pedido_id = pedido.id)
                         AND cadastrado_offline = 1
                         AND status = 0
                         AND id_online = 0
                         AND representada_id != 0
                       ORDER BY pedido.id";
        }

        /// <summary>
        /// Records that a sync has finished for the logged-in company, using local time, and which
        /// collaborator ran it.
        /// </summary>
        public void AtualizarDadosSincronizacaoEmpresa(int idEmpresaLogada, int colaboradorLogado)
        {
            var empresa = MobileBD.bd.GetItem<Empresa>(idEmpresaLogada);
            empresa.PrimeiraSincronizacao = false;
            empresa.DataUltimaSincronizacao = DateTime.Now;
            empresa.ColaboradorLogadoID = colaboradorLogado;

            empresa.Salvar();
        }

        public void AtualizarNumeroPedidoRetornoOnline(Pedido pedido, int numero, int onlineNumero, int onlineId)
        {
            // The three number fields are saved together.
            RodarEmTransacao.Executar(() =>
            {
                pedido.Numero = numero;
                pedido.OnlineNumero = onlineNumero;
                pedido.OnlineID = onlineId;
                pedido.Salvar();
            });
        }

        /// <summary>
        /// Marks a record as matching the server after it has been sent. CadastradoOffline is
        /// cleared only when the caller asks for it, while the changed-offline flag and the list of
        /// changed fields are always reset.
        /// </summary>
        public void AtualizarCamposDeControleAposEnvioParaOOnline<T>(T registro, bool atualizarCadastradoOffline) where T : class, IModel, new()
        {
            if (atualizarCadastradoOffline)
            {
                registro.CadastradoOffline = false;
            }

            registro.AlteradoOffline = false;
            registro.CamposAlterados = string.Empty;

            MobileBD.bd.SaveItem(registro);
        }

        public DateTime BuscarDataUltimaAlteracao<T>() where T : class, IModel, new() => BuscarDataUltimaAlteracao(typeof(T));

        /// <summary>
        /// Returns the newest ultima_alteracao in T's table. On an empty table the NULL becomes
        /// default(DateTime), which is DateTime.MinValue.
        /// </summary>
        public virtual DateTime BuscarDataUltimaAlteracao(Type type)
        {
            TableAttribute tableAttribute = (TableAttribute)type.GetCustomAttributes(typeof(TableAttribute), false)[0];
            string query = @"select max(ultima_alteracao) from " + tableAttribute.Name;
            return MobileBD.bd.database.ExecuteScalar<DateTime?>(query).GetValueOrDefault();
        }

        /// <summary>
        /// Returns the highest id among the rows whose ultima_alteracao equals the given date, or 0
        /// when no row has that date.
        /// </summary>
        public int BuscarIdDoUltimoRegistroSincronizado<T>(DateTime dataDoUltimoRegistroSincronizado) where T : class, IModel, new()
        {
            TableAttribute tableAttribute = (TableAttribute)typeof(T).GetCustomAttributes(typeof(TableAttribute), false)[0];
            string query = $@"select coalesce(max(id), 0) from " + tableAttribute.Name + " where ultima_alteracao = ?";
            return MobileBD.bd.database.ExecuteScalar<int>(query, new object[] { dataDoUltimoRegistroSincronizado });
        }

        public void AtualizarListaImagemQueDownloadFoiConcluido(List<ArquivoImagemProduto> listaImagensDownloadConcluido)
        {
            if (listaImagensDownloadConcluido.Count > 0)
            {
                // Skips the call for an empty list. The true argument runs all the updates in one
                // transaction.
                MobileBD.bd.database.UpdateAll(listaImagensDownloadConcluido, true);
            }
        }

        /// <summary>
        /// Calls the connection's generic, parameterless DeleteAll&lt;T&gt; for a type known only
        /// at runtime. If the method is not found, it logs an error instead of throwing.
        /// </summary>
        public void DeleteAll(Type tipo)
        {
            var deleteMethod = MobileBD.bd.database.GetType().GetMethods()
                                            .FirstOrDefault(m => m.Name.Equals("DeleteAll") && !m.GetParameters().Any())?
                                                .MakeGenericMethod(tipo);

            if (deleteMethod != null)
            {
                deleteMethod.Invoke(MobileBD.bd.database, new object[] { });
            }
            else
            {
                DevLogGateway.LogarErro(new Exception("Método DeleteAll não encontrado para o tipo " + tipo.FullName));
            }
        }

        public void InsertAllWithDelete(Type tipo, object dados)
        {
            // Generic method resolved at runtime, because the model type arrives as a Type.
            var m = MobileBD.bd.GetType().GetMethod("InsertAllWithDelete").MakeGenericMethod(tipo);
            m.Invoke(MobileBD.bd, new object[] { dados });
        }

        /// <summary>
        /// Merges one collaborator from the server into the multi-account database. If a local
        /// entry exists, its fields are refreshed, it is un-deleted and it is removed from
        /// listaColaboradoresLocal. After every server collaborator has gone through this, that
        /// list holds only the ones the server did not return, which is the input
        /// ExcluirColaboradoresQueNaoVieramDoServidor marks as deleted.
        /// </summary>
        public ColaboradorMulticonta AtualizarExcluirColaboradoresMultiConta(ColaboradorMulticonta colaboradorMulticontaServidor, string authBasic, List<ColaboradorMulticonta> listaColaboradoresLocal)
        {
            var colaboradorMulticontaASalvar = colaboradorMulticontaServidor;

            // Contains uses the type's equality, while Find below matches on ID.
            if (listaColaboradoresLocal.Contains(colaboradorMulticontaServidor))
            {
                colaboradorMulticontaASalvar = listaColaboradoresLocal.Find(x => x.ID == colaboradorMulticontaServidor.ID);
                colaboradorMulticontaASalvar.Excluido = false;
                colaboradorMulticontaASalvar.NomeEmpresa = colaboradorMulticontaServidor.NomeEmpresa;
                colaboradorMulticontaASalvar.EmpresaID = colaboradorMulticontaServidor.EmpresaID;
                colaboradorMulticontaASalvar.NomeColaborador = colaboradorMulticontaServidor.NomeColaborador;
                colaboradorMulticontaASalvar.Administrador = colaboradorMulticontaServidor.Administrador;
                colaboradorMulticontaASalvar.DataVencimento = colaboradorMulticontaServidor.DataVencimento;
                colaboradorMulticontaASalvar.DataTolerancia = colaboradorMulticontaServidor.DataTolerancia;

                _ = listaColaboradoresLocal.Remove(colaboradorMulticontaASalvar);
            }

            // The encoded credentials are stored on both new and existing entries.
            colaboradorMulticontaASalvar.EmailSenhaCodificado = authBasic;

            _ = MulticontasBD.bd.SaveItem(colaboradorMulticontaASalvar);

            AtualizarEmpresaMultiConta(colaboradorMulticontaASalvar);

            return colaboradorMulticontaASalvar;
        }

        /// <summary>
        /// Soft-deletes each given collaborator by setting Excluido and saving it. The rows stay in
        /// the table.
        /// </summary>
        public void ExcluirColaboradoresQueNaoVieramDoServidor(List<ColaboradorMulticonta> listaColaboradorMulticontas)
        {
            foreach (var colaboradorLocal in listaColaboradorMulticontas)
            {
                colaboradorLocal.Excluido = true;

                _ = MulticontasBD.bd.SaveItem(colaboradorLocal);
            }
        }

        public void AtualizarEmpresaMultiConta(ColaboradorMulticonta colaboradorMultiContaLocal)
        {
            // Copies only the company and due-date fields onto the record found by ID, or onto a
            // new one if none is found.
            var colaboradorMulticontaSalvar = ColaboradorMulticonta.BuscarPorID(colaboradorMultiContaLocal.ID) ?? new ColaboradorMulticonta();
            colaboradorMulticontaSalvar.EmpresaID = colaboradorMultiContaLocal.EmpresaID;
            colaboradorMulticontaSalvar.NomeEmpresa = colaboradorMultiContaLocal.NomeEmpresa;
            colaboradorMulticontaSalvar.DataVencimento = colaboradorMultiContaLocal.DataVencimento;
            colaboradorMulticontaSalvar.DataTolerancia = colaboradorMultiContaLocal.DataTolerancia;
            colaboradorMulticontaSalvar.Salvar();
        }

        /// <summary>
        /// The count is of top-level records only. Nested records saved along with them are not
        /// counted.
        /// </summary>
        public int SalvarModels<T>(List<T> objects) where T : class, IModel, new()
        {
            SalvarModelsDaSincronizacao(objects);
            return objects.Count;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Replaces the stored rows that have the same IDs as the given records, nested lists
        /// first. An empty list returns at once, which also keeps the IN clause from being empty.
        /// </summary>
        private void SalvarModelsDaSincronizacao<T>(List<T> objects) where T : class, IModel, new()
        {
            if (objects.Count == 0)
            {
                return;
            }

            var tipo = typeof(T);
            var tableAttribute = (TableAttribute)tipo.GetCustomAttribute(typeof(TableAttribute));
            var idAttribute = (ColumnAttribute)tipo.GetProperty("ID").GetCustomAttribute(typeof(ColumnAttribute));

            // For example, IDs 3, 7 and 9 become "3,7,9" for the IN clause below.
            var ids = string.Join(",", objects.Select(a => a.ID));

            var propriedadesAninhadas = tipo.GetProperties()
                .ToDictionary(a => a, a => (ModelAninhado)a.GetCustomAttribute(typeof(ModelAninhado)))
                .Where(x => !(x.Value is null));

            objects.ForEach(model => model.OnAntesSalvarItemQueVeioDaSincronizacao());

            // Children are replaced before the parents are deleted and re-inserted. Each nested
            // type goes through the same method recursively, so deeper levels are handled too.
            foreach (var propriedadeAninhada in propriedadesAninhadas)
            {
                typeof(SincronizadorGateway).GetMethod(nameof(SalvarModelsAninhadosDaSincronizacao), BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(tipo, propriedadeAninhada.Value.Model)
                                                 .Invoke(this, new object[] { propriedadeAninhada.Value, propriedadeAninhada.Key, objects });
            }

            // Delete-then-insert acts as an upsert keyed on ID. It also drops any local columns
            // the incoming objects do not carry.
            MobileBD.bd.database.Execute($"DELETE FROM {tableAttribute.Name} WHERE {idAttribute.Name} IN ({ids})");

            MobileBD.bd.database.InsertAll(objects, false);

            // A new T serves only to tell the observer which model type changed.
            Sessao.sessao.ModelObserver.DefinirUltimaAlteracao(new T(), DateTime.Now);
        }

        /// <summary>
        /// Gathers the children from each parent's list and sets their foreign key to the parent's
        /// ID. It deletes every stored child of these parents, so children the server no longer
        /// sends disappear locally, then saves the gathered children. Parents with a null or empty
        /// list still lose their stored children.
        /// </summary>
        private void SalvarModelsAninhadosDaSincronizacao<TModel, TModelAninhado>(ModelAninhado modelAninhado
                                                                                 , PropertyInfo propriedadeListaAninhada
                                                                                 , List<TModel> objects) where TModel : class, IModel, new()
                                                                                                         where TModelAninhado : class, IModel, new()
        {
            var propriedadeFk = typeof(TModelAninhado).GetProperty(modelAninhado.Propriedade);
            var listaAninhada = new List<TModelAninhado>();

            foreach (var obj in objects)
            {
                var valorModelAninhado = (List<TModelAninhado>)propriedadeListaAninhada.GetValue(obj);

                if (valorModelAninhado is not null && valorModelAninhado.Any())
                {
                    foreach (var modelAninhadoRegistro in valorModelAninhado)
                    {
                        propriedadeFk.SetValue(modelAninhadoRegistro, obj.ID);

                        listaAninhada.Add(modelAninhadoRegistro);
                    }
                }
            }

            var idsModelAninhado = objects.Select(obj => obj.ID);
            ExcluirRegistrosDoModelAninhado(modelAninhado, idsModelAninhado);

            SalvarModelsDaSincronizacao(listaAninhada);
        }

        private void ExcluirRegistrosDoModelAninhado(ModelAninhado modelAninhado, IEnumerable<int> idsModelAninhado)
        {
            var tipo = modelAninhado.Model;

            var tableAttribute = (TableAttribute)tipo.GetCustomAttribute(typeof(TableAttribute));
            var attributeAssociacao = (ColumnAttribute)tipo.GetProperty(modelAninhado.Propriedade).GetCustomAttribute(typeof(ColumnAttribute));

            // The IDs passed in are the parents' IDs, matched against the child table's
            // foreign-key column.
            MobileBD.bd.database.Execute($"DELETE FROM {tableAttribute.Name} WHERE {attributeAssociacao.Name} IN ({string.Join(",", idsModelAninhado)})");
        }

        #endregion

    }
}
