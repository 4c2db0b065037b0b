/*
 * Data for a text-field item: display strings, required flag, input type and size values, with no
 * logic of its own.
 */
using App.Droid.Utils.Componentes.CampoTexto;
using AndroidX.Annotations;

namespace App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao
{
    public class ItemCampoTexto : BaseItemEdicaoCliente
    {
        public string Label { get; set; }
        public string Placeholder { get; set; }
        public bool Obrigatorio { get; set; }
        public string TextoAjuda { get; set; }
        public CampoTextoInputType InputType { get; set; }
        public int QtdCaracteres { get; set; }
        public int QtdLinhas { get; set; }
        /// <summary>
        /// Nullable drawable resource id, so an item may carry no icon.
        /// </summary>
        [DrawableRes]
        public int? Icone { get; set; }
        public IndiceAcaoEdicaoCliente? IndiceAcaoWatcher { get; set; }
        public string MensagemErro { get; set; }
    }
}
