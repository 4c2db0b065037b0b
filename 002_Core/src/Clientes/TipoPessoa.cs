/*
 * Legal or natural person, with Portuguese display text in Description attributes.
 */
using System.ComponentModel;

namespace Core.Clientes
{
    public enum TipoPessoa
    {
        [Description("Pessoa Jurídica")]
        J,

        [Description("Pessoa Física")]
        F
    }
}
