/*
 * Turns text into a seller discount or surcharge value: null or blank text gives 0, otherwise the
 * trimmed text is rounded with the seller-discount rules.
 */
using Core.CasasDecimais;

namespace App.Droid.Pedidos.Usecases
{
    public class ObterValorDoDescontoOuAcrescimoAPartirDoTextoUseCase
    {
        public decimal Executar(string texto)
        {
            if (!string.IsNullOrWhiteSpace(texto))
            {
                return CamposDoItemDoPedido.DescontoDoVendedor.Arredondar(texto.Trim());
            }

            return 0;
        }
    }
}
