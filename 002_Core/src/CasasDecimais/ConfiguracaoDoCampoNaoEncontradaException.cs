/*
 * Exception for a CamposEnum value that has no configuration; the message names the value.
 */
using System;

namespace Core.CasasDecimais
{
    public class ConfiguracaoDoCampoNaoEncontradaException : Exception
    {
        public ConfiguracaoDoCampoNaoEncontradaException(CamposEnum campo) : base($"Campo {campo} não encontrado!") { }
    }
}
