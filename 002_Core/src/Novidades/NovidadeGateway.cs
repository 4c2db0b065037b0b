using System;
using Core.Infraestrutura.PreferenciasDoUsuario;
using Core.Infraestrutura.Utils;

namespace Core.Novidades
{
    /// <summary>
    /// Keeps the news page URL, the unread count and when the news were last read in the user
    /// preferences, with one key per company, like the date of the last news sync.
    /// </summary>
    public class NovidadeGateway : INovidadeGateway
    {
        private readonly IPreferenciasDoUsuarioUseCase _preferenciasDoUsuarioUseCase;

        public NovidadeGateway(IPreferenciasDoUsuarioUseCase preferenciasDoUsuarioUseCase)
        {
            _preferenciasDoUsuarioUseCase = preferenciasDoUsuarioUseCase;
        }

        private static string ChaveUrl => $"ChaveUrlDeNovidades{Sessao.sessao.EmpresaLogada.ID}";
        private static string ChaveTotalNaoLido => $"ChaveTotalDeNovidadesNaoLidas{Sessao.sessao.EmpresaLogada.ID}";
        private static string ChaveDataUltimaLeitura => $"ChaveDataUltimaLeituraDeNovidades{Sessao.sessao.EmpresaLogada.ID}";

        public int ObterTotalNaoLido()
        {
            return _preferenciasDoUsuarioUseCase.ObterInt(ChaveTotalNaoLido, 0);
        }

        /// <summary>
        /// Null until a news sync stores a URL.
        /// </summary>
        public string ObterUrl()
        {
            return _preferenciasDoUsuarioUseCase.ObterString(ChaveUrl, null);
        }

        /// <summary>
        /// Zeroes the unread count and records when, so the next sync asks only for news published
        /// after this moment.
        /// </summary>
        public void MarcarComoLidas()
        {
            _preferenciasDoUsuarioUseCase.SalvarPreferencia(ChaveTotalNaoLido, 0);
            _preferenciasDoUsuarioUseCase.SalvarPreferencia(ChaveDataUltimaLeitura, DateTime.Now);
        }

        /// <summary>
        /// DateTime.MinValue when the news were never marked as read.
        /// </summary>
        public DateTime ObterDataDaUltimaLeitura()
        {
            return _preferenciasDoUsuarioUseCase.ObterDateTime(ChaveDataUltimaLeitura, DateTime.MinValue);
        }

        public void Salvar(string url, int totalNaoLido)
        {
            _preferenciasDoUsuarioUseCase.SalvarPreferencia(ChaveUrl, url);
            _preferenciasDoUsuarioUseCase.SalvarPreferencia(ChaveTotalNaoLido, totalNaoLido);
        }
    }
}
