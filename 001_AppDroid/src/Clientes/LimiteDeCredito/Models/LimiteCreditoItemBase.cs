/*
 * Base row type; plain instances render as section titles showing Texto.
 */
namespace App.Droid.Clientes.LimiteDeCredito.Models
{
    public class LimiteCreditoItemBase
    {
        public string Texto;
    }
}
