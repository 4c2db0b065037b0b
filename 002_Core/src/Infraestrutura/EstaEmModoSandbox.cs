/*
 * Asks the device context whether sandbox mode is on for a fixed key. Any exception is logged and
 * the answer is treated as false.
 */
using Core.Infraestrutura.Utils;
using System;

namespace Core.Infraestrutura
{
    public static class EstaEmModoSandbox
    {
        const string ChaveModoSandbox = "ModoSandbox";

        public static bool Executar()
        {
            try
            {
                return ApplicationEnvironment.DeviceContext.EstaEmModoSandbox(ChaveModoSandbox);
            }
            catch (Exception erro)
            {
                DevLogGateway.LogarErro(erro);
            }
            return false;
        }
    }
}
