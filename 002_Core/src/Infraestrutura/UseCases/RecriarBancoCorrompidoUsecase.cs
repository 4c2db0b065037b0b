/*
 * Asks the user to confirm restoring the local database, warning that unsynced data will be lost.
 * It returns false if the user declines, or if there is no internet connection, in which case an
 * error message is shown first. Otherwise it recreates MobileBD.bd and returns true.
 */
using System;
using System.Threading.Tasks;
using Core.Infraestrutura.UI;
using Flurl;
using Polly;
using Core.Infraestrutura.Database;

namespace Core.Infraestrutura
{
    public class RecriarBancoCorrompidoUsecase
    {
        private readonly IAlertView _alertView;
        private readonly IConexaoInternet _conexaoInternet;

        public RecriarBancoCorrompidoUsecase(IAlertView alertView, IConexaoInternet conexaoInternet)
        {
            _alertView = alertView;
            _conexaoInternet = conexaoInternet;
        }

        public async Task<bool> Executar()
        {
            var recriarObj = await _alertView.ExibirPergunta("Detectamos uma inconsistência no aplicativo",
                "Uma restauração das informações será necessária para resolver essa inconsistência. Esse procedimento pode levar alguns minutos e as informações não sincronizadas serão perdidas.\n\nPara mais informações entre em contato com nosso time de atendimento.\n\nDeseja continuar?",
                "Restaurar", "Agora não", "#EF5350");

            if(!recriarObj)
            {
                return false;
            }

            // The connection check comes after the confirmation, so the user is asked first.
            if(!_conexaoInternet.PossuiConexaoInternet())
            {
                await _alertView.ExibirMensagem("Erro de conexão", 
                "Verifique a conexão com a internet e tente novamente.",
                "Ok");
                return false;
            }

            
            // Only the MobileBD database is recreated here.
            MobileBD.bd.RecriarBanco();
            return true;
        }
    }
}
