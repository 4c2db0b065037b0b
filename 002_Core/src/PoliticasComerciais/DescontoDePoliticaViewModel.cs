/*
 * Holds the text a user edits for a policy discount and turns it back into a signed value.
 * DescontoDePoliticaViewModel keeps only the absolute amount as formatted text. Desconto re-parses
 * that text on every read and negates it when PoliticasComerciaisServices classified the maximum
 * as a surcharge, so the user never types the sign. DescontoViewModel formats a maximum for
 * display with a prefix label, and it adds a leading minus for discounts.
 */
using System;
using Core.Infraestrutura.Validacao;
using CamposDoItemDoPedido = Core.CasasDecimais.CamposDoItemDoPedido;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.PoliticasComerciais;

namespace Core.PoliticasComerciais
{
	public class DescontoDePoliticaViewModel
	{
		private readonly bool _ehAcrescimo;
		
		public decimal Desconto
		{
			get { return ObterDescontoOuAcrescimo(); }
		}
		
		public string DescontoUi { get; private set; }
		
		public bool DescontoVazioOuZero
		{
			get { return Desconto == 0; }
		}

		public decimal DescontoMaximo { get; }
		
		public DescontoDePoliticaViewModel(decimal descontoInicialAplicado, decimal descontoMaximo)
		{
			DescontoMaximo = descontoMaximo;
			// Only the magnitude is shown. For example, with a surcharge maximum and an initial
			// value of -7, the text holds 7 and Desconto later yields -7.
			DescontoUi = CamposDoItemDoPedido.DescontoDePolitica.Apresentar(Math.Abs(descontoInicialAplicado));
			_ehAcrescimo = PoliticasComerciaisServices.EhAcrescimo(descontoMaximo);
		}

		private DescontoDePoliticaViewModel(decimal descontoMaximo)
		{
			DescontoMaximo = descontoMaximo;
			// When the model is built from a DescontoViewModel, its maximum also serves as the
			// initial text.
			DescontoUi = CamposDoItemDoPedido.DescontoDePolitica.Apresentar(Math.Abs(descontoMaximo));
			_ehAcrescimo = PoliticasComerciaisServices.EhAcrescimo(descontoMaximo);
		}

		public static DescontoDePoliticaViewModel Make(RegraDeDescontoStruct regra)
		{
			return new DescontoDePoliticaViewModel(regra.DescontoSugerido, regra.DescontoMaximo);
		}

		public static DescontoDePoliticaViewModel Make(IRegraItemPedidoConsolidada regra)
		{
			return new DescontoDePoliticaViewModel(regra.DescontoAplicado, regra.DescontoMaximo);
		}
		
		public static DescontoDePoliticaViewModel Make(DescontoViewModel descontoViewModel)
		{
			return new DescontoDePoliticaViewModel(descontoViewModel.Desconto);
		}
		
		private decimal ObterDescontoOuAcrescimo()
		{
			// Blank or whitespace text reads as 0, which makes DescontoVazioOuZero true.
			var aux = string.IsNullOrWhiteSpace(DescontoUi) ? 0 : CamposDoItemDoPedido.DescontoDePolitica.Arredondar(DescontoUi.Trim());
			
			if (_ehAcrescimo) aux = decimal.Negate(aux);
			
			return aux;
		}
		
		/// <summary>
		/// Only the text is replaced; the next read of Desconto parses the new value.
		/// </summary>
		public void NotificarDescontoUiAtualizado(string descontoUiAtualizado)
		{
			DescontoUi = descontoUiAtualizado;
		}
		
		public ValidacaoDecimal ObterValidadorDeDesconto()
		{
			return new ValidacaoDeDescontoDePolitica(_ehAcrescimo, DescontoMaximo);
		}
	}
	
	public class DescontoViewModel
	{
		private const string PrefixoDesconto = "Até";
		
		private const string PrefixoAcrescimo = "No mínimo";
		
		public DescontoViewModel(decimal descontoMaximo)
		{
			Desconto = descontoMaximo;
		}
		
		public decimal Desconto { get; set; }
		
		public string DescontoUi
		{
			get { return ObterDescontoUi(); }
		}
		
		public string UiPrefixo
		{
			get { return EhAcrescimo ? PrefixoAcrescimo : PrefixoDesconto; }
		}
		
		public bool EhDesconto
		{
			get { return PoliticasComerciaisServices.EhDesconto(Desconto); }
		}
			
		public bool EhAcrescimo
		{
			get { return PoliticasComerciaisServices.EhAcrescimo(Desconto); }
		}
		
		private string ObterDescontoUi()
		{
			var desconto = CamposDoItemDoPedido.DescontoDePolitica.ApresentarComSimbolo(Math.Abs(Desconto));

			// Discounts get a leading minus followed by two spaces, and surcharges are shown
			// without a sign.
			return EhAcrescimo ? desconto : "-  " + desconto;
		}
	}
}
