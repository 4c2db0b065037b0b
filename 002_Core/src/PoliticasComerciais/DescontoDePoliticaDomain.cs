/*
 * Models a commercial-policy adjustment whose kind depends on the sign of its maximum: a positive
 * maximum is a discount ceiling, while a zero or negative maximum marks a surcharge (acréscimo),
 * which is stored as a negative number. Both Make overloads call the private constructor. It
 * assigns Maximo before Aplicado so that the Aplicado setter can validate against it. Any
 * out-of-range value throws AcrescimoDescontoInvalidoException, and no instance is built.
 */
using System;
using Core.PoliticasComerciais.DescontosEmLote;

namespace Core.PoliticasComerciais
{
	public class AcrescimoDescontoInvalidoException : Exception
	{
		
		public AcrescimoDescontoInvalidoException(string mensagem) : base(mensagem) { }
	}
	
	public class DescontoDePolitica
	{
		private decimal _aplicado;
		
		/// <summary>
		/// Nothing shown assigns Minimo, so it stays at decimal.MinValue and the lower-bound checks
		/// below cannot fail.
		/// </summary>
		public decimal Minimo { get; private set; } = decimal.MinValue;
		
		public decimal Maximo { get; private set; } = decimal.MaxValue;
		
		private DescontoDePolitica(decimal descontoMaximo, decimal descontoAplicado)
		{
			Maximo = descontoMaximo;
			
			// This must come after the Maximo assignment because the setter reads Maximo; with the
			// default decimal.MaxValue, any non-negative value would pass as a discount.
			Aplicado = descontoAplicado;
		}
		
		public decimal Aplicado
		{
			get { return _aplicado; } 
			private set
			{
				ValidarValorAplicado(Minimo, Maximo, value);
				
				_aplicado = value;
			}
		}
		
		public bool Acrescimo
		{
			get { return EhAcrescimo(Maximo);  }
		}

		public static DescontoDePolitica Make(RegraDeDescontoStruct regra, decimal descontoAplicado)
		{
			return new DescontoDePolitica(regra.DescontoMaximo, descontoAplicado);
		}
		
		public static DescontoDePolitica Make(decimal descontoMaximo, decimal descontoAplicado)
		{
			return new DescontoDePolitica(descontoMaximo, descontoAplicado);
		}
		
		public static bool EhAcrescimo(decimal descontoMaximo)
		{
			// Zero counts as a surcharge, so a maximum of 0 rejects any positive applied value and
			// accepts any value at or below 0.
			return descontoMaximo <= 0;
		}
		
		public static bool EhDesconto(decimal descontoMaximo)
		{
			return !EhAcrescimo(descontoMaximo);
		}
		
		private static void ValidarValorAplicado(decimal valorMinimo, decimal valorMaximo, decimal valorAplicado)
		{
			if (EhAcrescimo(valorMaximo))
			{
				ValidarAcrescimoAplicado(valorMinimo, valorMaximo, valorAplicado);
			}
			else
			{
				ValidarDescontoAplicado(valorMinimo, valorMaximo, valorAplicado);
			}
		}
		
		private static void ValidarAcrescimoAplicado(decimal acrescimoMinimo, decimal acrescimoMaximo, decimal acrescimoAplicado)
		{
			if (acrescimoAplicado > 0)
			{
				throw new AcrescimoDescontoInvalidoException("Não é possível aplicar um valor de desconto em um acréscimo");
			}
			
			// Surcharges are negative, so a larger magnitude is a lower number. With maximum -5,
			// the value -7 passes, while -3 and 0 throw, and the message shows the magnitude 5.
			if (acrescimoAplicado > acrescimoMaximo)
			{
				throw new AcrescimoDescontoInvalidoException(string.Format("O acréscimo deve ser maior ou igual a {0}", Math.Abs(acrescimoMaximo)));
			}
			
			if (acrescimoAplicado < acrescimoMinimo)
			{
				throw new AcrescimoDescontoInvalidoException(string.Format("O acréscimo deve ser menor ou igual a {0}", Math.Abs(acrescimoMinimo)));
			}
		}
		
		private static void ValidarDescontoAplicado(decimal descontoMinimo, decimal descontoMaximo, decimal descontoAplicado)
		{
			if (descontoAplicado < 0)
			{
				throw new AcrescimoDescontoInvalidoException("Não é possível aplicar um valor de acréscimo em um desconto");
			}
			
			if (descontoAplicado > descontoMaximo)
			{
				throw new AcrescimoDescontoInvalidoException(string.Format("O desconto deve ser menor ou igual a {0}", descontoMaximo));
			}
			
			if (descontoAplicado < descontoMinimo)
			{
				throw new AcrescimoDescontoInvalidoException(string.Format("O desconto deve ser maior ou igual a {0}", descontoMinimo));
			}
		}
	}
}
