/*
 * Creates the customer-state filter from parsed abbreviations and wires in Formatacao.NomeEstado
 * as the abbreviation-to-name lookup.
 */
using System.Collections.Generic;
using Core.Infraestrutura.Utils;

namespace Core.PoliticasComerciais.Filtros
{
    public class EstadoDoClienteFactory
    {
        public static EstadoDoCliente Make(HashSet<string> siglas) =>
            new EstadoDoCliente(siglas, Formatacao.NomeEstado);
    }
}
