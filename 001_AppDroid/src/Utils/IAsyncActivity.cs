/*
 * A single-method contract for activities that set up their fields and load their data.
 */
namespace App.Droid.Utils
{
    public interface IAsyncActivity
    {
        void ConfigurarCamposECarregarDados();
    }
}
