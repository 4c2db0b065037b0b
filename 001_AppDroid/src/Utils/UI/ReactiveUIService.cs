/*
 * Creates and activates a LifecycleViewModel at startup. Any exception is written to the console
 * and to DevLogGateway and then swallowed, so startup continues.
 */
using Core.Agenda.UI;
using Core.Infraestrutura.Utils;

namespace App.Droid.Utils.UI
{
    public static class ReactiveUIService
    {
        public static void Inicializar()
        {
            try
            {
                Console.WriteLine("Inicializando ReactiveUI");

                var viewModel = new LifecycleViewModel();
                viewModel.Activate();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                DevLogGateway.LogarErro(e);
            }
        }
    }
}
