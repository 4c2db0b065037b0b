/*
 * Runs an action at most once. FoiExecutado is set only after the action returns, so an action
 * that throws runs again on the next call.
 */
using System;

namespace Core.Infraestrutura.UI
{
    public class Evento
    {
        public bool FoiExecutado { get; private set; }

        public void Executar(Action action)
        {
            if (FoiExecutado)
            {
                return;
            }

            action();
            FoiExecutado = true;
        }
    }
}
