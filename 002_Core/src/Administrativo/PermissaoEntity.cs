/*
 * Answers feature questions for a single plan code: each property is true when that code appears
 * in the matching list in Recursos. For example, plan "N" gets TipoPedido true and CheckInCheckOut
 * false.
 */
using System.Linq;

namespace Core.Administrativo
{
  public class PermissaoEntity
  {
    /// <summary>
    /// Compared by exact, case-sensitive string match; a null or unlisted code makes every property
    /// false.
    /// </summary>
    private readonly string plano;

    public PermissaoEntity(string plano)
    {
      this.plano = plano;
    }

    public bool RepresentadaPorCliente
    {
      get { return Recursos.RepresentadaPorCliente.Contains(this.plano); }
    }

    public bool CategoriaPorCliente
    {
      get { return Recursos.CategoriaPorCliente.Contains(this.plano); }
    }

    public bool ValorMinimoPorCondicaoDePagamento
    {
      get { return Recursos.ValorMinimoPorCondicaoDePagamento.Contains(this.plano); }
    }

    public bool CondicaoPagamentoPorCliente
    {
      get { return Recursos.CondicaoPagamentoPorCliente.Contains(this.plano); }
    }

    public bool TipoPedido
    {
      get { return Recursos.TipoPedido.Contains(this.plano); }
    }

    public bool CheckInCheckOut
    {
      get { return Recursos.CheckInCheckOut.Contains(plano); }
    }

    public bool SaldoFlex
    {
      get { return Recursos.SaldoFlex.Contains(plano); }
    }
  }
}
