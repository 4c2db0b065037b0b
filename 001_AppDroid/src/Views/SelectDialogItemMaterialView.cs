/*
 * Exposes the select_dialog_item_material layout ID and gets the Text1 TextView from an inflated
 * row. When the lookup raises a Java exception, it logs it and rethrows it wrapped.
 */
using System;
using Android.Views;
using Android.Widget;
using Core.Infraestrutura.Utils;
using View = Android.Views.View;

namespace App.Droid.Views;

public static class SelectDialogItemMaterialView
{
    public static int ResourceId => Resource.Layout.select_dialog_item_material;

    public static TextView ObterTextView(View view)
    {
        try
        {
            return (TextView) view.FindViewById(Android.Resource.Id.Text1);
        }
        catch (Java.Lang.Exception e)
        {
            DevLogGateway.LogarErro(e);
            throw new Exception("O Android Resource select_dialog_item_material foi alterado. Não foi possível encontrar a view", e);
        }
    }
}
