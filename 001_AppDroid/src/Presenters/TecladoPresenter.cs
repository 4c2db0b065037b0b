/*
 * Detects the soft keyboard opening and closing by watching global layout passes of a view and
 * raising AoAbrir or AoFechar. The constructor registers a nested listener on the view's tree
 * observer. On each pass, the listener measures the window's visible height, compares it with the
 * height from the previous pass, and calls back into the presenter's Invoke methods. A height
 * change counts only when it exceeds AlturaMinimaPadraoDoTeclado, so small resizes raise no event.
 */
using Android.Graphics;
using Android.Views;
using Core.Infraestrutura;
using System;

namespace App.Droid.Presenters
{
    public class TecladoPresenter : ITecladoPresenter
    {
        public event TecladoEventHandler AoAbrir;
        public event TecladoEventHandler AoFechar;
        public View View { get; private set; }
        /// <summary>
        /// The height change, in the same pixel units as the visible frame, that a resize must
        /// exceed to count as the keyboard. It defaults to 150 and cannot be set from outside.
        /// </summary>
        public int AlturaMinimaPadraoDoTeclado { get; private set; } = 150;

        public TecladoPresenter(View view)
        {
            View = view;
            View.ViewTreeObserver.AddOnGlobalLayoutListener(new TecladoGlobalLayoutListener(this));
        }

        public void InvokeAoAbrir()
        {
            // The null-conditional invoke means a layout change with no subscribers does nothing.
            AoAbrir?.Invoke(this, EventArgs.Empty);
        }

        public void InvokeAoFechar()
        {
            AoFechar?.Invoke(this, EventArgs.Empty);
        }

        private class TecladoGlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
        {
            private TecladoPresenter _tecladoService;
            private Rect _telaVisivel = new Rect();
            /// <summary>
            /// Zero means no pass has been measured yet, so the first pass only records a height
            /// and raises nothing.
            /// </summary>
            private int _tamanhoDaUltimaTelaVisivel;

            public TecladoGlobalLayoutListener(TecladoPresenter tecladoService)
            {
                _tecladoService = tecladoService;
            }

            public void OnGlobalLayout()
            {
                _tecladoService.View.GetWindowVisibleDisplayFrame(_telaVisivel);
                int tamanhoTelaVisivel = _telaVisivel.Height();

                if (VerificarSeJaAtribuiuTamanhoDaUltimaTelaVisivel())
                {
                    VerificarSituacaoDoTecladoEInvocarEventos(tamanhoTelaVisivel);
                }

                // Stored after the comparison, so the next pass compares against this pass rather
                // than the first one.
                AtribuirTamanhoDaUltimaTelaVisivel(tamanhoTelaVisivel);
            }

            private bool VerificarSeJaAtribuiuTamanhoDaUltimaTelaVisivel()
            {
                return _tamanhoDaUltimaTelaVisivel != 0;
            }

            private void AtribuirTamanhoDaUltimaTelaVisivel(int tamanhoTelaVisivel)
            {
                _tamanhoDaUltimaTelaVisivel = tamanhoTelaVisivel;
            }

            private void VerificarSituacaoDoTecladoEInvocarEventos(int tamanhoTelaVisivel)
            {
                if (VerificarSeTecladoFoiAberto(tamanhoTelaVisivel))
                {
                    _tecladoService.InvokeAoAbrir();
                }
                else if (VerificarSeTecladoFoiFechado(tamanhoTelaVisivel))
                {
                    _tecladoService.InvokeAoFechar();
                }
            }

            private bool VerificarSeTecladoFoiAberto(int tamanhoTelaVisivel)
            {
                // Example: previous 1800 and now 1000 gives 1800 > 1000 + 150, so the keyboard is
                // treated as opened.
                return (_tamanhoDaUltimaTelaVisivel > tamanhoTelaVisivel + _tecladoService.AlturaMinimaPadraoDoTeclado);
            }

            private bool VerificarSeTecladoFoiFechado(int tamanhoTelaVisivel)
            {
                // Example: previous 1000 and now 1800 gives 1000 + 150 < 1800, so the keyboard is
                // treated as closed. A change of 150 or less raises neither event.
                return (_tamanhoDaUltimaTelaVisivel + _tecladoService.AlturaMinimaPadraoDoTeclado < tamanhoTelaVisivel);
            }
        }
    }
}
