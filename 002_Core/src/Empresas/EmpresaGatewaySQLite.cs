/*
 * Company gateway whose ObterPorID goes through the Cached helper. The cache key combines a fixed
 * name with the requested ID, so repeated lookups of one company can be served without querying
 * again.
 */
using System.Collections.Generic;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;

namespace Core.Empresas
{
	public class EmpresaGatewaySQLite : Gateway<Empresa>
	{
		#region PublicFields

		public static readonly string ChaveDoCacheObterPorId = nameof(EmpresaGatewaySQLite) + ".ObterPorID";

		#endregion

		#region PublicMethods

		public override Empresa ObterPorID(int empresaId)
		{
			// The ID is part of the key, so each company gets its own entry, and the lambda wraps
			// the uncached base lookup.
			return Cached.Get(ChaveDoCacheObterPorId, new List<object> { empresaId }, () => base.ObterPorID(empresaId));
		}

		#endregion
	}
}
