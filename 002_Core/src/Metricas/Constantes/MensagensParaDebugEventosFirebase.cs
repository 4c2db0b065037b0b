/*
 * Debug log texts for the metrics service. LogandoEvento has one {0} placeholder for
 * string.Format; for example, the event name login gives "[DevLog] Logando evento login".
 */
namespace Core.Metricas.Constantes
{
    public static class MensagensParaDebugEventosFirebase
    {
        public const string DefinindoPropriedadesUsuario =
            @"[DevLog] Definindo propriedades do usuário do serviço de envio de eventos ao Firebase";
        public const string ResetandoPropriedadesUsuario =
            @"[DevLog] Resetando propriedades do usuário do serviço de envio de eventos ao Firebase";
        public const string LogandoEvento = @"[DevLog] Logando evento {0}";
    }
}
