/*
 * Reports whether news still needs syncing for the logged-in company, based on the last sync date
 * stored in preferences.
 */
using Core.Infraestrutura.PreferenciasDoUsuario;
using Core.Infraestrutura.Utils;
using System;

namespace Core.Novidades.UseCases
{
    public class VerificarPendenciaDeSincronizarNovidadeUseCase : IVerificarPendenciaDeSincronizarNovidadeUseCase
    {
        private readonly IPreferenciasDoUsuarioUseCase _preferenciasDoUsuarioUseCase;

        public VerificarPendenciaDeSincronizarNovidadeUseCase(IPreferenciasDoUsuarioUseCase preferenciasDoUsuarioUseCase)
        {
            _preferenciasDoUsuarioUseCase = preferenciasDoUsuarioUseCase;
        }
        public bool Executar()
        {
            // The key embeds the logged company's ID, so each company keeps its own date. A
            // missing entry defaults to DateTime.MinValue and therefore counts as pending.
            var dataUltimaSincronizacao = _preferenciasDoUsuarioUseCase.ObterDateTime($"ChaveUltimaSincronizacaoDeNovidades{Sessao.sessao.EmpresaLogada.ID}", DateTime.MinValue);
            // Today is midnight, so a sync saved at any time today is not earlier than it, and the
            // check stays false until the next day.
            return DateTime.Today > dataUltimaSincronizacao;
        }
    }
}
