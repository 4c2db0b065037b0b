/*
 * Extension methods over sequences of policy view models. One disables the suggested-quantity
 * button on each policy and hands back the same sequence so calls can be chained. The other two
 * look through every rule of every policy to tell whether any rule is a discount or any rule is a
 * surcharge.
 */
using Core.Pedidos;
using Core.PoliticasComerciais.DescontosEmLote;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais {
    public static class IEnumerablePoliticaViewModel {
        public static IEnumerable<PoliticaViewModel> DesativarBotaoQuantidadeSugerivel(this IEnumerable<PoliticaViewModel> politicas) {
            foreach (PoliticaViewModel politica in politicas) {
                politica.DesativarBotaoQuantidadeSugerivel();
            }
            return politicas;
        }

        public static bool ExisteDesconto(this IEnumerable<PoliticaViewModel> politicas) => politicas.SelectMany(politica => politica.Regras).Any(regra => regra.DescontoViewModel.EhDesconto);

        public static bool ExisteAcrescimo(this IEnumerable<PoliticaViewModel> politicas) => politicas.SelectMany(politica => politica.Regras).Any(regra => regra.DescontoViewModel.EhAcrescimo);
    }
}
