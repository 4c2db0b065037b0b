/*
 * A selectable row with an id, a label and selected/enabled flags. Text gets the same string as
 * Option, so search filters on the label.
 */
namespace App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo
{
    public class OptionModel : BaseOptionModel
    {
        public int Id { get; set; }
        public string Option { get; set; }
        public bool IsSelected { get; set; }
        public bool IsEnabled { get; set; }

        public OptionModel(int id, string option, bool isSelected, bool isEnabled) : base(option)
        {
            Id = id;
            Option = option;
            IsSelected = isSelected;
            IsEnabled = isEnabled;
        }

        /// <summary>
        /// Sets the identifier on this same instance and returns it for chaining, without making a
        /// copy.
        /// </summary>
        public OptionModel GerarOptionModelDinamico(string identificadorDinamico)
        {
            IdentificadorDinamico = identificadorDinamico;
            return this;
        }
    }
}
