/*
 * Holds overdue and realized flags for event filtering. Each fluent method copies the current
 * values through the copy constructor and changes one flag on the copy, so the instance it was
 * called on stays unchanged.
 */
namespace Core.Agenda.Gateways
{
    public sealed class FiltroDeEvento
    {
        public bool? Atrasados { get; private set; }
        public bool? Realizados { get; private set; }

        public FiltroDeEvento()
        {
        }

        public FiltroDeEvento(FiltroDeEvento clonado)
        {
            Atrasados = clonado.Atrasados;
            Realizados = clonado.Realizados;
        }

        public FiltroDeEvento NaoRealizados() => new FiltroDeEvento(this) { Realizados = false };

        public FiltroDeEvento SomenteAtrasados() => new FiltroDeEvento(this) { Atrasados = true };

        public FiltroDeEvento SomenteFuturos() => new FiltroDeEvento(this) { Atrasados = false };

        /// <summary>
        /// Setting the flag to null puts no overdue-or-future restriction on the copy.
        /// </summary>
        public FiltroDeEvento AtrasadosEFuturos() => new FiltroDeEvento(this) { Atrasados = null };
    }
}
