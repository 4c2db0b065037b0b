/*
 * Raised by TipoRentabilidadeDescricao when a type value matches none of its three known cases.
 */
using System;

namespace Core.Pedidos.Rentabilidade
{
    public class TipoInexistenteDeConfiguracaoDeRentabilidadeException : Exception
    {
        public TipoInexistenteDeConfiguracaoDeRentabilidadeException() : base("Tipo de configuração de rentabilidade inexistente") { }
    }
}
