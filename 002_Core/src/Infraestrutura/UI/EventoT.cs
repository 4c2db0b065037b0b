/*
 * A once-only event that carries an argument and passes it to the handler through the base class's
 * guard.
 */
using System;

namespace Core.Infraestrutura.UI
{
    public class Evento<T> : Evento
    {
        private readonly T _argumento;

        public Evento(T argumento)
        {
            _argumento = argumento;
        }

        public T Argumento
        {
            get
            {
                return _argumento;
            }
        }

        public void Executar(Action<T> action)
        {
            Executar(() => action(_argumento));
        }

        /// <summary>
        /// Returns an event already marked as executed, so later Executar calls skip their handler.
        /// Argumento still returns valorInicialVazio.
        /// </summary>
        public static Evento<T> MakeVazioExecutado(T valorInicialVazio)
        {
            var evento = new Evento<T>(valorInicialVazio);
            evento.Executar(_ => { });
            return evento;
        }
    }
}
