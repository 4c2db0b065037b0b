/*
 * Keeps the list of events that have already raised a notification, stored as one JSON array under
 * a single user-preference key. Every change reads the whole list, modifies it in memory and
 * writes the whole array back.
 */
using Core.Agenda;
using Core.Infraestrutura.PreferenciasDoUsuario;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace App.Droid.Agenda.Notificacoes
{
    public class NotificacaoDeEventosSharedPreferences
    {
        private const string Chave = "eventos";
        private readonly PreferenciasDoUsuarioUseCase _preferenciasDoUsuarioUseCase;

        public NotificacaoDeEventosSharedPreferences()
        {
            _preferenciasDoUsuarioUseCase = new PreferenciasDoUsuarioUseCase();
        }

        /// <summary>
        /// Appends without checking for an existing entry with the same ID, so a repeated alarm
        /// stores the event twice. The full list is returned so the caller can render every event.
        /// </summary>
        public List<Evento> SalvarEvento(Evento evento)
        {
            var eventos = ObterEventos();
            eventos.Add(evento);
            PersistirAlteracoes(eventos);
            return eventos;
        }

        public void ExcluirEvento(int eventoId)
        {
            var eventos = ObterEventos().Where(a => a.ID != eventoId).ToList();
            PersistirAlteracoes(eventos);
        }

        /// <summary>
        /// A missing or empty stored value is treated as an empty list.
        /// </summary>
        private List<Evento> ObterEventos()
        {
            var eventosJson = _preferenciasDoUsuarioUseCase.ObterString(Chave, string.Empty);
            if (string.IsNullOrEmpty(eventosJson))
            {
                return new List<Evento>();
            }
            return JsonConvert.DeserializeObject<List<Evento>>(eventosJson);
        }

        /// <summary>
        /// The key is first reset to an empty array and then overwritten with the new JSON.
        /// </summary>
        private void PersistirAlteracoes(List<Evento> eventos)
        {
            LimparPreferencias();
            _preferenciasDoUsuarioUseCase.SalvarPreferencia(Chave, JsonConvert.SerializeObject(eventos));
        }

        public void LimparPreferencias()
        {
            _preferenciasDoUsuarioUseCase.SalvarPreferencia(Chave, "[]");
        }
    }
}
