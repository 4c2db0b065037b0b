/*
 * In-memory IConta whose plan, client flag and due date are set through the constructor. ID is
 * never assigned here, so it stays 0.
 */
using System;

namespace Core.Empresas
{
	public class ContaStruct : IConta
	{
		#region Constructors

		public ContaStruct(
			string plano = "",
			bool isCliente = false,
			DateTime dataVencimento = new DateTime()
		)
		{
			Plano = plano;
			IsCliente = isCliente;
			DataVencimento = dataVencimento;
		}

		#endregion

		#region PublicProperties

		public int ID { get; private set; }
		public string Plano { get; set; }
		public bool IsCliente { get; private set; }
		public DateTime DataVencimento { get; private set; }

		#endregion
	}
}
