/*
 * Raised when a profitability configuration lookup finds no row. The two constructors cover
 * lookups by ID and account, and lookups by account alone.
 */
namespace Core.Pedidos.Rentabilidade
{
    using System;

    public class ConfiguracaoRentabilidadeInexistenteException : Exception
    {
        public ConfiguracaoRentabilidadeInexistenteException(int configuracaoRentabilidadeID, int contaID) : base($"Não existe ConfiguracaoRentabilidade com ID '{configuracaoRentabilidadeID}' para EmpresaID '{contaID}'.")
        {
        }

        public ConfiguracaoRentabilidadeInexistenteException(int contaID) : base($"Não existe ConfiguracaoRentabilidade para EmpresaID '{contaID}'.")
        {
        }
    }
}
