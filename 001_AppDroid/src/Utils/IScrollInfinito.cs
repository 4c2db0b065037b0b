namespace App.Droid.Utils
{
    /// <summary>
    /// Marks a ListagemActivity whose list loads further pages while scrolling: only such
    /// listings register the activity as the list's scroll listener (see ListagemActivity.OnScroll).
    /// </summary>
    public interface IScrollInfinito
    {
    }
}
