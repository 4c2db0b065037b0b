/*
 * Reads and writes the sync fragment's saved state: a flag showing that saving ran, whether its
 * view model was null at that moment, and the display mode stored as an int. The fragment builds
 * one from the incoming bundle in OnCreate. It calls OnSaveInstanceState when Android saves state
 * and uses ConverterParaDicionario to attach these values to an error log.
 */
using System.Collections.Generic;
using Android.OS;
using AndroidX.AppCompat.App;
using Core.Sincronizacao.UI;

namespace App.Droid.Sincronizacao
{
    public class SincronizacaoFragmentSavedInstanceStateBundle
    {
        private const string ChaveDoInvocado = nameof(ChaveDoInvocado);
        private const string ChaveDoViewModelEstavaNull = nameof(ChaveDoViewModelEstavaNull);
        private const string ChaveDoModoDeVisualizacaoEnum = nameof(ChaveDoModoDeVisualizacaoEnum);

        /// <summary>
        /// Nullable so the log can tell a missing key, which stays null and is logged as an empty
        /// string, from a saved false.
        /// </summary>
        private bool? _onSaveInstanceStateInvocado;
        private bool? _onSaveInstanceStateViewModelEstavaNull;
        public ModoDeVisualizacaoEnum ModoDeVisualizacaoEnum { get; }

        public SincronizacaoFragmentSavedInstanceStateBundle(Bundle savedInstanceState)
        {
            // No bundle means a first creation. Both flags are set to false and the mode keeps the
            // enum's default value.
            if (savedInstanceState == null)
            {
                _onSaveInstanceStateInvocado = false;
                _onSaveInstanceStateViewModelEstavaNull = false;
                return;
            }

            // Each flag is read only when its key exists. Otherwise it stays null.
            if (savedInstanceState.ContainsKey(ChaveDoInvocado))
            {
                _onSaveInstanceStateInvocado = savedInstanceState.GetBoolean(ChaveDoInvocado, false);
            }

            if (savedInstanceState.ContainsKey(ChaveDoViewModelEstavaNull))
            {
                _onSaveInstanceStateViewModelEstavaNull = savedInstanceState.GetBoolean(ChaveDoViewModelEstavaNull, false);
            }

            // A missing key reads as 0. The stored int is cast straight back to the enum that
            // OnSaveInstanceState wrote.
            var modoDeVisualizacao = savedInstanceState.GetInt(ChaveDoModoDeVisualizacaoEnum, 0);
            ModoDeVisualizacaoEnum = (ModoDeVisualizacaoEnum)modoDeVisualizacao;
        }

        public void OnSaveInstanceState(Bundle outState, SincronizacaoAndroidViewModel viewModel)
        {
            outState.PutBoolean(ChaveDoInvocado, true);
            // Lets a later restore log whether the view model was absent when state was saved.
            outState.PutBoolean(ChaveDoViewModelEstavaNull, viewModel == null);
            outState.PutInt(ChaveDoModoDeVisualizacaoEnum, ObterEnumDoModoDeVisualizacaoOuPadrao(viewModel));
        }

        public Dictionary<string, string> ConverterParaDicionario()
        {
            var dicionario = new Dictionary<string, string>();
            
            dicionario.Add(ChaveDoInvocado, _onSaveInstanceStateInvocado?.ToString() ?? string.Empty);
            dicionario.Add(ChaveDoViewModelEstavaNull, _onSaveInstanceStateViewModelEstavaNull?.ToString() ?? string.Empty);
            dicionario.Add(ChaveDoModoDeVisualizacaoEnum, ModoDeVisualizacaoEnum.ToString());

            return dicionario;
        }

        private int ObterEnumDoModoDeVisualizacaoOuPadrao(SincronizacaoAndroidViewModel viewModel)
        {
            // With no view model the mode is written as 0, the same value a missing key reads back
            // as.
            if (viewModel == null) return 0;

            return (int)viewModel.ViewModel.Visualizacao.Enum;
        }
    }
}
