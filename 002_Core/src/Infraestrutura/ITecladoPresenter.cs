/*
 * Raises events when the keyboard opens and when it closes.
 */
using System;

namespace Core.Infraestrutura
{
    public delegate void TecladoEventHandler(object sender, EventArgs args);

    public interface ITecladoPresenter
    {
        event TecladoEventHandler AoAbrir;
        event TecladoEventHandler AoFechar;
    }
}
