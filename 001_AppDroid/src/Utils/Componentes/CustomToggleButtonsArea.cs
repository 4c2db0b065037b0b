/*
 * Keeps a set of mutually exclusive toggle buttons, each a text label with a badge and a coloured
 * indicator strip beneath it. AdicionarBotao creates a button, adds it to the _botoes list and to
 * the layout, and gives every button an equal weight. A click unchecks all buttons in the list,
 * checks the clicked one, then calls the caller's handler with that button. Checked state lives
 * only in each button's colours, since Checado has no getter.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using App.Droid.Extensions;
using App.Droid.Views;
using Java.Lang;
using Exception = System.Exception;
using Orientation = Android.Widget.Orientation;
using View = Android.Views.View;

namespace App.Droid.Utils.Componentes
{
    public class CustomToggleButtonsArea : LinearLayout
    {
        /// <summary>
        /// Only AdicionarBotao sets this, so at most one button starts checked. Clicks never change
        /// it.
        /// </summary>
        private bool _checadoSetado;
        private readonly System.Collections.Generic.List<CustomToggleButton> _botoes =
            new();


        #region Constructors

        public CustomToggleButtonsArea(Context context) : base(context)
        {
            IniciarCustomToggleButtonsArea();
        }

        public CustomToggleButtonsArea(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            IniciarCustomToggleButtonsArea();
        }

        private void IniciarCustomToggleButtonsArea()
        {
            SetPadding(0, 0, 0, 0);
        }
        #endregion

        private void UncheckAll()
        {
            foreach (var b in _botoes)
            {
                b.Checado = false;
            }
        }
        
        #region Public Methods
        public CustomToggleButton AdicionarBotao(string texto, EventHandler ev, bool checado = false)
        {
            var button = new CustomToggleButton(Context)
            {
                Texto = texto
            };

            // Once one button has been granted the initial checked state, later requests for it
            // are ignored, so the first request wins.
            if (checado && !_checadoSetado)
            {
                button.Checado = true;
                _checadoSetado = true;
            }

            // The order matters: UncheckAll resets every button, including the clicked one, before
            // the clicked one is checked again. Only then does the caller's handler run.
            button.Click += delegate(object sender, EventArgs e)
            {
                UncheckAll();
                ((CustomToggleButton) sender).Checado = true;
                ev(button, e);
            };

            _botoes.Add(button);
            AddView(button);
            ResetWeights();

            return button;
        }
        #endregion

        #region Private Methods
        private void ResetWeights()
        {
            // One LayoutParams instance with weight 1/count is shared by all buttons. With three
            // buttons each gets about 0.333, and all stay equal.
            var p = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent, 1f / _botoes.Count);
            foreach (var b in _botoes)
            {
                b.LayoutParameters = p;
            }
        }
        #endregion

        public sealed class CustomToggleButton : LinearLayout
        {
            private readonly TextView _textView;
            private readonly BadgeView _badge;
            private readonly LinearLayout _indicador;

            private bool _checked;
            private string _text;

            /// <summary>
            /// Only the indicator colour differs between the two states; both branches set the same
            /// text colour.
            /// </summary>
            public bool Checado
            {
                set
                {
                    _checked = value;

                    if (_checked)
                    {
                        _indicador.SetBackgroundColor(Context.ObterCor(Resource.Color.fonte_tema_peltaro_secondary));
                        _textView.SetTextColor(Context.ObterCor(Resource.Color.fonte_tema_peltaro_secondary));
                    }
                    else
                    {
                        _indicador.SetBackgroundColor(Context.ObterCor(Resource.Color.blue_shade_10));
                        _textView.SetTextColor(Context.ObterCor(Resource.Color.fonte_tema_peltaro_secondary));
                    }
                }
            }

            public string Texto
            {
                set
                {
                    // ToUpper uses the current culture, and a null text throws before the TextView
                    // is touched.
                    _text = value.ToUpper();
                    _textView.Text = _text;
                }
            }

            public void AtualizarBadge(int contador)
            {
                _badge.AtribuirContador(contador);
            }

            /// <summary>
            /// Padding and the indicator's minimum height are raw pixel values, because SetPadding
            /// and SetMinimumHeight take pixels; the text size is set in sp.
            /// </summary>
            public CustomToggleButton(Context context):base(context)
            {
                Orientation = Orientation.Vertical;
                SetGravity(GravityFlags.Center);
                SetPadding(0, 28, 0, 0);

                var badgeLinearLayout = new LinearLayout(Context)
                {
                    Orientation = Orientation.Horizontal
                };
                badgeLinearLayout.SetGravity(GravityFlags.Center);
                AddView(badgeLinearLayout);

                _textView = new TextView(Context)
                {
                    Gravity = GravityFlags.Center
                };
                _textView.SetTextColor(Context.ObterCor(Resource.Color.fonte_tema_peltaro_secondary));
                _textView.SetTextSize(ComplexUnitType.Sp, 16);
                _textView.SetPadding(0, 17, 0, 13);
                badgeLinearLayout.AddView(_textView);

                _badge = BadgeView.Make(context);
                _badge.AdicionarBadgeADireitaDeUmLinearLayoutHorizontal(badgeLinearLayout);

                // The indicator is added last, so it sits below the label row in this vertical
                // layout.
                _indicador = new LinearLayout(Context);
                _indicador.SetBackgroundColor(Context.ObterCor(Resource.Color.blue_shade_10));
                _indicador.SetMinimumHeight(8);
                AddView(_indicador);
            }
        }
    }
}
