/*
 * Holds the conditions of one commercial policy rule for display. Interval conditions are stored
 * as pairs of nullable minimum and maximum bounds, and tag conditions as string lists. A discount
 * view model is built from the maximum discount given to the constructor. ObterFiltros turns every
 * condition that is set into filter view models in a fixed order: plain interval filters first,
 * then composite filters that pair a percentage or amount interval with category tags, then one
 * tag filter per non-empty list. QuantidadeFiltros counts those same conditions without building
 * them, using the same predicates, so each composite counts as one.
 */
using System.Collections.Generic;
using System.Linq;
using Core.CasasDecimais;
using Core.Infraestrutura.ValueObjects;
using static Core.PoliticasComerciais.PoliticaRegraFiltroIntervaloViewModel;

namespace Core.PoliticasComerciais
{
    /// <summary>
    /// Mutable view model that callers fill through the public setters. RegraId is the only member
    /// fixed at construction, since it has no setter.
    /// </summary>
    public class PoliticaRegraViewModel
    {
        /// <summary>
        /// Labels used as filter headers and as the keys of the FiltrosTag dictionary. These are
        /// static, non-readonly fields shared by every instance, so assigning one changes the label
        /// for all rules. The twelve tag headers are distinct, which keeps Dictionary.Add in
        /// FiltrosTag from throwing on a duplicate key.
        /// </summary>
        public static class HeaderFiltro
        {
            public static string QuantidadeDoProduto = "Quantidade do produto";
            public static string QuantidadeDoPedido = "Quantidade do pedido";
            public static string ValorTotalDoPedido = "Valor total do pedido";
            public static string ValorTotalEmProdutos = "Valor total em produtos";
            public static string Cliente = "Cliente";
            public static string TipoPessoaDoCliente = "Tipo de pessoa do cliente";
            public static string EstadoDoCliente = "Estado do cliente";
            public static string RegiaoDoCliente = "Região do cliente";
            public static string CondicaoPagamento = "Condição de pagamento";
            public static string Produto = "Produto";
            public static string Categoria = "Categoria";
            public static string Segmento = "Segmento do cliente";
            public static string TabelaDePreco = "Tabela de preço";
            public static string Plataforma = "Plataforma";
            public static string Usuario = "Usuário";
            public static string QuantidadeDeProdutosDiferentes = "Qtde. de produtos diferentes";
            public static string TagsDeCliente = "Tags de clientes";
            public static string PesoBrutoDoPedido = "Peso bruto do pedido";
            public static string ParticipacaoDaCategoriaNoValorDoPedido = "Participação da categoria no valor do pedido";
            /// <summary>
            /// This label and the next are the two halves of the quantity-participation composite:
            /// this one heads the interval child and the next heads its category tag child.
            /// </summary>
            public static string ParticipacaoDaCategoriaNaQuantidadeDoPedido1 = "Participação em quantidade";
            /// <summary>
            /// Same text as NasCategorias, but used only by the quantity-participation composite.
            /// The other three composites use NasCategorias.
            /// </summary>
            public static string ParticipacaoDaCategoriaNaQuantidadeDoPedido2 = "nas Categorias";
            /// <summary>
            /// Suffix handed to the interval child of the quantity-participation composite. The
            /// weight composite passes no suffix at all.
            /// </summary>
            public static string ParticipacaoDaCategoriaSufixo = "do pedido";
            public static string NasCategorias = "nas Categorias";
            /// <summary>
            /// Suffix used only by the value-participation composite's interval child.
            /// </summary>
            public static string ParticipacaoDaCategoriaNoValorDoPedidoSufixo = "no pedido";
            public static string ValorTotalDaCategoria = "Valor total da categoria";
            public static string ParticipacaoDaCategoriaNoPesoBrutoDoPedido = "Participação em quilo da categoria";
        }

        /// <summary>
        /// Categories for the quantity-participation composite. It starts as an empty list and is
        /// passed to the tag child as is, not through ToList like the other three category
        /// collections.
        /// </summary>
        public IList<string> ParticipacaoDaCategoriaNaQuantidadeDoPedidoCategorias { get; set; } = new List<string>();
        /// <summary>
        /// Each of these twelve lists becomes one tag filter when non-empty and is skipped when
        /// empty. They are read with Any, so callers must keep them non-null even though the
        /// setters accept null.
        /// </summary>
        public IList<string> Cliente { get; set; } = new List<string>();
        public IList<string> TipoPessoaDoCliente { get; set; } = new List<string>();
        public IList<string> Estados { get; set; } = new List<string>();
        public IList<string> RegiaoDoCliente { get; set; } = new List<string>();
        public IList<string> CondicoesDePagamento { get; set; } = new List<string>();
        public IList<string> Produto { get; set; } = new List<string>();
        public IList<string> Categoria { get; set; } = new List<string>();
        public IList<string> Segmento { get; set; } = new List<string>();
        public IList<string> TabelaDePreco { get; set; } = new List<string>();
        public IList<string> Plataformas { get; set; } = new List<string>();
        public IList<string> Usuarios { get; set; } = new List<string>();
        public IList<string> TagsDeClientes { get; set; } = new List<string>();

        /// <summary>
        /// The regraId argument is optional and defaults to null. descontoMaximo only feeds the
        /// DescontoViewModel and does not constrain any bound held here.
        /// </summary>
        public PoliticaRegraViewModel(decimal descontoMaximo, int? regraId = null)
        {
            RegraId = regraId;
            DescontoViewModel = new DescontoViewModel(descontoMaximo);
        }
        public DescontoViewModel DescontoViewModel { get; set; }
        public int? RegraId { get; }
        /// <summary>
        /// Each Minima/Maxima or Min/Max pair below forms one interval condition. Setting either
        /// bound of a pair is enough for that condition to be shown and counted.
        /// </summary>
        public decimal? QuantidadeMinima { get; set; }
        public decimal? QuantidadeMaxima { get; set; }
        /// <summary>
        /// Not a filter. It only feeds QuantidadeSugerivelFormatado and is never counted by
        /// QuantidadeFiltros.
        /// </summary>
        public decimal? QuantidadeSugerivel { get; set; }
        public decimal? QuantidadeMinimaPedido { get; set; }
        public decimal? QuantidadeMaximaPedido { get; set; }
        public decimal? ValorMinimo { get; set; }
        public decimal? ValorMaximo { get; set; }
        public decimal? ValorMinimoProduto { get; set; }
        public decimal? ValorMaximoProduto { get; set; }
        public decimal? QtdeProdutosDiferentesMin { get; set; }
        public decimal? QtdeProdutosDiferentesMax { get; set; }
        public decimal? PesoBrutoDoPedidoMinimo { get; set; }
        public decimal? PesoBrutoDoPedidoMaximo { get; set; }
        public decimal? ParticipacaoDaCategoriaNaQuantidadeDoPedidoMinimo { get; set; }
        public decimal? ParticipacaoDaCategoriaNaQuantidadeDoPedidoMaximo { get; set; }
        public decimal? ParticipacaoDaCategoriaNoValorDoPedidoMinimo { get; set; }
        public decimal? ParticipacaoDaCategoriaNoValorDoPedidoMaximo { get; set; }
        public decimal? ValorTotalDaCategoriaMinimo { get; set; }
        public decimal? ValorTotalDaCategoriaMaximo { get; set; }
        public decimal? ParticipacaoDaCategoriaNoPesoBrutoDoPedidoMinimo { get; set; }
        public decimal? ParticipacaoDaCategoriaNoPesoBrutoDoPedidoMaximo { get; set; }
        /// <summary>
        /// These three category collections have no initializer and are null until assigned. If the
        /// matching minimum or maximum is set, they must be assigned before ObterFiltros, because
        /// their ToList call would throw on null.
        /// </summary>
        public IEnumerable<string> ParticipacaoDaCategoriaNoValorDoPedidoCategorias { get; set; }
        public IEnumerable<string> ValorTotalDaCategoriaCategorias { get; set; }
        public IEnumerable<string> ParticipacaoDaCategoriaNoPesoBrutoDoPedidoCategorias { get; set; }
        public bool ApresentarBotaoNavegarAdiante { get; set; }

        /// <summary>
        /// Rebuilt on every read from the current QuantidadeSugerivel, so it reflects
        /// DesativarBotaoQuantidadeSugerivel as soon as that runs.
        /// </summary>
        public string QuantidadeSugerivelFormatado => $"Alterar quantidade para {CamposDoItemDoPedido.Quantidade.Apresentar(QuantidadeSugerivel)}";

        /// <summary>
        /// Clears the suggested quantity and returns the same instance, so callers can chain it
        /// while building the model.
        /// </summary>
        public PoliticaRegraViewModel DesativarBotaoQuantidadeSugerivel()
        {
            QuantidadeSugerivel = null;
            return this;
        }

        /// <summary>
        /// Builds a new dictionary on each call that maps a header to a ToList copy of each
        /// non-empty tag list. Adding to a returned list therefore leaves the model unchanged. For
        /// example, Cliente = ["X"] and Estados = ["Y", "Z"] give two entries, keyed "Cliente" and
        /// "Estado do cliente", and the other ten lists add nothing.
        /// </summary>
        public Dictionary<string, List<string>> FiltrosTag()
        {
            var filtros = new Dictionary<string, List<string>>();
            if (Cliente.Any()) filtros.Add(HeaderFiltro.Cliente, Cliente.ToList());
            if (TipoPessoaDoCliente.Any()) filtros.Add(HeaderFiltro.TipoPessoaDoCliente, TipoPessoaDoCliente.ToList());
            if (RegiaoDoCliente.Any()) filtros.Add(HeaderFiltro.RegiaoDoCliente, RegiaoDoCliente.ToList());
            if (CondicoesDePagamento.Any()) filtros.Add(HeaderFiltro.CondicaoPagamento, CondicoesDePagamento.ToList());
            if (Produto.Any()) filtros.Add(HeaderFiltro.Produto, Produto.ToList());
            if (Categoria.Any()) filtros.Add(HeaderFiltro.Categoria, Categoria.ToList());
            if (Segmento.Any()) filtros.Add(HeaderFiltro.Segmento, Segmento.ToList());
            if (TabelaDePreco.Any()) filtros.Add(HeaderFiltro.TabelaDePreco, TabelaDePreco.ToList());
            if (Plataformas.Any()) filtros.Add(HeaderFiltro.Plataforma, Plataformas.ToList());
            if (Usuarios.Any()) filtros.Add(HeaderFiltro.Usuario, Usuarios.ToList());
            if (Estados.Any()) filtros.Add(HeaderFiltro.EstadoDoCliente, Estados.ToList());
            if (TagsDeClientes.Any()) filtros.Add(HeaderFiltro.TagsDeCliente, TagsDeClientes.ToList());

            return filtros;
        }

        /// <summary>
        /// Number of filters ObterFiltros would return, without building them. For example,
        /// QuantidadeMinima = 5, ValorMaximo = 100 and Categoria = ["Y"] give 2 interval conditions
        /// plus 1 tag list, which is 3.
        /// </summary>
        public int QuantidadeFiltros()
        {
            return ObterQuantidadeDeFiltrosDoTipoIntervalo() + ObterQuantidadeDeFiltrosDoTipoTag();
        }

        /// <summary>
        /// Checks the same twelve lists as FiltrosTag. A new tag list has to be added to both
        /// places, or the count and the built filters drift apart.
        /// </summary>
        private int ObterQuantidadeDeFiltrosDoTipoTag()
        {
            var quantidade = 0;
            if (Cliente.Any()) quantidade++;
            if (TipoPessoaDoCliente.Any()) quantidade++;
            if (RegiaoDoCliente.Any()) quantidade++;
            if (CondicoesDePagamento.Any()) quantidade++;
            if (Produto.Any()) quantidade++;
            if (Categoria.Any()) quantidade++;
            if (Segmento.Any()) quantidade++;
            if (TabelaDePreco.Any()) quantidade++;
            if (Plataformas.Any()) quantidade++;
            if (Usuarios.Any()) quantidade++;
            if (Estados.Any()) quantidade++;
            if (TagsDeClientes.Any()) quantidade++;

            return quantidade;
        }
        /// <summary>
        /// One per interval condition, ten in all, including the four category composites. Category
        /// lists alone do not count: a composite with categories but no bounds is neither counted
        /// nor built. The quantity-participation check uses the negated EstaVazio helper, which
        /// means the same as "has a minimum or a maximum".
        /// </summary>
        private int ObterQuantidadeDeFiltrosDoTipoIntervalo()
        {
            var quantidade = 0;
            if (PoliticaDeQuantidadeDoProdutoTemValorMinimoOuMaximo())
                quantidade++;
            if (PoliticaDeQuantidadeDoPedidoTemValorMinimoOuMaximo())
                quantidade++;
            if (PoliticaDeValorTotalDoPedidoTemValorMinimoOuMaximo())
                quantidade++;
            if (PoliticaDeValorTotalEmProdutosTemValorMinimoOuMaximo())
                quantidade++;
            if (PoliticaDePesoBrutoDoPedidoTemValorMinimoOuMaximo())
                quantidade++;
            if (PoliticaDeQuantidadeDeProdutosDiferentesTemValorMinimoOuMaximo())
                quantidade++;
            if (PoliticaDeParticipacaoDaCategoriaNoValorDoPedidoTemValorMinimoOuMaximo())
                quantidade++;
            if (PoliticaDeValorTotalDaCategoriaTemValorMinimoOuMaximo())
                quantidade++;
            if (!FiltroParticipacaoDaCategoriaNaQuantidadeDoPedidoEstaVazio())
                quantidade++;
            if (PoliticaDeParticipacaoDaCategoriaNoPesoBrutoTemValorMinimoOuMaximo())
                quantidade++;
            return quantidade;
        }

        /// <summary>
        /// Each predicate from here down is true when at least one bound of its pair has a value. A
        /// zero bound counts too, since HasValue does not look at the value.
        /// </summary>
        private bool PoliticaDeQuantidadeDeProdutosDiferentesTemValorMinimoOuMaximo()
        {
            return QtdeProdutosDiferentesMin.HasValue || QtdeProdutosDiferentesMax.HasValue;
        }

        private bool PoliticaDePesoBrutoDoPedidoTemValorMinimoOuMaximo()
        {
            return PesoBrutoDoPedidoMinimo.HasValue || PesoBrutoDoPedidoMaximo.HasValue;
        }

        private bool PoliticaDeValorTotalEmProdutosTemValorMinimoOuMaximo()
        {
            return ValorMinimoProduto.HasValue || ValorMaximoProduto.HasValue;
        }

        private bool PoliticaDeValorTotalDoPedidoTemValorMinimoOuMaximo()
        {
            return ValorMinimo.HasValue || ValorMaximo.HasValue;
        }

        private bool PoliticaDeQuantidadeDoPedidoTemValorMinimoOuMaximo()
        {
            return QuantidadeMinimaPedido.HasValue || QuantidadeMaximaPedido.HasValue;
        }

        private bool PoliticaDeQuantidadeDoProdutoTemValorMinimoOuMaximo()
        {
            return QuantidadeMinima.HasValue || QuantidadeMaxima.HasValue;
        }

        private bool PoliticaDeValorTotalDaCategoriaTemValorMinimoOuMaximo()
        {
            return ValorTotalDaCategoriaMinimo.HasValue || ValorTotalDaCategoriaMaximo.HasValue;
        }

        private bool PoliticaDeParticipacaoDaCategoriaNoValorDoPedidoTemValorMinimoOuMaximo()
        {
            return ParticipacaoDaCategoriaNoValorDoPedidoMinimo.HasValue ||
                   ParticipacaoDaCategoriaNoValorDoPedidoMaximo.HasValue;
        }

        private bool PoliticaDeParticipacaoDaCategoriaNoPesoBrutoTemValorMinimoOuMaximo()
        {
            return ParticipacaoDaCategoriaNoPesoBrutoDoPedidoMinimo.HasValue ||
                   ParticipacaoDaCategoriaNoPesoBrutoDoPedidoMaximo.HasValue;
        }

        /// <summary>
        /// Returns a new list on each call, in a fixed order: the six plain intervals, then the
        /// four composites, then the tag filters. Each Adicionar helper checks its own condition
        /// and adds nothing when its bounds are unset.
        /// </summary>
        public IEnumerable<IPoliticaRegraFiltroViewModel> ObterFiltros()
        {
            var filtros = new List<IPoliticaRegraFiltroViewModel>();
            AdicionarFiltroDeQuantidadeDoProduto(filtros);
            AdicionarFiltroDeQuantidadeDoPedido(filtros);
            AdicionarFiltroDeValorTotalEmProdutos(filtros);
            AdicionarFiltroDeValorTotalDoPedido(filtros);
            AdicionarFiltroDeQuantidadeDeProdutosDiferentes(filtros);
            AdicionarFiltroDePesoBrutoDoPedido(filtros);
            AdicionarFiltroDeValorTotalDaCategoria(filtros);
            AdicionarFiltroDeParticipacaoDaCategoriaNaQuantidadeDoPedido(filtros);
            AdicionarFiltroDeParticipacaoDaCategoriaNoValorDoPedido(filtros);
            AdicionarFiltroDeParticipacaoDaCategoriaNoPesoBrutoDoPedido(filtros);
            AdicionarFiltrosDeTags(filtros);
            return filtros;
        }

        /// <summary>
        /// Takes ICollection where the other helpers take List. It adds one tag filter per
        /// FiltrosTag entry, using the entry's header as the filter title.
        /// </summary>
        private void AdicionarFiltrosDeTags(ICollection<IPoliticaRegraFiltroViewModel> filtros)
        {
            foreach (var filtroTag in FiltrosTag())
            {
                filtros.Add(new PoliticaRegraFiltroTagsViewModel(filtroTag.Key, filtroTag.Value));
            }
        }

        /// <summary>
        /// The only formatter that replaces a null bound with 0 before formatting, through
        /// Peso.Make. The other formatters pass the nullable value on as is.
        /// </summary>
        private void AdicionarFiltroDePesoBrutoDoPedido(List<IPoliticaRegraFiltroViewModel> filtros)
        {
            if(!PoliticaDePesoBrutoDoPedidoTemValorMinimoOuMaximo())
                return;
            filtros.Add(new PoliticaRegraFiltroIntervaloViewModel(
                HeaderFiltro.PesoBrutoDoPedido, 
                valor => Peso.Make(valor ?? 0).ToString(),
                PesoBrutoDoPedidoMinimo,
                PesoBrutoDoPedidoMaximo
            ));
        }

        /// <summary>
        /// Counts of distinct products use the item quantity formatter, the same one used for
        /// product and order quantities.
        /// </summary>
        private void AdicionarFiltroDeQuantidadeDeProdutosDiferentes(List<IPoliticaRegraFiltroViewModel> filtros)
        {
            if(!PoliticaDeQuantidadeDeProdutosDiferentesTemValorMinimoOuMaximo())
                return;
            filtros.Add(new PoliticaRegraFiltroIntervaloViewModel(
                HeaderFiltro.QuantidadeDeProdutosDiferentes, 
                valor => CamposDoItemDoPedido.Quantidade.Apresentar(valor),
                QtdeProdutosDiferentesMin,
                QtdeProdutosDiferentesMax
            ));
        }

        /// <summary>
        /// The order total and the products total use different CamposDoPedido fields for
        /// formatting, but both use ApresentarComMoeda with the same second argument.
        /// </summary>
        private void AdicionarFiltroDeValorTotalDoPedido(List<IPoliticaRegraFiltroViewModel> filtros)
        {
            if(!PoliticaDeValorTotalDoPedidoTemValorMinimoOuMaximo()) 
                return;
            filtros.Add(new PoliticaRegraFiltroIntervaloViewModel(
                HeaderFiltro.ValorTotalDoPedido, valor => CamposDoPedido.TotalDoPedido.ApresentarComMoeda(valor ,"0"),
                ValorMinimo,
                ValorMaximo
            ));
        }

        private void AdicionarFiltroDeValorTotalEmProdutos(List<IPoliticaRegraFiltroViewModel> filtros)
        {
            if(!PoliticaDeValorTotalEmProdutosTemValorMinimoOuMaximo()) 
                return;
            filtros.Add(new PoliticaRegraFiltroIntervaloViewModel(
                HeaderFiltro.ValorTotalEmProdutos, valor => CamposDoPedido.TotalDoPedidoEmProdutos.ApresentarComMoeda(valor ,"0"),
                ValorMinimoProduto,
                ValorMaximoProduto
            ));
        }

        /// <summary>
        /// Order quantity bounds are formatted with the item-level quantity formatter, like product
        /// quantity.
        /// </summary>
        private void AdicionarFiltroDeQuantidadeDoPedido(List<IPoliticaRegraFiltroViewModel> filtros)
        {
            if(!PoliticaDeQuantidadeDoPedidoTemValorMinimoOuMaximo()) 
                return;
            filtros.Add(new PoliticaRegraFiltroIntervaloViewModel(
                HeaderFiltro.QuantidadeDoPedido, valor => CamposDoItemDoPedido.Quantidade.Apresentar(valor),
                QuantidadeMinimaPedido,
                QuantidadeMaximaPedido
            ));
        }

        /// <summary>
        /// Comes first in ObterFiltros, so when its bounds are set it is the first filter returned.
        /// </summary>
        private void AdicionarFiltroDeQuantidadeDoProduto(List<IPoliticaRegraFiltroViewModel> filtros)
        {
            if(!PoliticaDeQuantidadeDoProdutoTemValorMinimoOuMaximo()) 
                return;
            filtros.Add(new PoliticaRegraFiltroIntervaloViewModel(
                HeaderFiltro.QuantidadeDoProduto, valor => CamposDoItemDoPedido.Quantidade.Apresentar(valor),
                QuantidadeMinima,
                QuantidadeMaxima
            ));
        }

        /// <summary>
        /// The composite holds two children in order: the percentage interval and the categories as
        /// tags. Unlike the value and quantity composites, this interval gets no suffix. ToList
        /// takes a snapshot of the categories at build time.
        /// </summary>
        private void AdicionarFiltroDeParticipacaoDaCategoriaNoPesoBrutoDoPedido(List<IPoliticaRegraFiltroViewModel> filtros)
        {
            if (!PoliticaDeParticipacaoDaCategoriaNoPesoBrutoTemValorMinimoOuMaximo())
                return;
            var filtroComposto = new PoliticaRegraFiltroComposto();
            filtroComposto.Filtros.Add(
                new PoliticaRegraFiltroIntervaloViewModel(
                    HeaderFiltro.ParticipacaoDaCategoriaNoPesoBrutoDoPedido,
                    valor => CasasDecimais.ApresentarPorcentagemComSimbolo.Executar(valor),
                    ParticipacaoDaCategoriaNoPesoBrutoDoPedidoMinimo,
                    ParticipacaoDaCategoriaNoPesoBrutoDoPedidoMaximo));

            filtroComposto.Filtros.Add(
                new PoliticaRegraFiltroTagsViewModel(HeaderFiltro.NasCategorias,
                    ParticipacaoDaCategoriaNoPesoBrutoDoPedidoCategorias.ToList()
                )
            );
            filtros.Add(filtroComposto);
        }

        /// <summary>
        /// Category totals are formatted with the order-total currency formatter. An empty category
        /// collection still yields an empty tag child rather than skipping the composite, because
        /// only the bounds are checked.
        /// </summary>
        private void AdicionarFiltroDeValorTotalDaCategoria(List<IPoliticaRegraFiltroViewModel> filtros)
        {
            if (!PoliticaDeValorTotalDaCategoriaTemValorMinimoOuMaximo())
                return;
            var filtroComposto = new PoliticaRegraFiltroComposto();
            filtroComposto.Filtros.Add(
                new PoliticaRegraFiltroIntervaloViewModel(
                    HeaderFiltro.ValorTotalDaCategoria,
                    valor => CamposDoPedido.TotalDoPedido.ApresentarComMoeda(valor ,"0"),
                    ValorTotalDaCategoriaMinimo,
                    ValorTotalDaCategoriaMaximo));

            filtroComposto.Filtros.Add(
                new PoliticaRegraFiltroTagsViewModel(HeaderFiltro.NasCategorias,
                    ValorTotalDaCategoriaCategorias.ToList()
                )
            );
            filtros.Add(filtroComposto);
        }

        /// <summary>
        /// Same shape as the weight composite, but the interval carries the "no pedido" suffix.
        /// </summary>
        private void AdicionarFiltroDeParticipacaoDaCategoriaNoValorDoPedido(List<IPoliticaRegraFiltroViewModel> filtros)
        {
            if (!PoliticaDeParticipacaoDaCategoriaNoValorDoPedidoTemValorMinimoOuMaximo())
                return;
            var filtroComposto = new PoliticaRegraFiltroComposto();
            filtroComposto.Filtros.Add(
                new PoliticaRegraFiltroIntervaloViewModel(
                    HeaderFiltro.ParticipacaoDaCategoriaNoValorDoPedido,
                    valor => CasasDecimais.ApresentarPorcentagemComSimbolo.Executar(valor),
                    ParticipacaoDaCategoriaNoValorDoPedidoMinimo,
                    ParticipacaoDaCategoriaNoValorDoPedidoMaximo, 
                    HeaderFiltro.ParticipacaoDaCategoriaNoValorDoPedidoSufixo));

            filtroComposto.Filtros.Add(
                new PoliticaRegraFiltroTagsViewModel(HeaderFiltro.NasCategorias,
                    ParticipacaoDaCategoriaNoValorDoPedidoCategorias.ToList()
                    )
                );

            filtros.Add(filtroComposto); 
        }

        /// <summary>
        /// The guard uses EstaVazio rather than a TemValorMinimoOuMaximo predicate, with the same
        /// effect. The tag child receives the IList property itself instead of a ToList copy, and
        /// its header is ParticipacaoDaCategoriaNaQuantidadeDoPedido2 instead of NasCategorias.
        /// </summary>
        private void AdicionarFiltroDeParticipacaoDaCategoriaNaQuantidadeDoPedido(List<IPoliticaRegraFiltroViewModel> filtros)
        {
            if(FiltroParticipacaoDaCategoriaNaQuantidadeDoPedidoEstaVazio()) return;
            PoliticaRegraFiltroComposto filtroComposto = new PoliticaRegraFiltroComposto();
            filtroComposto.Filtros.Add(
                new PoliticaRegraFiltroIntervaloViewModel(
                    HeaderFiltro.ParticipacaoDaCategoriaNaQuantidadeDoPedido1,
                    valor => CasasDecimais.ApresentarPorcentagemComSimbolo.Executar(valor),
                    ParticipacaoDaCategoriaNaQuantidadeDoPedidoMinimo,
                    ParticipacaoDaCategoriaNaQuantidadeDoPedidoMaximo, 
                    HeaderFiltro.ParticipacaoDaCategoriaSufixo));
            filtroComposto.Filtros.Add(
                new PoliticaRegraFiltroTagsViewModel(HeaderFiltro.ParticipacaoDaCategoriaNaQuantidadeDoPedido2,
                    ParticipacaoDaCategoriaNaQuantidadeDoPedidoCategorias)
                );
            filtros.Add(filtroComposto);
        }

        /// <summary>
        /// True only when neither the minimum nor the maximum is set. For example, minimum null and
        /// maximum 30 gives false, so the composite is built and counted.
        /// </summary>
        private bool FiltroParticipacaoDaCategoriaNaQuantidadeDoPedidoEstaVazio()
        {
            return !ParticipacaoDaCategoriaNaQuantidadeDoPedidoMinimo.HasValue &&
                   !ParticipacaoDaCategoriaNaQuantidadeDoPedidoMaximo.HasValue;
        }
    }
}
