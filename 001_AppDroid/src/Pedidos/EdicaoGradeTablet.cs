/*
 * Shows an order item's quantities as an editable grid, with a column of colors, a header row of
 * sizes and one quantity cell for each color and size pair, and lets the user change them with an
 * on-screen keypad. ConfigurarCampos links the paired scroll views and builds the keypad, and
 * CarregarDados then loads the product and builds the color column, size row and cells. Tapping a
 * cell, a row, a column or "select all" fills _selecionados, and every keypad action applies to
 * each cell in that list. Quantities live in registro.Quantidades, keyed by the GradesKey string
 * of each pair. They are written to the Intent as JSON on save and on pause, and read back from
 * there when loading.
 */
using Android.App;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Core.Pedidos;
using Android.Widget;
using Android.Content;
using Xamarin.Essentials;
using System.Linq;

using System;
using Core.Produtos.Grades;
using Activity = Android.App.Activity;
using App.Droid.Utils;
using App.Droid.Utils.Componentes;
using System.Threading;
using XamarinApplication = Android.App.Application;
using Core.Produtos;
using Core.Representadas;
using Newtonsoft.Json;
using Core.Infraestrutura.Database;
using Core.CasasDecimais;
using Core.Infraestrutura.Utils;

namespace App.Droid.Pedidos
{
    /// <summary>
    /// Holds a cell's grade key string as a Java object so it can be stored in a View's Tag.
    /// Selected starts false and is set back to false when the selection is cleared.
    /// </summary>
    internal class CombinacaoGradesWrapper : Java.Lang.Object
    {

        public CombinacaoGradesWrapper(string managedValue)
        {
            _key = managedValue;
            Selected = false;
        }

        private string _key;
        public bool Selected { get; set; }
        public string Key { get { return _key; } }
    }

    /// <summary>
    /// Wraps an IGrade in a Java object with a selection flag that starts false, so the grade can
    /// be kept where Android needs a Java object.
    /// </summary>
    internal class GradeWrapper : Java.Lang.Object
    {
        private IGrade _value;

        public GradeWrapper(IGrade managedValue)
        {
            _value = managedValue;
            Selected = false;
        }

        public bool Selected { get; set; }
        public IGrade Value { get { return _value; } }
    }


    [Activity(Label = "EdicaoGradeTablet")]
    public class EdicaoGradeTablet : EdicaoActivity<ItemPedido>
    {
        Produto _produto;
        Representada _representada;
        List<IGrade> _cores;
        List<IGrade> _tamanhos;
        LinearLayout _colunaCores;
        LinearLayout _linhaTamanhos;
        LinearLayout _tabelaGrade;
        LinearLayout _teclado;
        TextView _selecionarTudo;
        TextView _avisoMultiploTextView;

        CustomYScrollView _scrollView1;
        CustomXScrollView _scrollView2;
        CustomYScrollView _scrollView3;
        CustomXScrollView _scrollView4;

        /// <summary>
        /// Cells that are highlighted now. Only quantity cells are added to this list, so every Tag
        /// in it can be cast to CombinacaoGradesWrapper.
        /// </summary>
        List<LinearLayout> _selecionados;

        /// <summary>
        /// The click trackers mean "nothing selected by this route" at -1, true or empty. A second
        /// click on the same row, column, cell or "select all" increments the selection instead of
        /// selecting it again.
        /// </summary>
        private int _primeiroClickLinha = -1;
        private int _primeiroClickColuna = -1;
        private bool _primeiroClickTudo = true;
        private string _primeiroClickCelula = string.Empty;
        /// <summary>
        /// When true, the first digit typed after a new selection zeroes the selected cells, so
        /// typing replaces the old quantities instead of appending to them.
        /// </summary>
        private bool _tecladoLimparPrimeiro = true;

        protected override int BuscarLayout()
        {
            return Resource.Layout.edicao_grade_tablet;
        }

        protected override void ConfigurarCampos()
        {
            Title = "Edição de Grades";
            _scrollView1 = FindViewById<CustomYScrollView>(Resource.Id.scroll_grade1);
            _scrollView2 = FindViewById<CustomXScrollView>(Resource.Id.scroll_grade2);
            _scrollView3 = FindViewById<CustomYScrollView>(Resource.Id.scroll_grade3);
            _scrollView4 = FindViewById<CustomXScrollView>(Resource.Id.scroll_grade4);
            _colunaCores = FindViewById<LinearLayout>(Resource.Id.colunaCores);
            _linhaTamanhos = FindViewById<LinearLayout>(Resource.Id.linhaTamanhos);
            _tabelaGrade = FindViewById<LinearLayout>(Resource.Id.tabela_grade);
            _selecionarTudo = FindViewById<TextView>(Resource.Id.selecionar_tudo);
            _avisoMultiploTextView = FindViewById<TextView>(Resource.Id.edicaograde_aviso_multiplo);

            // Passa Yscroll por referencia
            _scrollView1.OutroCustomYScrollView = _scrollView3;
            // Set in both directions, so each view of a vertical pair refers to the other.
            _scrollView3.OutroCustomYScrollView = _scrollView1;

            // Passa Xscroll por referencia
            _scrollView2.OutroCustomXScrollView = _scrollView4;
            // The horizontal pair is linked both ways in the same manner.
            _scrollView4.OutroCustomXScrollView = _scrollView2;

            _selecionados = new List<LinearLayout>();
            // _selecionados is created first because keypad clicks read it.
            MontarTeclado();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_edicao_grade, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Inflates the keypad into teclado_area and hooks every child of teclado_linhas to one
        /// shared handler. The handler reads the label from the first child of the clicked view, so
        /// each child is treated as one button.
        /// </summary>
        private void MontarTeclado()
        {
            LinearLayout tecladoContainer = FindViewById<LinearLayout>(Resource.Id.teclado_area);
            _teclado = (LinearLayout)LayoutInflater.Inflate(Resource.Layout.teclado_numerico, null);
            tecladoContainer.AddView(_teclado);

            LinearLayout tecladoLinhas = _teclado.FindViewById<LinearLayout>(Resource.Id.teclado_linhas);

            for (int i = 0; i < tecladoLinhas.ChildCount; i++)
            {
                LinearLayout child = (LinearLayout)tecladoLinhas.GetChildAt(i);
                child.Click += BotaoTecladoClicado;
            }

        }

        /// <summary>
        /// New items take ProdutoID from the Intent, with 0 as the default. The grid must be built
        /// after _produto is loaded, because FormatarCelula reads its Unidade.
        /// </summary>
        protected override void CarregarDados(ItemPedido itemPedido)
        {
            if (itemPedido.IsNovoRegistro())
            {
                itemPedido.ProdutoID = Intent.GetIntExtra("ProdutoID", 0);
            }

            // This is the same extra that SalvarRegistro and OnPause write, so edits made earlier
            // replace whatever Quantidades held before.
            String dicionarioGradesQuantidadeExtra = Intent.GetStringExtra("DicionarioGradeQuantidade");
            if (dicionarioGradesQuantidadeExtra != null)
            {
                itemPedido.Quantidades = JsonConvert.DeserializeObject<Dictionary<string, decimal>>(dicionarioGradesQuantidadeExtra);
            }

            _produto = MobileBD.bd.GetItem<Produto>(itemPedido.ProdutoID);
            _representada = MobileBD.bd.GetItem<Representada>(_produto.RepresentadaID);

            // New items show the active grades, and existing items show the edit grades.
            if (itemPedido.IsNovoRegistro())
            {
                _cores = itemPedido.GradesCoresAtivos;
                _tamanhos = itemPedido.GradesTamanhosAtivos;
            }
            else
            {
                _cores = itemPedido.GradesCoresEdicao;
                _tamanhos = itemPedido.GradesTamanhosEdicao;
            }


            _selecionarTudo.Click += SelecionarTudo;

            MontarColunaCores();
            MontarLinhaTamanhos();
            // Rows are built in _cores order and columns in _tamanhos order, matching the index
            // Tags set on the color and size headers.
            MontarTabelaQuantidades();

            // Multiplo is nullable. With a value of 6 the notice reads "Vendido em múltiplos de
            // 6", and with null the notice is hidden.
            if (_produto.Multiplo != null)
            {
                _avisoMultiploTextView.Text = "Vendido em múltiplos de " + _produto.Multiplo.ToString();
                _avisoMultiploTextView.Visibility = ViewStates.Visible;
            }
            else
            {
                _avisoMultiploTextView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Builds one header cell for each color. The Tag holds the row index, which
        /// SelecionarLinha uses to find the row at the same index in _tabelaGrade.
        /// </summary>
        private void MontarColunaCores()
        {
            _colunaCores.RemoveAllViews();
            if (_cores == null)
            {
                return;
            }

            for (int i = 0; i < _cores.Count; i++)
            {
                IGrade cor = _cores.ElementAt(i);
                LinearLayout corLinear = (LinearLayout)LayoutInflater.Inflate(Resource.Layout.grade_celula_fixa, null);

                corLinear.Tag = i;

                corLinear.FindViewById<TextView>(Resource.Id.txt_grades).Text = cor.Texto;

                ImageView corImagem = corLinear.FindViewById<LinearLayout>(Resource.Id.box_relatorio).FindViewById<ImageView>(Resource.Id.cor);

                // A color is prefixed with "#FF" to make it fully opaque, so "00FF00" becomes
                // "#FF00FF00". An empty color falls back to white.
                if (String.IsNullOrEmpty(cor.Cor))
                {
                    corImagem.SetBackgroundColor(Android.Graphics.Color.ParseColor("#FFFFFFFF"));
                }
                else
                {
                    corImagem.SetBackgroundColor(Android.Graphics.Color.ParseColor("#FF" + cor.Cor));
                }

                //Imagem Textura
                if (!string.IsNullOrEmpty(cor.ImagemTexturaBase64))
                {
                    // Only the text after the first comma is decoded as base64. With no comma,
                    // IndexOf gives -1, so +1 makes the start 0 and the whole string is decoded.
                    var tamanho = cor.ImagemTexturaBase64.IndexOf(",") + 1;
                    var imagemString = cor.ImagemTexturaBase64.Substring(tamanho);

                    var imageBytes = Convert.FromBase64String(imagemString);
                    var imagem = Android.Graphics.BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);

                    corImagem.SetImageBitmap(imagem);
                    // When there is a texture, it is drawn over a white background instead of the
                    // grade color.
                    corImagem.SetBackgroundColor(Android.Graphics.Color.White);
                }

                corLinear.Click += SelecionarLinha;

                _colunaCores.AddView(corLinear);
            }
        }

        /// <summary>
        /// Builds one header cell for each size. The Tag holds the column index, which
        /// SelecionarColuna uses to pick the child at that index in every row.
        /// </summary>
        private void MontarLinhaTamanhos()
        {
            _linhaTamanhos.RemoveAllViews();
            if (_tamanhos == null)
            {
                return;
            }

            for (int i = 0; i < _tamanhos.Count; i++)
            {
                IGrade tamanho = _tamanhos.ElementAt(i);
                LinearLayout tamanhoLinear = (LinearLayout)LayoutInflater.Inflate(Resource.Layout.grade_celula_fixa_cabecalho, null);

                tamanhoLinear.Tag = i;

                tamanhoLinear.FindViewById<TextView>(Resource.Id.sem_tamanho).Text = tamanho.Texto;

                tamanhoLinear.Click += SelecionarColuna;

                _linhaTamanhos.AddView(tamanhoLinear);
            }
        }

        /// <summary>
        /// Builds one row for each color and one cell for each size in that row. Each cell's Tag
        /// wraps the GradesKey string of its pair.
        /// </summary>
        private void MontarTabelaQuantidades()
        {
            _tabelaGrade.RemoveAllViews();
            if (_cores == null)
            {
                return;
            }

            for (int i = 0; i < _cores.Count; i++)
            {
                IGrade cor = _cores.ElementAt(i);
                LinearLayout linhaTabela = (LinearLayout)LayoutInflater.Inflate(Resource.Layout.grade_linha_tabela, null);
                LinearLayout tabelaCelulasLinhaTabela = linhaTabela.FindViewById<LinearLayout>(Resource.Id.linha_celula);
                for (int j = 0; j < _tamanhos.Count; ++j)
                {
                    IGrade tamanho = _tamanhos.ElementAt(j);
                    LinearLayout celula = (LinearLayout)LayoutInflater.Inflate(Resource.Layout.grade_celula, null);

                    string gradesKey = new GradesKey(cor, tamanho).ToString();
                    celula.Tag = new CombinacaoGradesWrapper(gradesKey);

                    TextView quantidadeText = celula.FindViewById<TextView>(Resource.Id.quantidade);
                    // Quantidades is read with the indexer, so it must hold a key for every color
                    // and size pair, or a KeyNotFoundException is thrown.
                    FormatarCelula(quantidadeText, CamposDoItemDoPedido.Quantidade.Apresentar(registro.Quantidades[gradesKey]));


                    celula.Click += CelulaClicada;

                    tabelaCelulasLinhaTabela.AddView(celula);
                }

                //Add linha da tabela na GRID
                _tabelaGrade.AddView(linhaTabela);
            }
        }

        /// <summary>
        /// The first click highlights every cell and blanks the label. Later clicks increment the
        /// whole selection until LimparCelulasSelecionadas restores the label and the flag.
        /// </summary>
        private void SelecionarTudo(object sender, EventArgs e)
        {
            if (_primeiroClickTudo)
            {
                LimparCelulasSelecionadas();

                _selecionarTudo.Text = String.Empty;

                for (int i = 0; i < _tabelaGrade.ChildCount; i++)
                {
                    LinearLayout linhaTabela = ((LinearLayout)_tabelaGrade.GetChildAt(i)).FindViewById<LinearLayout>(Resource.Id.linha_celula);
                    for (int j = 0; j < linhaTabela.ChildCount; j++)
                    {
                        LinearLayout celula = (LinearLayout)linhaTabela.GetChildAt(j);
                        celula.SetBackgroundColor(Android.Graphics.Color.LightGoldenrodYellow);
                        _selecionados.Add(celula);
                    }
                    // The flag is set inside the row loop, so with no rows it stays true and each
                    // click runs the selection again.
                    _primeiroClickTudo = false;
                }
            }
            else
            {
                IncrementarSelecionados();
            }
        }

        /// <summary>
        /// The first click on a row selects all its cells, and a repeated click on the same row
        /// increments them.
        /// </summary>
        private void SelecionarLinha(object sender, EventArgs e)
        {
            int indiceLinha = (int)((LinearLayout)sender).Tag;
            LinearLayout linhaTabela = ((LinearLayout)_tabelaGrade.GetChildAt(indiceLinha)).FindViewById<LinearLayout>(Resource.Id.linha_celula);

            if (_primeiroClickLinha != indiceLinha)
            {
                // Clearing resets every tracker, so it must run before the new row index is
                // stored.
                LimparCelulasSelecionadas();
                for (int i = 0; i < linhaTabela.ChildCount; i++)
                {
                    LinearLayout celula = (LinearLayout)linhaTabela.GetChildAt(i);
                    celula.SetBackgroundColor(Android.Graphics.Color.LightGoldenrodYellow);
                    _selecionados.Add(celula);
                }
                _primeiroClickLinha = indiceLinha;

            }
            else
            {
                IncrementarSelecionados();
            }
        }

        /// <summary>
        /// Selects the cell at the same index in every row, and a repeated click on the same column
        /// increments them.
        /// </summary>
        private void SelecionarColuna(object sender, EventArgs e)
        {
            int indiceColuna = (int)((LinearLayout)sender).Tag;

            if (_primeiroClickColuna != indiceColuna)
            {
                LimparCelulasSelecionadas();
                for (int i = 0; i < _tabelaGrade.ChildCount; i++)
                {
                    LinearLayout celula = (LinearLayout)((LinearLayout)_tabelaGrade.GetChildAt(i)).FindViewById<LinearLayout>(Resource.Id.linha_celula).GetChildAt(indiceColuna);
                    celula.SetBackgroundColor(Android.Graphics.Color.LightGoldenrodYellow);
                    _selecionados.Add(celula);
                }
                _primeiroClickColuna = indiceColuna;
            }
            else
            {
                IncrementarSelecionados();
            }
        }

        /// <summary>
        /// Cells are compared by grade key. A second tap on the same cell increments it instead of
        /// selecting it again.
        /// </summary>
        private void CelulaClicada(object sender, EventArgs e)
        {
            LinearLayout celula = (LinearLayout)sender;
            string celulaId = ((CombinacaoGradesWrapper)celula.Tag).Key;

            if (_primeiroClickCelula != celulaId)
            {
                LimparCelulasSelecionadas();
                _primeiroClickCelula = celulaId;
                celula.SetBackgroundColor(Android.Graphics.Color.LightGoldenrodYellow);
                _selecionados.Add(celula);
            }
            else
            {
                IncrementarSelecionados();
            }
        }

        /// <summary>
        /// Grey marks a value that is exactly "0". The unit is appended after it, so "0" with
        /// Unidade "UN" shows "0 UN".
        /// </summary>
        private void FormatarCelula(TextView txt, String val)
        {
            txt.SetTextColor(val == "0" ? Android.Graphics.Color.LightGray : Android.Graphics.Color.Black);
            txt.Text = val + " " + _produto.Unidade;
        }

        /// <summary>
        /// Restores white backgrounds, resets all four trackers and the keypad flag, and sets the
        /// label back. The list is emptied last, after the loop has used it.
        /// </summary>
        private void LimparCelulasSelecionadas()
        {
            CombinacaoGradesWrapper chaveGradeQuantia;
            View celula;
            foreach (LinearLayout item in _selecionados)
            {
                celula = item;
                chaveGradeQuantia = (CombinacaoGradesWrapper)celula.Tag;
                celula.SetBackgroundColor(Android.Graphics.Color.White);
                chaveGradeQuantia.Selected = false;
            }
            _primeiroClickLinha = -1;
            _primeiroClickColuna = -1;
            _primeiroClickTudo = true;
            _primeiroClickCelula = String.Empty;
            _tecladoLimparPrimeiro = true;
            _selecionarTudo.Text = "Selecionar tudo";

            _selecionados.Clear();
        }

        /// <summary>
        /// With an empty selection, a toast is shown and nothing changes. "-", "+", "B" and "C" are
        /// commands, and any other label is passed on as a typed character.
        /// </summary>
        private void BotaoTecladoClicado(object sender, EventArgs e)
        {
            if (_selecionados.Count == 0)
            {
                Toast.MakeText(this, "Nenhuma grade selecionada", ToastLength.Short).Show();
                return;
            }

            TextView botao = (TextView)((LinearLayout)sender).GetChildAt(0);

            switch (botao.Text)
            {
                case "-":
                    DecrementarSelecionados();
                    break;
                case "+":
                    IncrementarSelecionados();
                    break;
                case "B":
                    BackspaceSelecionados();
                    break;
                case "C":
                    ApagarSelecionados();
                    break;
                default:
                    AtualizarSelecionados(botao.Text);
                    break;
            }
        }

        /// <summary>
        /// Subtracts Multiplo, or 1 when there is none, only from values above zero, and then
        /// clamps at zero. Starting at 4 with Multiplo 6 gives -2, which becomes 0, and a value of
        /// 0 stays 0.
        /// </summary>
        private void DecrementarSelecionados()
        {
            CombinacaoGradesWrapper chaveGradeQuantia;
            View celula;
            TextView txt;

            foreach (LinearLayout item in _selecionados)
            {
                celula = item;
                chaveGradeQuantia = (CombinacaoGradesWrapper)celula.Tag;
                txt = celula.FindViewById<TextView>(Resource.Id.quantidade);

                if (registro.Quantidades[chaveGradeQuantia.Key] > 0)
                {
                    decimal incremento = 1.0M;
                    if (_produto.Multiplo.HasValue)
                    {
                        incremento = _produto.Multiplo.Value;
                    }

                    registro.Quantidades[chaveGradeQuantia.Key] -= incremento;
                }
                if (registro.Quantidades[chaveGradeQuantia.Key] < 0)
                {
                    registro.Quantidades[chaveGradeQuantia.Key] = 0;
                }

                FormatarCelula(txt, CamposDoItemDoPedido.Quantidade.Apresentar(registro.Quantidades[chaveGradeQuantia.Key]));
            }
        }

        /// <summary>
        /// Adds Multiplo, or 1, to each selected cell with no upper limit here. ValidarDados later
        /// rejects totals above 999999.99.
        /// </summary>
        private void IncrementarSelecionados()
        {
            CombinacaoGradesWrapper chaveGradeQuantia;
            View celula;
            TextView txt;

            foreach (LinearLayout item in _selecionados)
            {
                celula = item;
                chaveGradeQuantia = (CombinacaoGradesWrapper)celula.Tag;
                txt = celula.FindViewById<TextView>(Resource.Id.quantidade);


                decimal incremento = 1.0M;
                if(_produto.Multiplo.HasValue)
                {
                    incremento = _produto.Multiplo.Value;
                }
                registro.Quantidades[chaveGradeQuantia.Key] += incremento;
                FormatarCelula(txt, CamposDoItemDoPedido.Quantidade.Apresentar(registro.Quantidades[chaveGradeQuantia.Key]));
            }
        }

        /// <summary>
        /// Reads the cell text back through AplicarMascara and drops its last character, and an
        /// empty result becomes "0". So "12" becomes "1", and "1" becomes "" and then "0".
        /// </summary>
        private void BackspaceSelecionados()
        {
            CombinacaoGradesWrapper chaveGradeQuantia;
            View celula;
            TextView txt;
            String val;

            foreach (LinearLayout item in _selecionados)
            {
                celula = item;
                chaveGradeQuantia = (CombinacaoGradesWrapper)celula.Tag;
                txt = celula.FindViewById<TextView>(Resource.Id.quantidade);


                val = AplicarMascara.Executar(CamposEnum.Quantidade, txt.Text, String.Empty, -1);
                val = val.Substring(0, val.Length - 1);
                val = val == "" ? "0" : val;

                // The stored value is rounded from the string, while the cell shows that string as
                // it is.
                registro.Quantidades[chaveGradeQuantia.Key] = CamposDoItemDoPedido.Quantidade.Arredondar(val);
                FormatarCelula(txt, val);
            }
        }

        /// <summary>
        /// Sets every selected quantity to zero and redraws each cell.
        /// </summary>
        private void ApagarSelecionados()
        {
            CombinacaoGradesWrapper chaveGradeQuantia;
            View celula;
            TextView txt;

            foreach (LinearLayout item in _selecionados)
            {
                celula = item;
                chaveGradeQuantia = (CombinacaoGradesWrapper)celula.Tag;
                txt = celula.FindViewById<TextView>(Resource.Id.quantidade);

                registro.Quantidades[chaveGradeQuantia.Key] = 0;
                FormatarCelula(txt, CamposDoItemDoPedido.Quantidade.Apresentar(registro.Quantidades[chaveGradeQuantia.Key]));
            }
        }

        /// <summary>
        /// Appends the typed character to each selected cell. The first character after a new
        /// selection zeroes the cells first.
        /// </summary>
        private void AtualizarSelecionados(String v)
        {
            if (_tecladoLimparPrimeiro)
            {
                ApagarSelecionados();
                _tecladoLimparPrimeiro = false;
            }

            CombinacaoGradesWrapper chaveGradeQuantia;
            View celula;
            TextView txt;
            String val;
            foreach (LinearLayout item in _selecionados)
            {
                celula = item;
                chaveGradeQuantia = (CombinacaoGradesWrapper)celula.Tag;
                txt = celula.FindViewById<TextView>(Resource.Id.quantidade);
                int casasDecimaisPreco = Sessao.sessao.EmpresaLogada.CasasDecimaisQuantidade;

                val = "";

                try
                {
                    val = AplicarMascara.Executar(CamposEnum.Quantidade, txt.Text, String.Empty, -1);
                    // A bare "0" becomes "" so the digit replaces it: typing 5 gives "5", not
                    // "05".
                    val = val == "0" ? "" : val;
                    // The new character is inserted at the end of the current text, at position
                    // val.Length.
                    val = AplicarMascara.Executar(CamposEnum.Quantidade, val, v, val.Length);

                    registro.Quantidades[chaveGradeQuantia.Key] = CamposDoItemDoPedido.Quantidade.Arredondar(val);
                }
                catch (Exception)
                {
                    registro.Quantidades[chaveGradeQuantia.Key] = CamposDoItemDoPedido.Quantidade.Arredondar("0");
                }

                FormatarCelula(txt, val);
            }
        }

        /// <summary>
        /// Each value must be a whole multiple of Multiplo. With Multiplo 6, a value of 8 leaves a
        /// remainder of 2 and is rejected, while 0 passes.
        /// </summary>
        protected override bool ValidarDados()
        {
            if (_produto.Multiplo != null)
            {
                foreach (var keyValue in registro.Quantidades)
                {
                    if (keyValue.Value % _produto.Multiplo != 0)
                    {
                        Toast.MakeText(this, $"Informe uma quantidade múltipla de {_produto.Multiplo}", ToastLength.Long).Show();
                        return false;
                    }
                }
            }

            // This runs before Quantidade is read, so the total is checked after the grade data
            // has been refreshed.
            registro.AtualizarStringGradesEQuantidade();
            decimal qtd = registro.Quantidade;
            Toast toast = null;
            // Each failing check overwrites toast, so only the last failure is shown. A total of 0
            // that is also over the stock shows only the stock message.
            if (qtd <= 0)
            {
                toast = Toast.MakeText(this, "Informe a quantidade.", ToastLength.Short);
            }
            if (qtd > 999999.99M)
            {
                toast = Toast.MakeText(this, "Quantidade máxima excedida.", ToastLength.Short);
            }
            // The stock check applies only when the representada controls stock, an integration
            // configuration exists and it blocks products without stock.
            if (_representada.ControlarEstoque && Sessao.sessao.ConfiguracaoIntegracao != null &&
                Sessao.sessao.ConfiguracaoIntegracao.BloquearProdutosSemEstoque &&
                !_produto.SaldoDisponivel(qtd))
            {
                toast = Toast.MakeText(this, "Quantidade maior que estoque disponível.", ToastLength.Short);
            }
            if (toast != null)
            {
                toast.Show();
                // The worker clears the local toast reference after two seconds. Validation has
                // already returned false by then.
                ThreadPool.QueueUserWorkItem(o =>
                {
                    Thread.Sleep(2000);
                    toast = null;
                });
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the grid as JSON under the key that CarregarDados reads.
        /// </summary>
        protected override void SalvarRegistro(ItemPedido itemPedido)
        {
            Intent.PutExtra("DicionarioGradeQuantidade", JsonConvert.SerializeObject(registro.Quantidades));
        }

        /// <summary>
        /// Pausing writes the same extra, so a later CarregarDados on this Intent gets the edited
        /// quantities.
        /// </summary>
        protected override void OnPause()
        {
            Intent.PutExtra("DicionarioGradeQuantidade", JsonConvert.SerializeObject(registro.Quantidades));
            base.OnPause();
        }

        /// <summary>
        /// Deleting is not offered from this screen, and ExcluirRegistro does nothing.
        /// </summary>
        protected override bool PermiteExcluir(ItemPedido itemPedido)
        {
            return false;
        }

        protected override void ExcluirRegistro(ItemPedido itemPedido)
        {
        }
    }
}
