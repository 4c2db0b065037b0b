/*
 * Tracks whether the cancel control is visible: it is shown after a failed sync and hidden when a
 * sync starts or succeeds, and each assignment raises an event.
 */
using System;

namespace Core.Sincronizacao.UI
{
    public class CancelarViewModel
    {
        private bool _visivel;

        public event Action<bool> VisivelAtualizado;

        public bool Visivel
        {
            get => _visivel;
            set
            {
                _visivel = value;
                VisivelAtualizado?.Invoke(_visivel);
            }
        }

        public void NotificarSincronizacaoFinalizadaComErro() => Visivel = true;
        public void NotificarSincronizacaoIniciada() => Visivel = false;
        public void NotificarSincronizacaoFinalizadaComSucesso() => Visivel = false;
    }
}
