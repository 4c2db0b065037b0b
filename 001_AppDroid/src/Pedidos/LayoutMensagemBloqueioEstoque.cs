/*
 * Builds the view shown when stock is blocked. It inflates a layout and adds a sentence after the
 * message from the online service. The last character of that text is replaced with the
 * blocked-product icon, drawn inline through an ImageSpan.
 */
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using App.Droid.Utils;
using AndroidX.Core.Content;

namespace App.Droid.Pedidos
{
    public static class LayoutMensagemBloqueioEstoque
    {
        public static View Criar(Activity activity, string mensagemDoOnline = "")
        {
            View? rootView = activity.LayoutInflater.Inflate(Resource.Layout.layout_mensagem_estoque_bloqueado, null);
            TextView? txtMensagem = rootView?.FindViewById<TextView>(Resource.Id.txt_mensagem);
            Drawable? drawableObter = ContextCompat.GetDrawable(activity, Resource.Drawable.ic_bloqueado_transparente_24dp);

            // An ImageSpan draws nothing useful without bounds; here the icon is 40 by 40 pixels.
            drawableObter.SetBounds(0, 0, 40, 40);

            // The trailing space is the placeholder that the image span covers.
            var mensagemBild = $"{mensagemDoOnline}\n\nOs produtos bloqueados para venda estão identificados com o ícone  ";

            var imageSpan = new ImageSpan(drawableObter, SpanAlign.Baseline);

            var mensagem = new SpannableStringBuilder(mensagemBild);
            // Covers only the last character, from Length - 1 to Length.
            mensagem.SetSpan(imageSpan, mensagemBild.Length - 1, mensagemBild.Length, SpanTypes.ExclusiveInclusive);

            txtMensagem?.SetText(mensagem, TextView.BufferType.Spannable);

            return rootView;
        }
    }
}
