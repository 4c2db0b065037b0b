namespace Core.Agenda.UI
{
    public sealed partial class DetalheAgendaViewModel
    {
        /// <summary>
        /// Runs in the constructor, before the first load, so the title and buttons follow every
        /// state applied afterwards, the placeholder included.
        /// </summary>
        private void InitBindings()
        {
            BindBarraDeTitulo();
            BindBotoes();
        }
    }
}
