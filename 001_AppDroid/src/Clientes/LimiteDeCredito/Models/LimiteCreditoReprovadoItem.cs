/*
 * Row whose Texto fills the reprovado layout's description view.
 */
namespace App.Droid.Clientes.LimiteDeCredito.Models
{
    public class LimiteCreditoReprovadoItem : LimiteCreditoItemBase
    {
    }
}
