/*
 * Carries one optional start-of-interval date for filtering atendimentos.
 */
using System;

namespace Core.Clientes.Atendimentos
{
    public sealed class FiltroDeAtendimento
    {
        public FiltroDeAtendimento()
        {
        }

        public DateTime? InicioDoIntervalo { get; set; }
    }
}
