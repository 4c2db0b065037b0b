/*
 * Holds a card button's text, clickability, visibility and selection without ReactiveUI. Each
 * setter stores the value and then raises its own Action event carrying the new value, so a view
 * stays in sync by subscribing to those events.
 */
using System;

namespace Core.Infraestrutura.UI
{
    public class CardButtonViewModel
    {
        /// <summary>
        /// The card starts visible, clickable and not selected, with placeholder text until a
        /// caller sets Texto.
        /// </summary>
        private string _texto = "CardButtonView";
        private bool _ehClicavel = true;
        private bool _ehVisivel = true;
        private bool _estaSelecionado = false;

        public event Action<string> TextoAtualizado;
        public event Action<bool> EhClicavelAtualizado;
        public event Action<bool> EhVisivelAtualizado;
        public event Action<bool> EstaSelecionadoAtualizado;

        public string Texto
        {
            get => _texto;
            set
            {
                // These setters raise their event on every assignment, even when the value is
                // unchanged. With no handler attached, nothing extra happens.
                _texto = value;
                TextoAtualizado?.Invoke(value);
            }
        }

        public bool EhClicavel
        {
            get => _ehClicavel;
            set
            {
                _ehClicavel = value;
                EhClicavelAtualizado?.Invoke(value);
            }
        }

        public bool EhVisivel
        {
            get => _ehVisivel;
            set
            {
                _ehVisivel = value;
                EhVisivelAtualizado?.Invoke(value);
            }
        }

        public bool EstaSelecionado
        {
            get => _estaSelecionado;
            set
            {
                _estaSelecionado = value;
                EstaSelecionadoAtualizado?.Invoke(value);
            }
        }
    }
}
