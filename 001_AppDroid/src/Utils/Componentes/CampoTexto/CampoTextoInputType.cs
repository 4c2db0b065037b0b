/*
 * Field input kinds are numbered from one, so a default zero value matches none of them.
 */
using System;

namespace App.Droid.Utils.Componentes.CampoTexto
{
    public enum CampoTextoInputType
    {
        Cpf=1,
        Cnpj=2,
        Cep=3,
        Telefone=4,
        Email=5,
        Texto=6,
        TextoLongo=7,
        Numerico=8,
        Decimal=9,
        Monetario=10,
        Data=11
    }
}
