/*
 * Carries an item id as event arguments. The implicit conversion lets a bare int be passed
 * wherever ItemEventArgs is expected.
 */
using System;

namespace Core.Infraestrutura
{
    public class ItemEventArgs : EventArgs
    {
        public ItemEventArgs(int id)
        {
            ItemId = id;
        }

        public int ItemId { get; set; }

        public static implicit operator ItemEventArgs(int id)
        {
            return new ItemEventArgs(id);
        }
    }
}
