/*
 * Rounds a volume count up to a whole number, so 2.1 becomes "3 Vol" and 2 stays "2 Vol".
 */
using System;

namespace Core.Pedidos.Volumes
{
	public static class ApresentarQuantidadeDeVolumes
	{
		public static string Executar(decimal valor)
		{
			return $"{(int)Math.Ceiling(valor)} Vol";
		}
	}
}
