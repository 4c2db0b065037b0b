/*
 * Sends app metrics to Firebase Analytics through the IMetricas interface. The constructor gets
 * the Firebase instance for the context and turns collection on. User properties are written only
 * for the arguments that have a value. Each logging method builds a Bundle of string parameters,
 * usually including event_name, and logs it under a fixed or given event name.
 * MetricasAndroidFactory is the single place that creates this implementation.
 */
using Android.Content;
using Android.OS;
using static Core.Empresas.InformacoesEmpresa;
using Core.Metricas;
using Core.Metricas.Interfaces;
using Firebase.Analytics;

namespace App.Droid.Metricas
{
    public class EventosFirebaseAndroid : IMetricas
    {
        private readonly FirebaseAnalytics _firebase;

        public EventosFirebaseAndroid(Android.Content.Context context)
        {
            _firebase = FirebaseAnalytics.GetInstance(context);
            _firebase.SetAnalyticsCollectionEnabled(true);
        }

        public void DefinirUserProperties(int? empresaId, int? colaboradorId, string colaboradorEmail, bool? ehCliente)
        {
            if (empresaId.HasValue)
            {
                // ToString on a nullable that has a value gives its digits. For example, 15 gives
                // "15".
                _firebase.SetUserProperty("companyId", empresaId.ToString());
            }

            if (colaboradorId.HasValue)
            {
                // The collaborator id is sent twice: as Firebase's user id and as the MUserId
                // property.
                _firebase.SetUserId(colaboradorId.ToString());
                _firebase.SetUserProperty("MUserId", colaboradorId.ToString());
            }

            if (colaboradorEmail != null)
            {
                // The raw email is not sent. It first passes through
                // EventosFirebaseUtils.PadronizarEmailParaEnvioAoFirebase.
                _firebase.SetUserProperty("emailHash", EventosFirebaseUtils.PadronizarEmailParaEnvioAoFirebase(colaboradorEmail));
            }

            if (ehCliente != null)
            {
                // Booleans are sent as text: true gives "sim" and false gives "nao".
                _firebase.SetUserProperty("ehCliente", ehCliente == true ? "sim" : "nao");
            }
        }

        public void ResetarUserProperties()
        {
            // Firebase clears its locally stored analytics data for this app instance. The user
            // properties set above are not written again here.
            _firebase.ResetAnalyticsData();
        }

        public void LogarEvento(string nome)
        {
            // This overload sends no parameters, only the event name.
            var eventValues = new Bundle();
            
            _firebase.LogEvent(nome, eventValues);
        }

        public void LogarEvento(string nome, int empresaId, bool? possuiConexaoInternet = null)
        {
            var eventValues = new Bundle();
            eventValues.PutString("event_name", nome);
            eventValues.PutString("event_empresa_id", empresaId.ToString());

            if (possuiConexaoInternet != null)
            {
                // The connection flag is left out entirely when it is unknown (null), instead of
                // being sent as "nao".
                eventValues.PutString("event_possui_conexao_internet", possuiConexaoInternet == true ? "sim" : "nao");
            }

            _firebase.LogEvent(nome, eventValues);
        }

        public void LogarEventoInicioCadastroTrial()
        {
            var eventValues = new Bundle();
            eventValues.PutString("event_name", "iniciou_cadastro_trial");

            _firebase.LogEvent("iniciou_cadastro_trial", eventValues);
        }

        public void LogarEventoFimCadastroTrial(Perfil tipoConta)
        {
            var eventValues = new Bundle();
            eventValues.PutString("event_name", "concluiu_cadastro_trial");

            // Any Perfil value not listed, including Outro, is reported as "outro".
            string perfilStr = tipoConta switch
            {
                Perfil.RepresentacaoComercial => "representacao_comercial",
                Perfil.Distribuicao => "distribuicao",
                Perfil.Industria => "industria",
                Perfil.Outro => "outro",
                _ => "outro"
            };


            eventValues.PutString("event_companyType", perfilStr);

            _firebase.LogEvent("concluiu_cadastro_trial", eventValues);
        }

        public void LogarEventoSincronizacao()
        {
            var eventValues = new Bundle();
            eventValues.PutString("event_category", "login");
            eventValues.PutString("event_action", "status_sucesso");

            // A successful sync is logged as a "login" event, with its category and action in the
            // parameters.
            _firebase.LogEvent("login", eventValues);
        }
    }

    public static class MetricasAndroidFactory
    {
        public static IMetricas Make(Android.Content.Context context)
        {
            return new EventosFirebaseAndroid(context);
        }
    }
}
