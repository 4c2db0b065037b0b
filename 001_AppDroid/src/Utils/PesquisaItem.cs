/*
 * Search result value holding an id, text and image resource id; a default instance has null text
 * and zeros.
 */
using System;

namespace App.Droid.Utils
{
    public struct PesquisaItem
    {
        public Int32 Id;
        public String Texto;
        public Int32 ImagemResourceId;
    }
}
