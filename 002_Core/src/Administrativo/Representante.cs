/*
 * Names the representative plan codes and returns them as a list in the order they are declared.
 */
using System.Collections.Generic;

namespace Core.Administrativo
{
  public static class Representante
  {
    public const string Basico = "D";
    public const string Intermediario = "E";
    public const string Avancado = "F";
    public const string Corporativo = "H";

    /// <summary>
    /// Builds a new list on each call, so changing the returned list does not affect later calls.
    /// </summary>
    public static List<string> ObterPlanos()
    {
      return new List<string>
      {
        Basico,
        Intermediario,
        Avancado,
        Corporativo
      };
    }
  }
}
