/*
 * Decides when to ask the user to rate the app in the store. The first call only stores a next-ask
 * date in the preferences. On later calls, once that date has arrived and the native rater allows
 * it, a question is shown, and a yes opens the native rating. After the question, whichever answer
 * is given, the next ask moves 90 days ahead.
 */
using Core.Infraestrutura.Preferencias;
using Core.Infraestrutura.UI;
using System;
using System.Threading.Tasks;

namespace Core.AvaliacoesDoApp
{
    public class AvaliarAplicativoNaLoja
    {
        private readonly IAlertView _alertView;
        private readonly IAvaliadorNativo _avaliadorNativo;
        private readonly IPreferencias _preferencias;
        public const string ChaveDaDataProximaAvaliacao = "DATA_PROXIMA_AVALIACAO";
        /// <summary>
        /// Fixed when the type is initialised, so it is 31 days from that day, not from each call.
        /// </summary>
        private static readonly DateTime DataPadraoQuandoNaoTemChaveDaDataProximaAvaliacao = DateTime.Today.AddDays(31);

        public AvaliarAplicativoNaLoja(IAlertView alertView, 
            IAvaliadorNativo avaliadorNativo, 
            IPreferencias preferencias)
        {
            _alertView = alertView;
            _avaliadorNativo = avaliadorNativo;
            _preferencias = preferencias;
        }

        public async Task VerificarExibicaoAsync()
        {
            if (JaTemDataParaAvaliar())
            {
                if (_avaliadorNativo.PodeAvaliar() && 
                    PodeSolicitarAvaliacao())
                    await QuerAvaliarAsync();
            }
            else
            {
                // Without a stored date, this call only records one and shows nothing, even when
                // rating would be possible.
                _preferencias.Set(ChaveDaDataProximaAvaliacao, DataPadraoQuandoNaoTemChaveDaDataProximaAvaliacao);
            }
        }

        private bool JaTemDataParaAvaliar()
        {
            return _preferencias.ContainsKey(ChaveDaDataProximaAvaliacao);
        }

        private bool PodeSolicitarAvaliacao()
        {
            // The fallback is not expected to apply, because the key's presence was checked before
            // this runs.
            var dataDaProximaAvaliacao = _preferencias.Get<DateTime>(ChaveDaDataProximaAvaliacao, DataPadraoQuandoNaoTemChaveDaDataProximaAvaliacao);
            var hoje = DateTime.Today;
            // If the stored day is D, this is false on D minus one and true on D and every day
            // after.
            return hoje >= dataDaProximaAvaliacao;
        }

        private async Task QuerAvaliarAsync()
        {
            var caixaDePerguntaRespondida = await _alertView.ExibirPergunta("Curtindo o Peltaro?",
                "Nos ajude deixando um comentário e avaliando o nosso aplicativo com 5 estrelas.",
                "Legal, adoro o Peltaro",
                "Lembre-me depois");

            if (caixaDePerguntaRespondida)
                _avaliadorNativo.Avaliar();

            // Runs whether the user accepted or chose to be reminded later.
            _preferencias.Set(ChaveDaDataProximaAvaliacao, DateTime.Today.AddDays(90));
        }
    }
}
