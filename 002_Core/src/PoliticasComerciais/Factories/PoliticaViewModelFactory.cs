/*
 * Turns evaluated rules into view models for display. Evaluations are grouped by policy, then
 * within a policy by rule ID, giving one PoliticaRegraViewModel per rule. Each evaluation's filter
 * data is folded into that rule's view model, walking EFiltroAvaliado and OuFiltroAvaliado trees
 * recursively and copying tag lists, quantity bounds, order-level ranges or category data by
 * filter type. The suggestion variant keeps only Sugerivel filters' data, and the batch-discount
 * variant post-processes each policy view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.PoliticasComerciais.Filtros;

namespace Core.PoliticasComerciais.Factories
{
    public static class PoliticaViewModelFactory
    {
        /// <summary>
        /// GroupBy keeps the order in which each PoliticaId first appears, and the policy is read
        /// from the first evaluation in each group. A policy is listed even when no filter passes
        /// the Sugerivel check; its rule view models then hold only the discount and the ID.
        /// </summary>
        public static IEnumerable<PoliticaViewModel> MakeFromRegrasAvaliadas(IEnumerable<RegraAvaliada> regrasAvaliadas, bool filtrosSugeriveisApenas = false)
        {
            var regrasAvaliadasAgrupadasPorPolitica = regrasAvaliadas
                .GroupBy(r => r.Regra.PoliticaId, (_, regrasAvaliadasDaPolitica) => new
                {
                    Politica = regrasAvaliadasDaPolitica.First().Regra.Politica,
                    RegrasAvaliadasDaPolitica = regrasAvaliadasDaPolitica
                });

            var politicasViewModels = new List<PoliticaViewModel>();

            foreach (var politicaEncapsuladaEmUmaStructParaGarantirAProximaInstrucao in regrasAvaliadasAgrupadasPorPolitica)
            {
                var politica = politicaEncapsuladaEmUmaStructParaGarantirAProximaInstrucao.Politica;
                var regrasAvaliadasDaPolitica = politicaEncapsuladaEmUmaStructParaGarantirAProximaInstrucao.RegrasAvaliadasDaPolitica;

                var politicaViewModel = new PoliticaViewModel(politica.Nome, politica.PoliticaId);
                politicasViewModels.Add(politicaViewModel);

                foreach (var regraViewModel in MakePoliticaRegraViewModelFromRegrasAvaliadasDaMesmaPolitica(regrasAvaliadasDaPolitica, filtrosSugeriveisApenas))
                    politicaViewModel.Regras.Add(regraViewModel);
            }

            return politicasViewModels;
        }

        public static IEnumerable<PoliticaViewModel> MakeFromRegrasAvaliadasParaSugestoes(IEnumerable<RegraAvaliada> regrasAvaliadas)
        {
            return MakeFromRegrasAvaliadas(regrasAvaliadas, filtrosSugeriveisApenas: true);
        }

        /// <summary>
        /// MakeFromRegrasAvaliadas runs at once. The two calls inside Select run only when the
        /// result is enumerated, and run again on the same view models at each further enumeration.
        /// </summary>
        public static IEnumerable<PoliticaViewModel> MakeFromRegrasAvaliadasParaDescontosEmLote(IEnumerable<RegraAvaliada> regrasAvaliadas)
        {
            return MakeFromRegrasAvaliadas(regrasAvaliadas)
                .Select(vm =>
                {
                    vm.DesativarBotaoQuantidadeSugerivel();
                    vm.RegrasApresentarBotaoNavegarAdiante();

                    return vm;
                });
        }

        private static IEnumerable<PoliticaRegraViewModel> MakePoliticaRegraViewModelFromRegrasAvaliadasDaMesmaPolitica(IEnumerable<RegraAvaliada> regrasAvaliadas, bool filtrosSugeriveisApenas)
        {
            var list = new List<PoliticaRegraViewModel>();

            // Evaluations of one rule share a group, so each rule ID yields one view model.
            foreach (var regrasAvaliadasDeUmaRegra in regrasAvaliadas.GroupBy(r => r.Regra.RegraId))
                list.Add(MakePoliticaRegraViewModelFromRegrasAvaliadasQueNaVerdadeSaoUmaUnicaRegra(regrasAvaliadasDeUmaRegra, filtrosSugeriveisApenas));

            return list;
        }

        /// <summary>
        /// Discount ceiling and ID come from the first evaluation. Every evaluation in the group
        /// then adds its filter data in turn, so tag lists accumulate entries from all of them and
        /// range fields keep the last value written.
        /// </summary>
        private static PoliticaRegraViewModel MakePoliticaRegraViewModelFromRegrasAvaliadasQueNaVerdadeSaoUmaUnicaRegra(IEnumerable<RegraAvaliada> regrasAvaliadasQueNaVerdadeSaoUmaUnicaRegra, bool filtrosSugeriveisApenas)
        {
            var primeiro = regrasAvaliadasQueNaVerdadeSaoUmaUnicaRegra.First();
            var politicaRegraViewModel = new PoliticaRegraViewModel(primeiro.Regra.DescontoMaximo, primeiro.Regra.RegraId);

            foreach (var regraAvaliada in regrasAvaliadasQueNaVerdadeSaoUmaUnicaRegra)
                politicaRegraViewModel = HidratarRegraViewModelComOsDadosDoFiltroAvaliado(politicaRegraViewModel, regraAvaliada.FiltroAvaliado, filtrosSugeriveisApenas);

            return politicaRegraViewModel;
        }

        /// <summary>
        /// Returns the same view model it receives, mutated. The recursive child calls rely on this
        /// and discard their result.
        /// </summary>
        private static PoliticaRegraViewModel HidratarRegraViewModelComOsDadosDoFiltroAvaliado(PoliticaRegraViewModel viewModel, FiltroAvaliado filtroAvaliado, bool filtrosSugeriveisApenas)
        {
            PoliticaRegraViewModel HidratarChamandoFiltroAvaliadoApresentar()
            {
                // In suggestion mode a filter not marked Sugerivel adds nothing itself, but its
                // children are still visited below.
                if (filtrosSugeriveisApenas && !filtroAvaliado.Sugerivel)
                    return viewModel;

                // The tag branches read key "nomes" from this dictionary, and the product quantity
                // branch reads "minimo", "maximo" and "quantidadeSugerivel".
                var apresentacao = filtroAvaliado.Apresentar();
                var filtro = filtroAvaliado.Filtro;

                // Matching is on the evaluated type first. Unlisted types fall to the default
                // branch, which checks the underlying filter or other evaluated types.
                switch (filtroAvaliado)
                {
                    case CondicaoDePagamentoAvaliado _:
                        AtribuirFiltroDoTipoTag(viewModel.CondicoesDePagamento, apresentacao, "nomes"); break;
                    case SegmentoDeClienteAvaliado _:
                        AtribuirFiltroDoTipoTag(viewModel.Segmento, apresentacao, "nomes"); break;
                    case PlataformaAvaliada _:
                        AtribuirFiltroDoTipoTag(viewModel.Plataformas, apresentacao, "nomes"); break;
                    case CategoriaAvaliada _:
                        AtribuirFiltroDoTipoTag(viewModel.Categoria, apresentacao, "nomes"); break;
                    case TabelaDePrecoAvaliada _:
                        AtribuirFiltroDoTipoTag(viewModel.TabelaDePreco, apresentacao, "nomes"); break;
                    case UsuarioAvaliado _:
                        AtribuirFiltroDoTipoTag(viewModel.Usuarios, apresentacao, "nomes"); break;
                    case EstadoDoClienteAvaliado _:
                        AtribuirFiltroDoTipoTag(viewModel.Estados, apresentacao, "nomes"); break;
                    case RegiaoAvaliada _:
                        AtribuirFiltroDoTipoTag(viewModel.RegiaoDoCliente, apresentacao, "nomes"); break;
                    case ProdutoAvaliado _:
                        AtribuirFiltroDoTipoTag(viewModel.Produto, apresentacao, "nomes"); break;
                    case ClienteAvaliado _:
                        AtribuirFiltroDoTipoTag(viewModel.Cliente, apresentacao, "nomes"); break;
                    case TipoDePessoaDoClienteAvaliado _:
                        AtribuirFiltroDoTipoTag(viewModel.TipoPessoaDoCliente, apresentacao, "nomes"); break;
                    default:
                        // TagDeClientes is recognised by the underlying filter, not by an
                        // evaluated type.
                        if (filtro is TagDeClientes)
                            AtribuirFiltroDoTipoTag(viewModel.TagsDeClientes, apresentacao, "nomes");
                        else if (filtroAvaliado is QuantidadeDoProdutoAvaliado)
                        {
                            // A null entry leaves the bound null. Any other value goes through
                            // Convert.ToDecimal.
                            viewModel.QuantidadeMinima = ConverterParaDecimalOuNull(apresentacao["minimo"]);
                            viewModel.QuantidadeMaxima = ConverterParaDecimalOuNull(apresentacao["maximo"]);
                            viewModel.QuantidadeSugerivel = ConverterParaDecimalOuNull(apresentacao["quantidadeSugerivel"]);

                            // A suggested quantity of zero or below means none: 0 becomes null,
                            // while 5 stays 5. A null stays null, because the lifted comparison is
                            // false.
                            if (viewModel.QuantidadeSugerivel <= 0)
                                viewModel.QuantidadeSugerivel = null;
                        }
                        else
                        {
                            // These ranges come straight from the filter's Minimo and Maximo, not
                            // from the presentation dictionary.
                            switch (filtro)
                            {
                                case QuantidadeDoPedido quantidadeDoPedido:
                                    viewModel.QuantidadeMinimaPedido = quantidadeDoPedido.Minimo;
                                    viewModel.QuantidadeMaximaPedido = quantidadeDoPedido.Maximo;
                                    break;
                                case ValorDoPedido valorDoPedido:
                                    viewModel.ValorMinimo = valorDoPedido.Minimo;
                                    viewModel.ValorMaximo = valorDoPedido.Maximo;
                                    break;
                                case ValorTotalEmProdutos valorTotalEmProdutos:
                                    viewModel.ValorMinimoProduto = valorTotalEmProdutos.Minimo;
                                    viewModel.ValorMaximoProduto = valorTotalEmProdutos.Maximo;
                                    break;
                                case QuantidadeDeProdutosDiferentes produtosDiferentes:
                                    viewModel.QtdeProdutosDiferentesMin = produtosDiferentes.Minimo;
                                    viewModel.QtdeProdutosDiferentesMax = produtosDiferentes.Maximo;
                                    break;
                                case PesoBrutoDoPedido pesoBrutoDoPedido:
                                    viewModel.PesoBrutoDoPedidoMinimo = pesoBrutoDoPedido.Minimo;
                                    viewModel.PesoBrutoDoPedidoMaximo = pesoBrutoDoPedido.Maximo;
                                    break;
                                default:
                                    // Category data comes from the evaluated filter itself. A type
                                    // matching none of these cases leaves the view model
                                    // unchanged.
                                    switch (filtroAvaliado)
                                    {
                                        case ParticipacaoDaCategoriaNaQuantidadeDoPedidoAvaliado participacaoDaCategoriaNaQuantidadeDoPedidoAvaliado:
                                            viewModel.ParticipacaoDaCategoriaNaQuantidadeDoPedidoMinimo = participacaoDaCategoriaNaQuantidadeDoPedidoAvaliado.Minimo;
                                            viewModel.ParticipacaoDaCategoriaNaQuantidadeDoPedidoMaximo = participacaoDaCategoriaNaQuantidadeDoPedidoAvaliado.Maximo;
                                            // Only this branch materialises the categories with
                                            // ToList.
                                            viewModel.ParticipacaoDaCategoriaNaQuantidadeDoPedidoCategorias = participacaoDaCategoriaNaQuantidadeDoPedidoAvaliado.Categorias.ToList();
                                            break;
                                        case ParticipacaoDaCategoriaNoValorDoPedidoAvaliado participacao:
                                            viewModel.ParticipacaoDaCategoriaNoValorDoPedidoCategorias = participacao.Categorias;
                                            viewModel.ParticipacaoDaCategoriaNoValorDoPedidoMinimo = participacao.Minimo;
                                            viewModel.ParticipacaoDaCategoriaNoValorDoPedidoMaximo = participacao.Maximo;
                                            break;
                                        case ValorTotalDaCategoriaAvaliado valorTotalDaCategoriaAvaliado:
                                            viewModel.ValorTotalDaCategoriaCategorias = valorTotalDaCategoriaAvaliado.Categorias;
                                            viewModel.ValorTotalDaCategoriaMinimo = valorTotalDaCategoriaAvaliado.Minimo;
                                            viewModel.ValorTotalDaCategoriaMaximo = valorTotalDaCategoriaAvaliado.Maximo;
                                            break;
                                        case ParticipacaoDaCategoriaNoPesoBrutoAvaliado participacaoDaCategoriaNoPesoBrutoAvaliado:
                                            viewModel.ParticipacaoDaCategoriaNoPesoBrutoDoPedidoCategorias = participacaoDaCategoriaNoPesoBrutoAvaliado.Categorias;
                                            viewModel.ParticipacaoDaCategoriaNoPesoBrutoDoPedidoMinimo = participacaoDaCategoriaNoPesoBrutoAvaliado.Minimo;
                                            viewModel.ParticipacaoDaCategoriaNoPesoBrutoDoPedidoMaximo = participacaoDaCategoriaNoPesoBrutoAvaliado.Maximo;
                                            break;
                                    }
                                    break;
                            }
                        }
                        break;
                }

                return viewModel;
            }

            // The node's own data is applied before its children's, so a child setting the same
            // field overwrites it.
            viewModel = HidratarChamandoFiltroAvaliadoApresentar();

            // Children are visited depth first, left then right, and each is checked for Sugerivel
            // on its own.
            foreach (var children in GetFiltroChildren(filtroAvaliado))
                HidratarRegraViewModelComOsDadosDoFiltroAvaliado(viewModel, children, filtrosSugeriveisApenas);

            return viewModel;
        }

        /// <summary>
        /// A value that is null or not an IEnumerable&lt;string&gt; adds nothing. Names are
        /// appended and never replaced, so repeated evaluations can add the same name twice.
        /// </summary>
        private static void AtribuirFiltroDoTipoTag(IList<string> filtro, IDictionary<string, object> apresentacao, string chave)
            => (apresentacao[chave] as IEnumerable<string> ?? new string[] { }).ToList().ForEach(f => filtro.Add(f));


        /// <summary>
        /// Null maps to null, while an int 10 becomes 10m. String input is parsed with the current
        /// culture.
        /// </summary>
        private static decimal? ConverterParaDecimalOuNull(object valor) => valor == null ? (decimal?)null : Convert.ToDecimal(valor);

        /// <summary>
        /// Only EFiltroAvaliado and OuFiltroAvaliado have children, returned left then right. Any
        /// other evaluated filter is a leaf.
        /// </summary>
        private static IEnumerable<FiltroAvaliado> GetFiltroChildren(FiltroAvaliado filtroAvaliado)
        {
            switch (filtroAvaliado)
            {
                case EFiltroAvaliado ee:
                    return new[] { ee.Esquerda, ee.Direita };
                case OuFiltroAvaliado oo:
                    return new[] { oo.Esquerda, oo.Direita };
            }

            return new FiltroAvaliado[0];
        }
    }
}
