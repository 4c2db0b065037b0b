/*
 * Creates a Chip styled with EntryChipStyle by wrapping the group's context in a
 * ContextThemeWrapper. The chip is not added to the group.
 */
using Android.Content;
using Google.Android.Material.Chip;

namespace App.Droid.Extensions
{
    public static class ChipGroupCriarChipComEstilo
    {
        public static Chip CriarChipComEstiloEntry(this ChipGroup @this)
            => new Chip(new Android.Views.ContextThemeWrapper(@this.Context, Resource.Style.EntryChipStyle), null, 0);
    }
}
