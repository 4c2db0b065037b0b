/*
 * Finds the ICMS-ST setup for an NCM, a destination state and an optional tax exception, or finds
 * one by ID.
 */
namespace Core.Impostos.ConfiguracoesICMSST
{
    public interface IConfiguracaoICMSSTGateway
    {
        IConfiguracaoICMSST ObterConfiguracaoICMSST(int ncmId, string estadoDestino, int? excecaoFiscalId);
        IConfiguracaoICMSST ObterConfiguracaoICMSSTPorID(int configuracaoICMSSTID);
    }
}
