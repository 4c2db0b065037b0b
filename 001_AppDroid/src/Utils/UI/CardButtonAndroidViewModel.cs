/*
 * Holds the Android-only state of a card button: resource ids for the icon, icon color and text
 * color, kept next to the shared CardButtonViewModel in ViewModelCore. Each setter stores the
 * value and raises its event, which CardButtonView listens to.
 */
using System;
using AndroidX.AppCompat.Widget;
using Core.Infraestrutura.UI;
using Google.Android.Material.Card;

namespace App.Droid.Utils.UI
{
    public class CardButtonAndroidViewModel
    {
        private int _icone;

        private int _corDoIcone;

        private int _corDoTexto;

        public event Action<int>? IconeAtualizado;

        public event Action<int>? CorDoIconeAtualizada;

        public event Action<int>? CorDoTextoAtualizada;

        public int Icone
        {
            get => _icone;
            set
            {
                // The event fires on every assignment, even when the value is unchanged.
                _icone = value;
                IconeAtualizado?.Invoke(value);
            }
        }

        public int CorDoIcone
        {
            get => _corDoIcone;
            set
            {
                _corDoIcone = value;
                CorDoIconeAtualizada?.Invoke(value);
            }
        }

        public int CorDoTexto
        {
            get => _corDoTexto;
            set
            {
                _corDoTexto = value;
                CorDoTextoAtualizada?.Invoke(value);
            }
        }

        public CardButtonViewModel ViewModelCore { get; set; } = new CardButtonViewModel();
    }
}
