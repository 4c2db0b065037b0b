/*
 * Sync stages, declared from Iniciando at 0 to Finalizado at 4.
 */
namespace Core.Sincronizacao
{
    public enum EtapasSincronizacao
    {
        Iniciando,
        EnviandoAlteracoesLocais,
        BuscandoAlteracoesServidor,
        Preparando,
        Finalizado
    }
}
