/*
 * Immutable value holding an item's Codigo, Nome and list of seller discounts. The nested
 * NomeEDescontoDaPolitica pairs a policy name with a discount and is not used by the outer
 * struct's members.
 */
using System.Collections.Generic;

namespace Core.PoliticasComerciais.DescontosEmLote
{
    public struct InformacoesDoItemComRentabilidadeRuim
    {
        public string Codigo { get; }
        public string Nome { get; }

        public List<decimal> DescontosDoVendedor { get; }

        public struct NomeEDescontoDaPolitica
        {
            public string Nome { get; }
            public decimal Desconto { get; }

            public NomeEDescontoDaPolitica(string nome, decimal desconto)
            {
                Nome = nome;
                Desconto = desconto;
            }
        }

        public InformacoesDoItemComRentabilidadeRuim(string codigo, string nome, List<decimal> descontosDoVendedor)
        {
            Codigo = codigo;
            Nome = nome;
            // The list reference is stored as given, so later changes the caller makes to that
            // list show through.
            DescontosDoVendedor = descontosDoVendedor;
        }
    }
}
