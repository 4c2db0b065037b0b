/*
 * One selectable option with an id, text, display order and a selected state that can be reset to
 * its initial value.
 */
namespace Core.Infraestrutura
{
    public class SelectItemViewModel
    {
        /// <summary>
        /// Id 0 marks the empty option; any item with this id reports OpcaoVazia.
        /// </summary>
        public const int IdDeOpcaoVazia = 0;

        public bool Habilitado { get; internal set; } = true;

        public SelectItemViewModel(int id, string texto, int ordem, bool selecionado = false)
        {
            Id = id;
            Texto = texto;
            Ordem = ordem;
            SelecionadoDefault = selecionado;

            EstaSelecionado = SelecionadoDefault;
        }
        
        /// <summary>
        /// The copy takes the source's current selection as its own default.
        /// </summary>
        protected SelectItemViewModel(SelectItemViewModel viewModelOrigem)
        :this(viewModelOrigem.Id, viewModelOrigem.Texto, viewModelOrigem.Ordem, viewModelOrigem.EstaSelecionado)
        {
            
        }

        public int Id { get; }

        public string Texto { get; internal set; }

        public int Ordem { get; }

        public bool SelecionadoDefault { get; }

        public static SelectItemViewModel MakeOpcaoVazia()
        {
            // int.MinValue gives the empty option the lowest possible Ordem.
            return new SelectItemViewModel(IdDeOpcaoVazia, "---------", int.MinValue, false);
        }

        public bool OpcaoVazia => Id == IdDeOpcaoVazia;

        public bool EstaSelecionado { get; internal set; }

        public void Reiniciar()
        {
            EstaSelecionado = SelecionadoDefault;
        }

        public override string ToString()
        {
            return Texto;
        }
    }
}
