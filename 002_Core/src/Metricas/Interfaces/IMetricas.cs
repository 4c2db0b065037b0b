/*
 * Declares the metrics calls. User properties are set with optional, nullable arguments or reset.
 * Events are logged by name, optionally with a company and a connectivity flag. Fixed trial-signup
 * and sync events are also declared.
 */
using static Core.Empresas.InformacoesEmpresa;

namespace Core.Metricas.Interfaces
{
    public interface IMetricas
    {
        void DefinirUserProperties(int? empresaId = null, int? colaboradorId = null, string email = null, bool? ehCliente = null);
        void ResetarUserProperties();
        void LogarEvento(string nome);
        void LogarEvento(string nome, int empresaId, bool? possuiConexaoInternet = null);
        void LogarEventoInicioCadastroTrial();
        void LogarEventoFimCadastroTrial(Perfil tipoConta);
        void LogarEventoSincronizacao();
    }
}
