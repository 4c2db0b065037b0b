/*
 * Names the industry plan codes and returns them as a new list in the order Bronze, Prata, Ouro;
 * Recursos lists these same letters.
 */
using System.Collections.Generic;

namespace Core.Administrativo
{
    public static class Industria
    {
        public const string Bronze = "M";
        public const string Prata = "N";
        public const string Ouro = "O";

        public static List<string> ObterPlanos()
        {
            return new List<string>
            {
                Bronze,
                Prata,
                Ouro
            };
        }
    }
}
