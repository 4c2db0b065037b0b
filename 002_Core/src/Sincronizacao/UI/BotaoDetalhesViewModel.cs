/*
 * Keeps the state of the show/hide details button. Each property setter raises its event with the
 * new value, even when the value has not changed. A click toggles the details and swaps the label,
 * a successful sync hides the button and collapses the details, and a failed sync shows the button
 * again.
 */
using Core.Sincronizacao.UseCase;
using System;
using System.Threading.Tasks;

namespace Core.Sincronizacao.UI
{
    public class BotaoDetalhesViewModel
    {
        public const string MostrarDetalhesLabel = "Mostrar Detalhes";
        public const string OcultarDetalhesLabel = "Ocultar Detalhes";

        bool _mostrarDetalhes;
        string _label;
        bool _visivel = true;

        public BotaoDetalhesViewModel(ModoDeVisualizacaoViewModel visualizacao)
        {
            // These setters run before anyone can subscribe, so their events reach no handler. The
            // button starts visible only in the full view mode, with the "Mostrar Detalhes" label,
            // because _mostrarDetalhes starts false.
            Visivel = visualizacao.EhCompleto;
            Label = MostrarDetalhes ? OcultarDetalhesLabel : MostrarDetalhesLabel;
        }

        public event Action<bool> MostrouDetalhesAtualizado;
        public event Action<bool> VisibilidadeAtualizada;
        public event Action<string> LabelAtualizado;

        public bool MostrarDetalhes
        {
            get => _mostrarDetalhes;
            set
            {
                _mostrarDetalhes = value;
                MostrouDetalhesAtualizado?.Invoke(_mostrarDetalhes);
            }
        }

        public bool Visivel
        {
            get => _visivel;
            set
            {
                _visivel = value;
                VisibilidadeAtualizada?.Invoke(_visivel);
            }
        }

        public string Label
        {
            get => _label;
            set
            {
                _label = value;
                LabelAtualizado?.Invoke(_label);
            }
        }

        public async Task NotificarBotaoDetalhesClicado()
        {
            MostrarDetalhes = !MostrarDetalhes;
            // The label is set after the toggle, so it always names the action the next click will
            // perform.
            Label = MostrarDetalhes ? OcultarDetalhesLabel : MostrarDetalhesLabel;
        }

        public void NotificarSincronizacaoFinalizadaComSucesso()
        {
            MostrarDetalhes = false;
            Visivel = false;
        }

        public void NotificarSincronizacaoFinalizadaComErro()
        {
            Visivel = true;
        }
    }
}
