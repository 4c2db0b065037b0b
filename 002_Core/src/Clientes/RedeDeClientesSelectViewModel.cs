/*
 * Select list titled "Redes disponíveis" that offers the client networks returned by the gateway.
 * Each item carries the network ID, its name and its position in the gateway's order. Both public
 * methods query the gateway again on every call.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Clientes.Redes;
using Core.Infraestrutura;

namespace Core.Clientes
{
    public class RedeDeClientesSelectViewModel : SelectViewModel
    {
        private readonly RedeDeClientesGatewaySQLite _redeDeClientesGatewaySQLite;

        public RedeDeClientesSelectViewModel()
            : base("Redes disponíveis", true)
        {
            _redeDeClientesGatewaySQLite = RedeDeClientesGatewaySQLiteFactory.Make();
        }

        public void AdicionaNoSelectViewAsRedesDisponiveis()
        {
            var redesDisponiveis = _redeDeClientesGatewaySQLite.ObterRedes();
            
            AdicionarItens(ConverterRedesParaViewModel(redesDisponiveis));
        }

        public bool ExisteRedesDisponiveis()
        {
            var redesDisponiveis = _redeDeClientesGatewaySQLite.ObterRedes();
            
            // Null or empty results both give false.
            return redesDisponiveis != null && redesDisponiveis.Any();
        }
        
        private IEnumerable<SelectItemViewModel> ConverterRedesParaViewModel(IEnumerable<RedeDeClientes> redes)
        {
            // ordem is the zero-based position, so the third network gets 2.
            return redes
                .Select((rede, ordem) => ConverterRedeParaItemViewModel(rede, ordem))
                .ToList();
        }

        private SelectItemViewModel ConverterRedeParaItemViewModel(RedeDeClientes rede, int ordem)
        {
            var descricaoComLoja = ObterTextoASerApresentado(rede);
            
            return new SelectItemViewModel(rede.ID, descricaoComLoja, ordem, false);
        }

        private static string ObterTextoASerApresentado(RedeDeClientes rede)
        {
            return rede.Nome;
        }
    }
}
