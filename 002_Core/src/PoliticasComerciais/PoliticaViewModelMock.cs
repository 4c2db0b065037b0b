/*
 * Builds a fixed sample list of two policy view models with made-up limits, payment terms and
 * categories, so screens can be shown without real data. The numbers are held in local variables
 * and then assigned to rule fields, often to a field with a different name. A rule's values must
 * therefore be read from its initializer, not inferred from the variable names. Some rule objects
 * are shared by both policies, and the whole list is rebuilt on every call.
 */
using System.Collections.Generic;

namespace Core.PoliticasComerciais
{
    public static class PoliticaViewModelMock
    {
        public static IList<PoliticaViewModel> Mockup()
        {
            // These locals are ints and are assigned as-is to the rule properties below.
            var valorMinimo = 100;
            var valorMaximo = 400;
            var valorMaximoProduto = 700;
            var quantidadeMinimaProduto = 1;
            var quantidadeMaxima = 50;
            var quantidadeSugerivel = 120;
            var quantidadeMinimaPedido = 80;
            var quantidadeMaximaPedido = 180;
            var valorMinimoProduto = 90;
            var valorMaximoPedido = 800;
            var valorMaximoProdutoPedido = 480;
            var quantidadeSugerivelPedido = 410;
            var valorMinimoPedido = 900;
            var valorMinimoProdutoPedido = 950;

            // These terms are added, in this order, to regra5 only.
            var condicoesDePagamentoBlusa = new List<string>
            {
                "À vista ou em 124 vezedsdsdsdsd à vista à vista à vista sdsdsdddds",
                "60 dias",
                "30/60/90",
                "45/90",
                "75 dias", 
                "60/75","60/90", 
                "90 dias",
                "60/90/120", 
                "120 dias", 
                "A Vista",
                "7 dias", 
                "14 dias",
                "7/14/21",
                "28 dias",
                "14/28", 
                "30 dias",
                "R$ 2.500,00"
            };

            // Category labels, also added only to regra5.
            var representativas = new List<string>
            {
                "Blusas",
                "Calçados",
                "Sapatos",
            };

            var politicas = new List<PoliticaViewModel>();

            // Neither policy is given an id, so PoliticaId stays null for both.
            var narisPolitica = new PoliticaViewModel("Quantidade do Produto Comprado para certos clientes da região do Norte");

            var testPolitica = new PoliticaViewModel("Quantidade do Produto Teste");

            // Resulting values: QuantidadeMinima 100, QuantidadeSugerivel 100,
            // QuantidadeMaximaPedido 400 and QuantidadeMinimaPedido 700, all taken from the
            // value-named variables.
            var regra5 = new PoliticaRegraViewModel(5m)
            {
                QuantidadeMinima = valorMinimo,
                QuantidadeSugerivel = valorMinimo,
                QuantidadeMaximaPedido = valorMaximo,
                QuantidadeMinimaPedido = valorMaximoProduto,
                ApresentarBotaoNavegarAdiante = true,
            };

            // This is the only rule built from the quantity variables: minimum 1, maximum 50,
            // suggested 120, order minimum 80, order maximum 180. It and hiperMegaRegra5810 are
            // the two rules that leave ApresentarBotaoNavegarAdiante unset.
            var hiperMegaRegra5 = new PoliticaRegraViewModel(10m)
            {
                QuantidadeMinima = quantidadeMinimaProduto,
                QuantidadeMaxima = quantidadeMaxima,
                QuantidadeSugerivel = quantidadeSugerivel,
                QuantidadeMinimaPedido = quantidadeMinimaPedido,
                QuantidadeMaximaPedido = quantidadeMaximaPedido
            };

            // The value limits come from mixed variables: ValorMinimo 50, ValorMaximo 100,
            // ValorMinimoProduto 90, ValorMaximoProduto 180.
            var regra810 = new PoliticaRegraViewModel(15.75m)
            {
                ValorMinimo = quantidadeMaxima,
                ValorMaximo = valorMinimo,
                ValorMinimoProduto = valorMinimoProduto,
                ValorMaximoProduto = quantidadeMaximaPedido,
                ApresentarBotaoNavegarAdiante = true,
            };

            // Resulting values: ValorMaximo 800, ValorMaximoProduto 480, QuantidadeSugerivel 410.
            var hiperMegaRegra5810 = new PoliticaRegraViewModel(80m)
            {
                ValorMaximo = valorMaximoPedido,
                ValorMaximoProduto = valorMaximoProdutoPedido,
                QuantidadeSugerivel = quantidadeSugerivelPedido
            };

            // Resulting values: ValorMinimo 900, ValorMinimoProduto 950, QuantidadeSugerivel 100.
            var regraP = new PoliticaRegraViewModel(20m)
            {
                ValorMinimo = valorMinimoPedido,
                ValorMinimoProduto = valorMinimoProdutoPedido,
                QuantidadeSugerivel = valorMinimo,
                ApresentarBotaoNavegarAdiante = true
            };

            foreach (var condicao in condicoesDePagamentoBlusa)
            {
                regra5.CondicoesDePagamento.Add(condicao);
            }

            foreach (var representativa in representativas)
            {
                regra5.Categoria.Add(representativa);
            }

            // This list repeats many terms. Every entry, duplicates included, is added to
            // hiperMegaRegra5 one by one.
            var condicoesDePagamentoSapato = new List<string>
            {
                "60 dias",
                "30/60/90",
                "45/90",
                "75 dias", 
                "60/75","60/90", 
                "90 dias",
                "60/90/120", 
                "120 dias", 
                "A Vista",
                "7 dias", 
                "14 dias",
                "7/14/21",
                "28 dias",
                "14/28", 
                "30 dias",
                "R$ 2.500,00",
                "30/60/90",
                "45/90",
                "75 dias", 
                "60/75","60/90", 
                "90 dias",
                "60/90/120", 
                "120 dias", 
                "A Vista",
                "7 dias", 
                "14 dias",
                "7/14/21",
                "28 dias",
                "14/28", 
                "30 dias",
                "75 dias", 
                "60/75","60/90", 
                "90 dias",
                "60/90/120", 
                "120 dias", 
                "A Vista",
                "7 dias", 
                "14 dias",
            };

            foreach (var condicao in condicoesDePagamentoSapato)
            {
                hiperMegaRegra5.CondicoesDePagamento.Add(condicao);
            }

            // The order of these Add calls is the order in which the rules appear within each
            // policy.
            narisPolitica.Regras.Add(regra5);
            narisPolitica.Regras.Add(hiperMegaRegra5);
            narisPolitica.Regras.Add(regra810);
            narisPolitica.Regras.Add(hiperMegaRegra5810);
            narisPolitica.Regras.Add(regraP);
            // These same two instances also belong to narisPolitica. A change made through either
            // policy, such as DesativarBotaoQuantidadeSugerivel or the navigation-button toggles,
            // therefore shows up in both.
            testPolitica.Regras.Add(hiperMegaRegra5810);
            testPolitica.Regras.Add(regraP);

            politicas.Add(narisPolitica);

            politicas.Add(testPolitica);
            return politicas;
        }
    }
}
