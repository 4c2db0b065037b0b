/*
 * Tracks whether the retry control is visible: it is shown after a failed sync and hidden when a
 * sync starts or succeeds. Only the Notificar methods can change it, and each assignment raises
 * the visibility event.
 */
using System;

namespace Core.Sincronizacao.UI
{
    public class TentarNovamenteViewModel
    {
        private bool _visivel;

        public event EventHandler<bool> AoMudarVisibilidade;

        public bool Visivel
        {
            get { return _visivel; }
            private set
            {
                _visivel = value;
                AoMudarVisibilidade?.Invoke(this, _visivel);
            }
        }

        public void NotificarSincronizacaoFinalizadaComErro()
        {
            Visivel = true;
        }

        public void NotificarSincronizacaoIniciada()
        {
            Visivel = false;
        }

        public void NotificarSincronizacaoFinalizadaComSucesso()
        {
            Visivel = false;
        }
    }
}
