/*
 * Binds one variation group of a grade as a grid of checkboxes, one per option. Each checkbox is
 * labelled with the option's name and checked from the view model's selection. Tapping a checkbox
 * selects or deselects that option in the view model by variation id and option id. Options with a
 * color or image first get a shared placeholder icon. The color circle or decoded image is then
 * built inside AppTask.Run and placed on the checkbox through the activity's RunOnUiThread.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace App.Droid.Pedidos.GradeV3
{
    using Android.Views;
    using Android.Widget;
    using AndroidX.Core.Content.Resources;
    using AndroidX.Core.Graphics.Drawable;
    using AndroidX.GridLayout.Widget;
    using AndroidX.RecyclerView.Widget;
    using Core.Infraestrutura;
    using Core.Infraestrutura.Threading.Tasks;
    using Core.Pedidos.ViewModels;
    using Core.Produtos.Grades.V3;

    public class GradeV3ViewHolder : RecyclerView.ViewHolder
    {
        private readonly ViewGroup _parent;
        private readonly IEdicaoGradeViewModel _edicaoGradeViewModel;
        public readonly GridLayout ListaDeItemVariacao;
        public readonly Button BotaoSelecionarTodos;
        public readonly Button BotaoLimparSelecao;
        public readonly TextView NomeVariacao;
        /// <summary>
        /// Icon edge in pixels, converted from 24 dp with the parent's context and used as the
        /// bounds of every icon.
        /// </summary>
        private readonly int TamanhoDoIcone;
        /// <summary>
        /// Static, so it is built once by the first holder and then shared by every holder and
        /// checkbox. Its bounds use that first holder's icon size.
        /// </summary>
        private static Drawable _placeholder;

        public GradeV3ViewHolder(View itemView, ViewGroup parent, IEdicaoGradeViewModel edicaoGradeViewModel) : base(itemView)
        {
            _parent = parent;
            _edicaoGradeViewModel = edicaoGradeViewModel;
            NomeVariacao = itemView.FindViewById<TextView>(Resource.Id.nomeVariacao);
            ListaDeItemVariacao = itemView.FindViewById<GridLayout>(Resource.Id.itensVariacaos);
            BotaoSelecionarTodos = itemView.FindViewById<Button>(Resource.Id.botao_selecionar_tudo);
            BotaoLimparSelecao = itemView.FindViewById<Button>(Resource.Id.botao_limpar_selecao);
            TamanhoDoIcone = Utils.UtilsAndroid.ConverterDpParaPixel(parent.Context, 24);
            CarregarPlaceholder();
        }

        private void CarregarPlaceholder()
        {
            if (_placeholder != null)
            {
                return;
            }

            // Mutate gives this drawable its own state, so the white tint below does not change
            // other drawables loaded from the same resource.
            _placeholder =
                DrawableCompat.Wrap(ResourcesCompat.GetDrawable(_parent.Resources, Resource.Drawable.selecao_indisponivel, null)).Mutate();
            _placeholder.SetBounds(0, 0, TamanhoDoIcone, TamanhoDoIcone);
            DrawableCompat.SetTintList(_placeholder, ColorStateList.ValueOf(Color.ParseColor("#FFFFFF")));
        }

        public void AdicionarVariacoes(List<ItemVariacao> itensVariacao)
        {
            // Old checkbox views are removed together with their click handlers. Each rebuild
            // therefore attaches exactly one handler to each fresh checkbox, and an empty list
            // leaves the grid empty.
            ListaDeItemVariacao.RemoveAllViews();
            foreach (var itemVariacao in itensVariacao)
            {
                var layoutItemVariacao = ObterLayoutDoItemVariacao();
                var checkboxItemVariacao = layoutItemVariacao.FindViewById<CheckBox>(Resource.Id.cb_item_variacao);
                PreencherDadosDoItemVariacaoNaTela(checkboxItemVariacao, itemVariacao);
                AdicionarEventoAoCheckbox(checkboxItemVariacao, itemVariacao);
                ListaDeItemVariacao.AddView(layoutItemVariacao);
            }
        }

        private void PreencherDadosDoItemVariacaoNaTela(CheckBox checkboxItemVariacao, ItemVariacao itemVariacao)
        {
            // The placeholder fills the icon slot at once, before the icon built inside
            // AppTask.Run is set.
            if (PossuiCor(itemVariacao) || PossuiImagem(itemVariacao))
            {
                checkboxItemVariacao.SetCompoundDrawables(_placeholder, null, null, null);
            }

            checkboxItemVariacao.Text = itemVariacao.Nome;
            checkboxItemVariacao.Checked = _edicaoGradeViewModel.ItemVariacaoEstaSelecionado(
                itemVariacao.VariacaoId,
                itemVariacao.ID);

            if (PossuiCor(itemVariacao))
            {
                ConfigurarIconeComoCor(itemVariacao, checkboxItemVariacao);
            }

            if (PossuiImagem(itemVariacao))
            {
                ConfigurarIconeComoImagem(itemVariacao, checkboxItemVariacao);
            }
        }

        private void AdicionarEventoAoCheckbox(CheckBox checkboxItemVariacao, ItemVariacao itemVariacao)
        {
            checkboxItemVariacao.Click += async (sender, args) =>
            {
                if (!(sender is CheckBox calledView))
                {
                    return;
                }

                // The checkbox has already toggled when Click fires, so Checked holds the new
                // state: true selects the option and false removes it.
                if (calledView.Checked)
                {
                    await _edicaoGradeViewModel.SelecionarItemVariacao(
                        itemVariacao.VariacaoId,
                        itemVariacao.ID);
                    return;
                }

                await _edicaoGradeViewModel.RemoverSelecaoDoItemVariacao(
                    itemVariacao.VariacaoId,
                    itemVariacao.ID);
            };
        }

        private void ConfigurarIconeComoCor(ItemVariacao itemVariacao, CheckBox checkboxItemVariacao)
        {
            AppTask.Run(() =>
            {
                // A fresh drawable is loaded and mutated for each option, so each checkbox can be
                // tinted with its own color without affecting the shared placeholder.
                var circuloDeCor = ResourcesCompat.GetDrawable(_parent.Resources, Resource.Drawable.selecao_indisponivel, null);
                var copiaCirculoDeCor = DrawableCompat.Wrap(circuloDeCor).Mutate();
                copiaCirculoDeCor.SetBounds(0, 0, TamanhoDoIcone, TamanhoDoIcone);
                // Cor is uppercased and prefixed with the hash, so "ff8800" becomes "#FF8800".
                DrawableCompat.SetTintList(copiaCirculoDeCor, ColorStateList.ValueOf(Color.ParseColor("#" + itemVariacao.Cor.ToUpper())));
                ((Activity)checkboxItemVariacao.Context)?.RunOnUiThread(
                    () => checkboxItemVariacao.SetCompoundDrawables(copiaCirculoDeCor, null, null, null));
            }).TentarExecutar();
        }

        private void ConfigurarIconeComoImagem(ItemVariacao itemVariacao, CheckBox checkboxItemVariacao)
        {
            // Set before decoding starts, this replaces the shared placeholder so the row shows
            // the image placeholder until the bitmap is applied.
            CarregarPlaceholderDaImagem(checkboxItemVariacao);
            AppTask.Run(() =>
            {
                var bitmap = BitmapFactory.DecodeFile(itemVariacao.Imagem);
                // DecodeFile returns null for a file it cannot decode, and in that case the image
                // placeholder stays in place.
                if (bitmap == null)
                {
                    return;
                }

                var bitmapDrawable = new BitmapDrawable(_parent.Resources, bitmap);
                bitmapDrawable.SetBounds(0, 0, TamanhoDoIcone, TamanhoDoIcone);
                ((Activity)checkboxItemVariacao.Context)?.RunOnUiThread(
                    () => checkboxItemVariacao.SetCompoundDrawables(bitmapDrawable, null, null, null));
            }).TentarExecutar();
        }

        private void CarregarPlaceholderDaImagem(CheckBox checkboxItemVariacao)
        {
            var outraImagem = DrawableCompat.Wrap(ResourcesCompat.GetDrawable(_parent.Resources, Resource.Drawable.outraimagem, null)).Mutate();
            outraImagem.SetBounds(0, 0, TamanhoDoIcone, TamanhoDoIcone);
            checkboxItemVariacao.SetCompoundDrawables(outraImagem, null, null, null);
        }

        private View ObterLayoutDoItemVariacao()
        {
            // Inflated without a root, so the view has no layout params until the GridLayout ones
            // are assigned below.
            var layoutItemVariacao = LayoutInflater.From(_parent.Context)?.Inflate(Resource.Layout.layout_item_variacao_grade, null, false);
            // int.MinValue is GridLayout's undefined position, which lets the grid place cells in
            // order. Fill alignment with weight 1 on both row and column splits the space evenly
            // among the cells.
            layoutItemVariacao.LayoutParameters = new GridLayout.LayoutParams(
                GridLayout.InvokeSpec(int.MinValue, GridLayout.FillAlignment, 1f),
                GridLayout.InvokeSpec(int.MinValue, GridLayout.FillAlignment, 1f));

            return layoutItemVariacao;
        }

        private bool PossuiImagem(ItemVariacao itemVariacao)
        {
            return !string.IsNullOrWhiteSpace(itemVariacao.Imagem);
        }

        private static bool PossuiCor(ItemVariacao itemVariacao)
        {
            return !string.IsNullOrWhiteSpace(itemVariacao.Cor);
        }
    }
}
