/*
 * Android lifecycle ViewModel that holds a catalog controller and its view model, exposes both
 * through getters, and runs the controller's initialization at most once per successful
 * completion.
 */
using AndroidX.Lifecycle;
using Core.Pedidos.CatalogoProdutos;
using Core.Produtos;
using System.Threading.Tasks;

namespace App.Droid.Produtos
{
    public class CatalogoProdutosAndroidViewModel : ViewModel
    {
        private readonly CatalogoProdutosController _controller;
        private readonly CatalogoProdutosViewModel _catalogoProdutosViewModel;

        private bool _jaInicializou;

        public CatalogoProdutosAndroidViewModel(
            CatalogoProdutosController controller,
            CatalogoProdutosViewModel catalogoProdutosViewModel)
        {
            _controller = controller;
            _catalogoProdutosViewModel = catalogoProdutosViewModel;
        }

        public CatalogoProdutosController ObterController() => _controller;
        
        public CatalogoProdutosViewModel ObterCatalogoProdutosViewModel() => _catalogoProdutosViewModel;

        /// <summary>
        /// The flag is set only after the awaited call returns, so a failed initialization can be
        /// retried, while a second call made before the first completes runs it again.
        /// </summary>
        public async Task InicializarAsync()
        {
            if (_jaInicializou)
            {
                return;
            }
            
            await _controller.InicializarAsync(false);
            _jaInicializou = true;
        }
    }
}
