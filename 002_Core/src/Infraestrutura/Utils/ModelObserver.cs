/*
 * Records a last-change time per model type, not per instance, so every model of the same runtime
 * type shares one entry. ObterUltimaAlteracao creates the entry with the current time on its first
 * query, and DefinirUltimaAlteracao overwrites it.
 */
using System;
using System.Collections.Generic;

namespace Core.Infraestrutura.Utils
{
    public class ModelObserver : IModelObserver
    {
        private Dictionary<Type, DateTime> _timestamps;

        public ModelObserver()
        {
            _timestamps = new Dictionary<Type, DateTime>();
        }

        public DateTime ObterUltimaAlteracao(IModel model)
        {
            var type = model.GetType();
            var timestamp = DateTime.Now;

            // On a miss, TryGetValue leaves timestamp at its default, so the current time is taken
            // again and stored. Later queries for that type return this stored time until
            // DefinirUltimaAlteracao replaces it.
            if (!_timestamps.TryGetValue(type, out timestamp))
                _timestamps[type] = timestamp = DateTime.Now;

            return timestamp;
        }

        public void DefinirUltimaAlteracao(IModel model, DateTime ultimaAlteracao)
        {
            _timestamps[model.GetType()] = ultimaAlteracao;
        }
    }
}
