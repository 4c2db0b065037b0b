/*
 * Row whose inherited Texto is shown as the company name.
 */
namespace App.Droid.Clientes.LimiteDeCredito.Models
{
    public class LimiteCreditoEmpresaFornecedoraItem : LimiteCreditoItemBase
    {
    }
}
