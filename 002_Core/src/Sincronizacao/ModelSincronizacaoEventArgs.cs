/*
 * Carries the ModelSincronizacao for progress events. The implicit conversion lets
 * GerenciadorDoProgresso pass a model straight to the event.
 */
namespace Core.Sincronizacao
{
    using System;

    public class ModelSincronizacaoEventArgs : EventArgs
    {
        public ModelSincronizacaoEventArgs(ModelSincronizacao model)
        {
            Model = model;
        }

        public ModelSincronizacao Model { get; }

        public static implicit operator ModelSincronizacaoEventArgs(ModelSincronizacao model)
        {
            return new ModelSincronizacaoEventArgs(model);
        }
    }
}
