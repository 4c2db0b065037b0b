/*
 * Formats a total volume through Formatacao.NumeroDecimal with 3 as its second argument and
 * appends " m³".
 */
using Core.Infraestrutura.Utils;

namespace Core.Pedidos.Volumes
{
	public static class ApresentarVolumeTotal
	{
		public static string Executar(decimal valor)
		{
			return $"{Formatacao.NumeroDecimal(valor, 3)} m³";
		}
	}
}
