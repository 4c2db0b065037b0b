/*
 * Signature for an async location fetch that can be cancelled through a token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Core.Infraestrutura.Geolocalizacao
{
    public delegate Task<Localizacao> ObterLocalizacaoAsyncDelegate(CancellationToken token);
}
