/*
 * Builds a request URL that identifies the device and session. It appends the system type, app
 * version, the company's mobile guid, a timestamp and device data as query parameters, then
 * escapes the whole string.
 */
using Core.Infraestrutura.Utils;
using static Core.Infraestrutura.Utils.ApplicationEnvironment;
using System;
using System.Text;

namespace Core.Infraestrutura.Requisicoes
{
    public static class GerarIdentificacaoMobile
    {
        /// <param name="urlBase">passar antes a URL base da requisicao, dps colocar tipo=1&versao=...</param>
        public static string Executar(string urlBase)
        {
            var deviceControl = Sessao.sessao.ControlDevice;
            var sb = new StringBuilder();
            // Sends the platform enum's integer plus 2, so a value of 0 becomes 2.
            sb.Append($"{urlBase}?tipo_sistema={(int)Sessao.sessao.Plataforma + 2}");
            sb.Append($"&versao=" + DeviceContext.VersaoAplicativo);
            // UTC ticks make each generated URL different from the last.
            sb.Append($"&guid={Sessao.sessao.EmpresaLogada.GuidMobile}&_={DateTime.Now.ToUniversalTime().Ticks}");
            // If ControlDevice is null, device_id and device_tipo are sent empty.
            sb.Append($"&device_id={deviceControl?.GetDeviceID()}&device_tipo={deviceControl?.GetTipo()}");

            return Uri.EscapeUriString(sb.ToString());
        }
    }
}
