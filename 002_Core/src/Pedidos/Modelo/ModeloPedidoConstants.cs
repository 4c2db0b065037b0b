/*
 * Holds two static size tables: the common size codes in ascending order, and a map from each code
 * to its position written as a string.
 */
using System.Collections.Generic;

namespace Core.Pedidos.Modelo
{
    public class ModeloPedidoConstants
    {
        public static readonly string[] TamanhosComunsOrdenados = new[] { "RN", "PP", "P", "M", "G", "GG", "XG", "XGG" };

        /// <summary>
        /// Each value is the code's index in TamanhosComunsOrdenados as text, e.g. "G" sits at
        /// index 4 and maps to "4".
        /// </summary>
        public static readonly Dictionary<string, string> TamanhosOrdenadosComoString = new Dictionary<string, string>()
        {
            {"RN", "0"}, {"PP", "1"}, {"P", "2"}, {"M", "3"}, {"G", "4"}, {"GG", "5"}, {"XG", "6"}, {"XGG", "7"}
        };
    }
}
