/*
 * Attribute that stores a Type in its settable Model property.
 */
using Core.Infraestrutura;
using System;

namespace Core.Sincronizacao
{
    public class ReferenciaModel : Attribute
    {
        public Type Model { get; set; }
        public ReferenciaModel(Type model)
        {
            this.Model = model;
        }
    }
}
