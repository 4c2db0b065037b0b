/*
 * Reads and writes a model's last change time through a separate observer.
 */
using System;

namespace Core.Infraestrutura.Utils
{
    public interface IModelObserver
    {
        DateTime ObterUltimaAlteracao(IModel model);
        void DefinirUltimaAlteracao(IModel model, DateTime ultimaAlteracao);
    }
}
