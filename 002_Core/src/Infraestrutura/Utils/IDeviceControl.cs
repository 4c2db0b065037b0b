/*
 * Reports the device ID string, the device type and the current screen orientation.
 */
using System;
using Core.Sincronizacao;

namespace Core.Infraestrutura.Utils
{
    public interface IDeviceControl
    {
        String GetDeviceID();

        TipoAparelho GetTipo();

        TipoOrientacao GetTipoOrientacao();
    }
}
