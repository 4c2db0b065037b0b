/*
 * Lets one registered ITextWatcher fan out to several: each callback is forwarded, with the same
 * arguments, to every watcher in Combine in list order. CampoTexto refills Combine whenever its
 * input type is configured.
 */
using Android.Text;
using Java.Lang;
using System.Collections.Generic;

namespace App.Droid.Utils.Componentes.CampoTexto
{
    /// <summary>
    /// Classe generida para facilitar a lógica de combinar vários Watchers.
    /// </summary> 
    public class CombineWatcher : Java.Lang.Object, ITextWatcher
    {
        public List<ITextWatcher> Combine = new List<ITextWatcher>();

        public void AfterTextChanged(IEditable s)
        {
            Combine.ForEach(c => c.AfterTextChanged(s));
        }

        public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
        {
            Combine.ForEach(c => c.BeforeTextChanged(s, start, count, after));
        }

        public void OnTextChanged(ICharSequence s, int start, int before, int count)
        {
            Combine.ForEach(c => c.OnTextChanged(s, start, before, count));
        }
    }
}
