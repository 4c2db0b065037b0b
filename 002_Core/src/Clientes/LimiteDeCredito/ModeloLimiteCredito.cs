/*
 * Turns a LimiteCreditoResponse into display values for two credit sources, the company and
 * Trademaster. Each public value is computed on first read by its Obter method and kept in a
 * backing field, so later reads return the stored result. Company values fall back to "Não
 * definido" when the response has no empresa block, while the Trademaster values assume the
 * trademaster block is present.
 */
using Core.Clientes.LimiteDeCredito.Responses;
using Core.Infraestrutura.Utils;

namespace Core.Clientes.LimiteDeCredito
{
    public class ModeloLimiteCredito
    {
        readonly LimiteCreditoResponse _response;
        readonly string _nomeFantasia;

        public ModeloLimiteCredito(LimiteCreditoResponse response, string nomeFantasia)
        {
            _response = response;
            _nomeFantasia = nomeFantasia;
        }

        public string EmpresaFornecedora => _nomeFantasia;


        /// <summary>
        /// Lazy cache: the nullable field stays empty until first read, then holds the computed
        /// bool; for example, a response with an empresa block stores true and the null check is
        /// not repeated.
        /// </summary>
        bool _possuiLimiteEmpresaDefinido => _cachePossuiLimiteEmpresaDefinido ?? (_cachePossuiLimiteEmpresaDefinido = ObterPossuiLimiteEmpresaDefinido()).Value;
        bool? _cachePossuiLimiteEmpresaDefinido;

        bool ObterPossuiLimiteEmpresaDefinido() => _response.Empresa != null;

        public bool PossuiLimiteTrademasterDefinido => _possuiLimiteTrademasterDefinido ?? (_possuiLimiteTrademasterDefinido = ObterPossuiLimiteTrademasterDefinido()).Value;
        bool? _possuiLimiteTrademasterDefinido;

        bool ObterPossuiLimiteTrademasterDefinido() => _response.Trademaster != null;

        /// <summary>
        /// String caches treat null as not yet computed, so a null result, such as a missing
        /// Motivo, is recomputed on every read.
        /// </summary>
        public string LimiteDisponivelEmpresa => _limiteDisponivelEmpresa ?? (_limiteDisponivelEmpresa = ObterLimiteDisponivelEmpresa());
        string _limiteDisponivelEmpresa;

        string ObterLimiteDisponivelEmpresa()
        {
            if (!_possuiLimiteEmpresaDefinido) return "Não definido";
            return _response.Empresa.LimiteDisponivel.Monetario();
        }

        public string LimiteTotalEmpresa => _limiteTotalEmpresa ?? (_limiteTotalEmpresa = ObterLimiteTotalEmpresa());
        string _limiteTotalEmpresa;

        string ObterLimiteTotalEmpresa()
        {
            if (!_possuiLimiteEmpresaDefinido) return "Não definido";
            return _response.Empresa.LimiteTotal.Monetario();
        }

        public StatusLimiteCreditoTrademaster StatusTrademaster => _statusTrademaster ?? (_statusTrademaster = ObterStatusTrademaster()).Value;
        StatusLimiteCreditoTrademaster? _statusTrademaster;

        /// <summary>
        /// Like the other Trademaster readers this dereferences _response.Trademaster, so
        /// PossuiLimiteTrademasterDefinido must be true before reading; a missing status maps to
        /// Erro.
        /// </summary>
        StatusLimiteCreditoTrademaster ObterStatusTrademaster()
        {
            return _response.Trademaster.Status ?? StatusLimiteCreditoTrademaster.Erro;
        }

        public string LimiteDisponivelTrademaster => _limiteDisponivelTrademaster ?? (_limiteDisponivelTrademaster = ObterLimiteDisponivelTrademaster());
        string _limiteDisponivelTrademaster;

        string ObterLimiteDisponivelTrademaster()
        {
            return _response.Trademaster.LimiteDisponivel.Monetario();
        }

        public string LimiteTotalTrademaster => _limiteTotalTrademaster ?? (_limiteTotalTrademaster = ObterLimiteTotalTrademaster());
        string _limiteTotalTrademaster;

        string ObterLimiteTotalTrademaster()
        {
            return _response.Trademaster.LimiteTotal.Monetario();
        }

        public string MotivoTrademaster => _motivoTrademaster ?? (_motivoTrademaster = ObterMotivoTrademaster());
        string _motivoTrademaster;

        string ObterMotivoTrademaster()
        {
            return _response.Trademaster.Motivo;
        }
    }
}
