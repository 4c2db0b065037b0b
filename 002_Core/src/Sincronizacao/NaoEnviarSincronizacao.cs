/*
 * Marker attribute with no data; the contract resolver skips properties that carry it.
 */
using System;

namespace Core.Sincronizacao
{
    public class NaoEnviarSincronizacao : Attribute
    {
        public NaoEnviarSincronizacao()
        {
        }
    }
}
