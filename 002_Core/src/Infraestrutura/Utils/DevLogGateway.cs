/*
 * Routes error, event and user-property logging from static calls to the one IDeviceContext stored
 * by Inicializar, and writes console lines itself. Until Inicializar runs with a non-null context,
 * LogarErro, LogarEvento and DefinirPropriedadesDoUsuario still do their local work, but the
 * null-conditional skips the final device call. LogarErro first fills in a missing stack trace
 * through reflection. It then copies the exception's Data entries into the property dictionary
 * before handing both on. PropriedadesPadrao gathers session, company, collaborator and device
 * fields for DefinirPropriedadesDoUsuario.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Colaboradores;
using Flurl.Util;

namespace Core.Infraestrutura.Utils
{
    public static class DevLogGateway
    {
        /// <summary>
        /// Shared by every logging call; it stays null until Inicializar is called, and a later
        /// call replaces it.
        /// </summary>
        static IDeviceContext _deviceContext;

        public static void Inicializar(IDeviceContext deviceContext)
        {
            _deviceContext = deviceContext;
        }

        /// <summary>
        /// Extension form; it passes a fresh dictionary, so only the exception's Data entries end
        /// up as properties.
        /// </summary>
        public static void LogarErro(this System.Exception exception)
        {
            LogarErro(exception, new Dictionary<string, string>());
        }

        /// <summary>
        /// The caller's dictionary is mutated, because Data entries are added to it before it is
        /// passed on. The trace is filled in before logging so an exception created with new and
        /// never thrown still arrives with one.
        /// </summary>
        public static void LogarErro(System.Exception exception, IDictionary<string, string> propriedades)
        {
            if (ExcecaoNaoPossuiStackTrace(exception))
                AtribuirStackTraceAExcecao(exception);

            AdicionaDadosDaExcecaoNasPropriedades(exception, propriedades);

            _deviceContext?.LogarErro(exception, propriedades);
        }

        private static void AdicionaDadosDaExcecaoNasPropriedades(System.Exception exception,
            IDictionary<string, string> propriedades)
        {
            try
            {
                // ToKeyValuePairs turns the non-generic Data dictionary into pairs. A key already
                // in propriedades or a null value throws inside Add or ToString, which ends the
                // loop and keeps the entries added before it.
                foreach (var keyValuePair in exception.Data.ToKeyValuePairs())
                {
                    propriedades.Add(keyValuePair.Item1, keyValuePair.Item2.ToString());
                }
            }
            catch 
            {
                //Ignorar caso aconteça algum erro com a adição das propriedades, pois não é essencial 
                //para capturar o que ocorreu no aplicativo
            }
        }

        private static bool ExcecaoNaoPossuiStackTrace(System.Exception exception)
        {
            // A null, empty or whitespace trace counts as missing, which is the case for an
            // exception that was never thrown.
            return string.IsNullOrWhiteSpace(exception.StackTrace);
        }

        private static void AtribuirStackTraceAExcecao(System.Exception exception)
        {
            try {

                // The current call stack becomes the substitute trace. Its first three lines, the
                // innermost frames of this capture path, are dropped so the stored text begins
                // closer to the code that asked for the log.
                var stackTrace = System.Environment.StackTrace
                    .Split(new[] { System.Environment.NewLine },
                        System.StringSplitOptions.None)
                    .Skip(3);

                // The joined lines are written into the private _stackTraceString field by
                // reflection. When the runtime has no such field the method returns without
                // change, and any reflection failure is swallowed by the empty catch.
                var stackTraceField = typeof(System.Exception).
                    GetField("_stackTraceString", BindingFlags.NonPublic | BindingFlags.Instance);

                if (stackTraceField == null)
                    return;

                stackTraceField.SetValue(exception, string.Join(System.Environment.NewLine, stackTrace));
            
            } catch { }
        
        }
        
        public static void LogarEvento(string nomeDoEvento)
        {
            LogarEvento(nomeDoEvento, new Dictionary<string, string>());
        }

        public static void LogarEvento(string nomeDoEvento, IDictionary<string, string> propriedades)
        {
            _deviceContext?.LogarEvento(nomeDoEvento, propriedades);
        }

        public static void LogarConsole(string log)
        {
            LogarConsole(log, new Dictionary<string, string>());
        }

        public static void LogarConsole(string log, IDictionary<string, string> propriedades)
        {
            // Chooses between the bare message and the message followed by DicionarioParaString,
            // e.g. "[DevLog] x - a: 1, b: 2".
            if (propriedades.None())
            {
                System.Console.WriteLine($"[DevLog] {log}");
            }
            else
            {
                System.Console.WriteLine($"[DevLog] {log} - {DicionarioParaString(propriedades)}");
            }
        }

        public static string DicionarioParaString(IDictionary<string, string> propriedades)
        {
            // Joins pairs as "key: value" separated by ", " in the dictionary's enumeration order;
            // {a=1, b=2} gives "a: 1, b: 2", and an empty dictionary gives an empty string.
            return string.Join(", ", propriedades.Select(kv => $"{kv.Key}: {kv.Value}"));
        }

        private static IDictionary<string, string> PropriedadesPadrao()
        {
            // When the lookup returns null, every collaborator field below becomes null and the
            // Administrador and Responsavel flags become "Não".
            var colaborador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId);
            
            // Indexer initializers assign rather than add, so a key written twice keeps its last
            // value instead of throwing. In the sandbox entry ?? binds tighter than ?:, so a null
            // context reads as false and gives "Não".
            var propriedadesPadrao = new Dictionary<string, string>
            {
                ["EmpresaID"] = Sessao.sessao.EmpresaLogada.ID.ToString(),
                ["ColaboradorID"] = colaborador?.ID.ToString(),
                ["EmpresaGuidMobile"] = Sessao.sessao.EmpresaLogada.GuidMobile,
                ["EmpresaNome"] = Sessao.sessao.EmpresaLogada.NomeEmpresa,
                ["Slug"] = Sessao.sessao.EmpresaLogada.Slug,
                ["Plano"] = Sessao.sessao.EmpresaLogada.Plano,
                ["Industria"] = Sessao.sessao.EmpresaLogada.IsIndustria ? "Sim" : "Não",
                ["ColaboradorEmail"] = colaborador?.Email,
                ["ColaboradorLogin"] = colaborador?.Login,
                ["ColaboradorNome"] = colaborador?.Nome,
                ["Administrador"] = colaborador?.Administrador == true ? "Sim" : "Não",
                ["Responsavel"] = colaborador?.Responsavel == true ? "Sim" : "Não",
                ["VersaoPlataforma"] = _deviceContext?.VersaoPlataforma,
                ["VersaoAplicativo"] = _deviceContext?.VersaoAplicativo,
                ["DefaultPathSistema"] = CaminhosPadrao.CaminhoPadraoDoSistema,
                ["Versao"] = _deviceContext?.Versao,
                ["Plataforma"] = _deviceContext?.Plataforma.ToString(),
                ["VersaoPlataforma"] = _deviceContext?.VersaoPlataforma,
                ["EstaEmModoSandbox"] = _deviceContext?.EstaEmModoSandbox("ModoSandbox") ?? false ? "Sim" : "Não" 
            };

            return propriedadesPadrao;
        }

        public static void DefinirPropriedadesDoUsuario()
        {
            // The properties, including the collaborator lookup, are built even when no context is
            // set; only the hand-off is skipped.
            var propriedadesDoUsuario = PropriedadesPadrao();
            _deviceContext?.DefinirPropriedadesDoUsuario(propriedadesDoUsuario);
        }

        /// <summary>
        /// Constant texts grouped under a name; each value is the string itself, so editing one
        /// changes the recorded text wherever it is used.
        /// </summary>
        public static class EventosEnum
        {
            public const string PaginacaoDosPedidos = "Paginação dos pedidos";
        }
        
        public static class LogsEnum
        {
            public const string EnviouPedidoParaOnline = "Enviou Pedido Para Online";
            public const string EnviouPedidoporEmail = "Enviou Pedido Por Email";
            public const string SincronizouMulticontas  = "Sincronizou Multicontas";
            public const string IniciouSincronizacao = "Iniciou Sincronização";
            public const string EnviandoCadastradosOffline = "Enviando Cadastrados Offline";
            public const string EnviandoAlteradosOffline = "Enviando Alterados Offline";
            public const string FinalizouSincronizacao = "Finalizou Sincronização";
            public const string AndroidResourceModificadoSelectDialogItemMaterial = 
                "O Android Resource select_dialog_item_material foi alterado. Não foi possível encontrar a view";
        }
    }
}
