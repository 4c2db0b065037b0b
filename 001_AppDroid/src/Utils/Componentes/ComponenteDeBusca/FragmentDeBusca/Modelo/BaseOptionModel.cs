/*
 * Common base for list rows. Text is what the adapter's search filter matches against.
 */
namespace App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo
{
    public class BaseOptionModel
    {
        public string Text;
        public string IdentificadorDinamico { get; set; }

        public BaseOptionModel(string text)
        {
            Text = text;
        }
    }
}
