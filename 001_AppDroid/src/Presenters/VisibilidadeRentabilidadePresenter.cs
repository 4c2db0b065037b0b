/*
 * Shows a profitability band on an ImageView icon and can color a separator line per band.
 * MostrarRentabilidade resolves the band name and icon resource, then sets and reveals the icon on
 * the UI thread. When either tooltip flag is set, it registers this object as the icon's click
 * listener, and a click shows a toast naming the band. It derives from Java.Lang.Object so Android
 * can hold it as a View.IOnClickListener. Rentabilidade always records the last band passed to any
 * of the three public display methods.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using Android.Graphics;
using App.Droid.Utils.Extensions;
using Core.Pedidos.Rentabilidade;
using Core.Pedidos.UI;
using Android.Views;

namespace App.Droid.Presenters
{
    public class VisibilidadeRentabilidadePresenter : Java.Lang.Object, IVisibilidadeRentabilidadePresenter, View.IOnClickListener
    {
        private ImageView _iconeRentabilidade;
        private int _imagemDaFaixa;
        private string _nomeDaFaixa;
        public RentabilidadeEnum Rentabilidade { get; set; }
        private readonly bool _mostrarTooltipPedido;
        private readonly bool _mostrarTooltipItem;

        /// <summary>
        /// The icon is optional here, but MostrarRentabilidade and EsconderRentabilidade
        /// dereference it, so it must come from this constructor or AtualizarIcone before either is
        /// called.
        /// </summary>
        public VisibilidadeRentabilidadePresenter(ImageView iconeRentabilidade = null, bool mostrarTooltipPedido = false, bool mostrarTooltipItem = false)
        {
            _iconeRentabilidade = iconeRentabilidade;
            _mostrarTooltipPedido = mostrarTooltipPedido;
            _mostrarTooltipItem = mostrarTooltipItem;
        }

        public void MostrarRentabilidade(RentabilidadeEnum rentabilidade = RentabilidadeEnum.Indefinida)
        {
            Rentabilidade = rentabilidade;
            DefinirRentabilidade(rentabilidade);
            AplicarIcone();
            
            if (MostrarTooltip())
                AplicarTooltip();
        }

        public void EsconderRentabilidade(RentabilidadeEnum rentabilidade)
        {
            Rentabilidade = rentabilidade;
            _iconeRentabilidade.Visibility = ViewStates.Gone;
        }

        public void ExibirLinhaDaRentabilidade(View viewLinhaRentabilidade, RentabilidadeEnum rentabilidade = RentabilidadeEnum.Indefinida)
        {
            Rentabilidade = rentabilidade;
            // Otimo, Bom, Regular and Ruim each get their own color; any other value, including
            // Indefinida, keeps the neutral default.
            var hexColor = Color.ParseColor("#CCCCCC");
            
            switch (rentabilidade)
            {
                case RentabilidadeEnum.Otimo:
                    hexColor = Color.ParseColor("#1AC861");
                    break;
                case RentabilidadeEnum.Bom:
                    hexColor = Color.ParseColor("#1498FF");
                    break;
                case RentabilidadeEnum.Regular:
                    hexColor = Color.ParseColor("#FD9709");
                    break;
                case RentabilidadeEnum.Ruim:
                    hexColor = Color.ParseColor("#FC5B61");
                    break;
                default:
                    hexColor = Color.ParseColor("#CCCCCC");
                    break;
            }
            
            viewLinhaRentabilidade.SetBackgroundColor(hexColor);
        }

        /// <summary>
        /// Later MostrarRentabilidade calls and tooltip toasts use this view. A click listener
        /// already set on the previous view is not removed.
        /// </summary>
        public void AtualizarIcone(ImageView iconeRentabilidade)
        {
            _iconeRentabilidade = iconeRentabilidade;
        }

        private bool MostrarTooltip()
        {
            return _mostrarTooltipPedido || _mostrarTooltipItem;
        }

        private void DefinirRentabilidade(RentabilidadeEnum? rentabilidade)
        {
            // Band name and icon resource are cached in fields so the UI-thread lambda and OnClick
            // can read them later.
            _nomeDaFaixa = VisibilidadeRentabilidadePedidoPresenter.ObterRentabilidadeFormatada(rentabilidade);
            _imagemDaFaixa = rentabilidade.ObterIconeRentabilidade();
        }

        private void AplicarIcone()
        {
            // If the icon's context is not an AppCompatActivity, the icon is neither updated nor
            // made visible, though the tooltip may still be registered afterwards.
            if (!(_iconeRentabilidade.Context is AppCompatActivity activity))
                return;

            // Posted to the UI thread so MostrarRentabilidade can be called from a background
            // thread.
            activity.RunOnUiThread(() =>
            {
                _iconeRentabilidade.SetImageResource(_imagemDaFaixa);
                _iconeRentabilidade.Visibility = ViewStates.Visible;
            });
        }

        private void AplicarTooltip()
        {
            MostrarTooltipAoClicar(_iconeRentabilidade);
        }
        
        public void MostrarTooltipAoClicar(View view)
        {
            // Android keeps one click listener per view, so this replaces any listener already set
            // on it.
            view.SetOnClickListener(this); 
        }

        #region IOnClickListener
        void View.IOnClickListener.OnClick(View v)
        {
            // The icon's context is used for resources and the toast, not the clicked view v.
            var context = _iconeRentabilidade.Context;

            string mensagem = null;
            if (_mostrarTooltipPedido)            
                mensagem = string.Format(context.Resources.GetString(Resource.String.pedido_possui_uma_rentabilidade_X), _nomeDaFaixa);
            
            // Checked after the order flag, so when both flags are true the item message
            // overwrites the order message.
            if (_mostrarTooltipItem)            
                mensagem = string.Format(context.Resources.GetString(Resource.String.item_possui_uma_rentabilidade_X), _nomeDaFaixa);

            Toast.MakeText(context, mensagem, ToastLength.Short).Show();
        }
        #endregion    
    }
}
