/*
 * Maps each feature to the plan codes that include it, using the letters named in Industria and
 * Representante; PermissaoEntity reads all of these lists except Titulos and LimitesDeCredito.
 */
using System.Collections.Generic;

namespace Core.Administrativo
{
  public static class Recursos
  {
    /// <summary>
    /// Only Representante codes appear here; Representante.Basico ("D") appears in none of these
    /// lists.
    /// </summary>
    public static readonly List<string> RepresentadaPorCliente = new List<string>
    {
      "E", 
      "F",
      "H"
    };

    /// <summary>
    /// Holds every Industria plan plus the Representante codes "F" and "H".
    /// </summary>
    public static readonly List<string> CategoriaPorCliente = new List<string>
    {
      "F", 
      "H",
      "M",
      "N", 
      "O" 
    };

    public static readonly List<string> ValorMinimoPorCondicaoDePagamento = new List<string>
    {
      "O", 
      "N",
      "E",
      "F",
      "H"
    };

    public static readonly List<string> CondicaoPagamentoPorCliente = new List<string>
    {
      "O", 
      "N",
      "E",
      "F",
      "H"
    };

    public static readonly List<string> TipoPedido = new List<string>
    {
      "O", 
      "N",
      "E",
      "F",
      "H"
    };

    /// <summary>
    /// Only the top plan of each group, Industria.Ouro and Representante.Corporativo.
    /// </summary>
    public static readonly List<string> CheckInCheckOut = new List<string>
    {
      "O",  
      "H"
    };

    public static readonly List<string> SaldoFlex = new List<string>
    {
      "O",
      "H"
    };

    /// <summary>
    /// Titulos and LimitesDeCredito both hold exactly the three Industria codes.
    /// </summary>
    public static readonly List<string> Titulos = new List<string>
    {
      "O",
      "N",
      "M"
    };

    public static readonly List<string> LimitesDeCredito = new List<string>
    {
      "O",
      "N",
      "M"
    };
  }
}
