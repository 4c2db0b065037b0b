/*
 * An attribute that pairs a model type with a property name; its Excluido field defaults to
 * "Excluido".
 */
namespace Core.Sincronizacao
{
    using System;

    public class ModelAninhado : Attribute
    {
        public Type Model { get; set; }

        public string Propriedade { get; set; }

        public string Excluido = "Excluido";
        public ModelAninhado(Type model, string propriedade)
        {
            Model = model;
            Propriedade = propriedade;
        }
    }
}
