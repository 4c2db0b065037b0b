using System;
using System.Threading.Tasks;
using Core.Infraestrutura;
using Core.Infraestrutura.PreferenciasDoUsuario;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.Utils;

namespace Core.Novidades.UseCases
{
    /// <summary>
    /// Fetches the news at most once a day per company, and only with an internet connection.
    /// Returns whether the news were fetched and stored; failures are logged, never thrown.
    /// </summary>
    public class SincronizarNovidadeSeNecessarioUseCase : ISincronizarNovidadeUseCase
    {
        private readonly IConexaoInternet _conexaoInternet;
        private readonly IVerificarPendenciaDeSincronizarNovidadeUseCase _verificarPendenciaDeSincronizarNovidadeUseCase;
        private readonly NovidadeGateway _novidadeGateway;
        private readonly IPreferenciasDoUsuarioUseCase _preferenciasDoUsuarioUseCase;

        public SincronizarNovidadeSeNecessarioUseCase(IConexaoInternet conexaoInternet,
            IVerificarPendenciaDeSincronizarNovidadeUseCase verificarPendenciaDeSincronizarNovidadeUseCase,
            NovidadeGateway novidadeGateway, IPreferenciasDoUsuarioUseCase preferenciasDoUsuarioUseCase)
        {
            _conexaoInternet = conexaoInternet;
            _verificarPendenciaDeSincronizarNovidadeUseCase = verificarPendenciaDeSincronizarNovidadeUseCase;
            _novidadeGateway = novidadeGateway;
            _preferenciasDoUsuarioUseCase = preferenciasDoUsuarioUseCase;
        }

        public async Task<bool> ExecutarAsync()
        {
            if (!_verificarPendenciaDeSincronizarNovidadeUseCase.Executar() || !_conexaoInternet.PossuiConexaoInternet())
                return false;

            try
            {
                var url = GerarIdentificacaoMobile.Executar(await ObterUrlDaApi.ExecutarAsync("novidades/"));
                // Without a reading date the server counts every news item as unread.
                var dataUltimaLeitura = _novidadeGateway.ObterDataDaUltimaLeitura();
                if (dataUltimaLeitura != DateTime.MinValue)
                    url = $"{url}&lidas_ate={dataUltimaLeitura:yyyy-MM-dd HH:mm:ss}";

                var novidades = await RequisicaoFlurl.Criar(url)
                    .ComTimeout(TimeSpan.FromSeconds(20))
                    .AdicionarHeadersDeAutenticacao()
                    .GetJson<NovidadesResponse>();

                _novidadeGateway.Salvar(novidades.Url, novidades.TotalNaoLido);
                // The same key VerificarPendenciaDeSincronizarNovidadeUseCase reads, so the next
                // sync waits for tomorrow.
                _preferenciasDoUsuarioUseCase.SalvarPreferencia($"ChaveUltimaSincronizacaoDeNovidades{Sessao.sessao.EmpresaLogada.ID}", DateTime.Now);
                return true;
            }
            catch (Exception e)
            {
                DevLogGateway.LogarErro(e);
                return false;
            }
        }
    }
}
