/*
 * Holds the parameters for opening the agenda list: an event id, a display context and an optional
 * initial filter. It can write them to a SerializationInfo and read them back. The filter is
 * nested in the same SerializationInfo, and its keys are exposed along with this class's keys.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Core.Agenda.UI
{
    public class ListagemAgendaParametros
    {
        public int EventoId { get; private set; }

        public ContextoDeExibicaoDaAgenda ContextoDeExibicao { get; private set; }

        public FiltroDaAgenda FiltroInicial { get; private set; }

        /// <summary>
        /// Lists every key this class and its nested filter may write, so callers can tell which
        /// entries belong to it.
        /// </summary>
        public static IEnumerable<string> ChavesDeRestauracao
        {
            get => new string[] { "EventoId", "ContextoDeExibicao", "FiltroInicial" }.Concat(FiltroDaAgenda.ChavesDeRestauracao);
        }

        public ListagemAgendaParametros(ContextoDeExibicaoDaAgenda contextoDeExibicao, FiltroDaAgenda filtroInicial = null)
        {
            ContextoDeExibicao = contextoDeExibicao;
            FiltroInicial = filtroInicial;
        }

        /// <summary>
        /// This constructor leaves FiltroInicial null, so Preservar writes no filter entries.
        /// </summary>
        public ListagemAgendaParametros(int eventoId, ContextoDeExibicaoDaAgenda contextoDeExibicao)
        {
            EventoId = eventoId;
            ContextoDeExibicao = contextoDeExibicao;
        }

        public void Preservar(SerializationInfo info)
        {
            info.AddValue("EventoId", EventoId);
            // The context is stored as its int value and cast back in Restaurar.
            info.AddValue("ContextoDeExibicao", (int)ContextoDeExibicao);

            if (FiltroInicial != null)
            {
                FiltroInicial?.Preservar(info);
                // The flag tells Restaurar to rebuild the filter. Without a filter neither the
                // flag nor the filter keys are written, and FiltroInicial stays null after
                // restoring.
                info.AddValue("FiltroInicial", true);
            }

        }

        public void Restaurar(SerializationInfo info)
        {
            var enumerator = info.GetEnumerator();
            // Only keys present in info are applied, and other properties keep their current
            // values. Entries with unknown names, such as the filter's own keys, are skipped here.
            while (enumerator.MoveNext())
            {
                var entry = enumerator.Current;

                switch (entry.Name)
                {
                    case "EventoId": EventoId = info.GetInt32(entry.Name); break;
                    case "ContextoDeExibicao": ContextoDeExibicao = (ContextoDeExibicaoDaAgenda)info.GetInt32(entry.Name); break;
                    case "FiltroInicial":
                        {
                            // The new filter reads its own keys from the same info, so their order
                            // relative to the flag does not matter.
                            FiltroInicial = new FiltroDaAgenda();
                            FiltroInicial.Restaurar(info);
                        }
                        break;
                }
            }
        }

    }
}
