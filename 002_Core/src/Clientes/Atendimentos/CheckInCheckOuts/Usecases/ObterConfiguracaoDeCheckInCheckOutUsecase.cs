/*
 * Reads the Check-In/Check-Out settings for a company and employee from the configuration store,
 * and uses default settings when none are stored.
 */
using Core.Infraestrutura.Utils;

namespace Core.Clientes.Atendimentos.CheckInCheckOuts.Usecases;

public static class ObterConfiguracaoDeCheckInCheckOutUsecase
{
    public const string ChaveDaConfiguracao = "CONFIGURACAO_CHECKIN_CHECKOUT";

    public static ConfiguracaoDeCheckInCheckOut Executar(int empresaId, int colaboradorId)
    {
        var configuracaoModel = ObterConfiguracaoDoColaborador(empresaId, colaboradorId);

        if (configuracaoModel == null)
        {
            return ObterPadrao();
        }

        return CriarConfiguracaoDeCheckInCheckOut(configuracaoModel);
    }

    /// <summary>
    /// A deleted or nonexistent configuration entry becomes null, which Executar turns into the
    /// default; any other exception from the lookup propagates.
    /// </summary>
    private static Configuracoes.Configuracoes? ObterConfiguracaoDoColaborador(int empresaId, int colaboradorId)
    {
        try
        {
            return Configuracoes.ConfiguracaoService.ObterConfiguracao(new(ChaveDaConfiguracao, empresaId, colaboradorId));
        }
        catch (Infraestrutura.Exceptions.EntidadeExcluidaException)
        {
            return null;
        }
        catch (Infraestrutura.Exceptions.EntidadeInexistenteException)
        {
            return null;
        }
    }

    private static ConfiguracaoDeCheckInCheckOut CriarConfiguracaoDeCheckInCheckOut(Configuracoes.Configuracoes configuracaoModel)
    {
        try
        {
            // Malformed JSON is not replaced by the default: the error is logged, then rethrown
            // with throw;, which keeps its original stack trace.
            return ConfiguracaoDeCheckInCheckOut.MakeFromJson(configuracaoModel.Valor);
        }
        catch (System.Exception excecao)
        {
            DevLogGateway.LogarErro(excecao);
            throw;
        }
    }

    private static ConfiguracaoDeCheckInCheckOut ObterPadrao()
    {
        return new ConfiguracaoDeCheckInCheckOut();
    }
}
