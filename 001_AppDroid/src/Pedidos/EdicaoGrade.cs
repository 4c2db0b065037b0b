/*
 * Lets the user edit the quantities of one order item across a grid of colors and sizes, one
 * amount per color/size combination. CarregarDados loads the product, its supplier and the grade
 * lists, then CarregarListasGrades builds one tappable row per color and per size. The user
 * selects grades, types a number, and DefinirQuantidadesClicado adds it to every selected
 * combination in registro.Quantidades. Edit and remove act on rows selected in the quantity list
 * instead. AtualizarCombinacoesGrades rebuilds that list from the dictionary after each change,
 * and SalvarRegistro puts the dictionary back on the Intent as JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Widget;
using App.Droid;
using App.Droid.Extensions;
using App.Droid.Utils;
using Core.CasasDecimais;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura.Validacao;
using Core.Pedidos;
using Core.Produtos;
using Core.Produtos.Grades;
using Core.Representadas;
using Java.Lang;
using Newtonsoft.Json;
using App.Droid.Menu;

namespace App.Droid.Pedidos
{
    /// <summary>
    /// Orientation, screen size and keyboard changes are handled without recreating the activity,
    /// so the selection flags, counters and inflated rows kept in fields survive a rotation.
    /// </summary>
    [Activity(Label = "EdicaoGrade", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class EdicaoGrade : Utils.EdicaoActivity<ItemPedido>
    {
        /// <summary>
        /// Grade lists shown on screen, taken from the item's active grades for a new record or its
        /// edit grades otherwise; a null list hides that whole section.
        /// </summary>
        List<IGrade> _cores;
        List<IGrade> _tamanhos;

        LinearLayout _layoutCores;
        LinearLayout _layoutTamanhos;
        LinearLayout _listaQuantidades;
        LinearLayout _botaoSelecionarTodasCores;
        LinearLayout _botaoSelecionarTodosTamanhos;
        Button _botaoAdicionarQuantidades;
        Button _botaoEditarQuantidades;
        Button _botaoRemoverQuantidades;
        RelativeLayout _tituloListaCores;
        RelativeLayout _tituloListaTamanhos;
        RelativeLayout _layout_adicionado;
        TextView _nenhumaQuantidade;
        TextView avisoMultiploTextView;

        /// <summary>
        /// Filled by MontarCombinaçõesGrades from the rows' Selected flags just before quantities
        /// are applied, and reset to empty by LimparSelecaoGrades.
        /// </summary>
        List<IGrade> _coresSelecionadas;
        List<IGrade> _tamanhosSelecionados;
        Representada _representada;
        Produto _produto;

        /// <summary>
        /// These counters must match the number of rows whose wrapper has Selected set, because the
        /// select-all handlers compare them with the list sizes to decide whether to mark or
        /// unmark.
        /// </summary>
        int qtdCoresSelecionadas;
        int qtdTamanhosSelecionados;
        int qtdQuantidadesSelecionadas;
        /// <summary>
        /// Number of combination rows with a quantity above zero, set by
        /// AtualizarCombinacoesGrades; TodasQuantidadesSelecionadas compares
        /// qtdQuantidadesSelecionadas with it.
        /// </summary>
        int qtdCombinacoes;

        protected override int BuscarLayout()
        {
            return Resource.Layout.activity_cadastro_grade;
        }

        protected override void ConfigurarCampos()
        {
            this.Title = "Edição de Grades";

            //Lista de Grades
            _layoutCores = FindViewById<LinearLayout>(Resource.Id.layoutCores);
            _layoutTamanhos = FindViewById<LinearLayout>(Resource.Id.layoutTamanhos);
            _listaQuantidades = FindViewById<LinearLayout>(Resource.Id.listaQuantidades);
            _botaoAdicionarQuantidades = FindViewById<Button>(Resource.Id.botaoAdicionarQuantidades);
            _botaoEditarQuantidades = FindViewById<Button>(Resource.Id.botaoEditarQuantidades);
            _botaoRemoverQuantidades = FindViewById<Button>(Resource.Id.botaoRemoverQuantidades);
            _tituloListaCores = FindViewById<RelativeLayout>(Resource.Id.tituloListaCores);
            _tituloListaTamanhos = FindViewById<RelativeLayout>(Resource.Id.tituloListaTamanhos);
            _nenhumaQuantidade = FindViewById<TextView>(Resource.Id.nenhumaQuantidade);
            avisoMultiploTextView = FindViewById<TextView>(Resource.Id.avisoDeMultiplo);
            _layout_adicionado = FindViewById<RelativeLayout>(Resource.Id.layoutAdicionado);
            

            // Each handler is removed before it is added, so a second call to ConfigurarCampos
            // leaves one subscription per button instead of firing the handler twice per click.
            _botaoAdicionarQuantidades.Click -= DefinirQuantidadesClicado;
            _botaoAdicionarQuantidades.Click += DefinirQuantidadesClicado;

            _botaoEditarQuantidades.Click -= EditarQuantidadesClicado;
            _botaoEditarQuantidades.Click += EditarQuantidadesClicado;

            _botaoRemoverQuantidades.Click -= RemoverQuantidadesClicado;
            _botaoRemoverQuantidades.Click += RemoverQuantidadesClicado;
        }

        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.menu_salvar_excluir, menu);

            return base.OnCreateOptionsMenu(menu);
        }


        protected override void CarregarDados(ItemPedido itemPedido)
        {
            // A new record has no product yet, so the product id comes from the Intent extra, with
            // 0 when the extra is absent.
            if (itemPedido.IsNovoRegistro())
            {
                itemPedido.ProdutoID = Intent.GetIntExtra("ProdutoID", 0);
            }

            //Recupera as grades quantidades do intent
            var dicionarioString = Intent.GetStringExtra("DicionarioGradeQuantidade");
            // When the caller passes a JSON dictionary, it replaces the item's Quantidades; this
            // is the same key that SalvarRegistro writes, so the grid can round-trip between
            // activities.
            if (dicionarioString != null)
            {
                itemPedido.Quantidades = JsonConvert.DeserializeObject<Dictionary<string, decimal>>(dicionarioString);
            }

            // The representada is looked up through the product, so _produto must be found here;
            // ValidarDados later reads its ControlarEstoque flag.
            _produto = MobileBD.bd.GetItem<Produto>(itemPedido.ProdutoID);
            _representada = MobileBD.bd.GetItem<Representada>(_produto.RepresentadaID);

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

            CarregarListasGrades();

            // The multiple notice is shown only when the product defines Multiplo; the same text
            // is reused as the keypad message in the add and edit handlers.
            if (_produto.Multiplo != null)
            {
                avisoMultiploTextView.Text = $"Vendido em múltiplos de {_produto.Multiplo}";
                avisoMultiploTextView.Visibility = Android.Views.ViewStates.Visible;
            }
            else
            {
                avisoMultiploTextView.Visibility = Android.Views.ViewStates.Gone;

            }

        }

        /// <summary>
        /// Rebuilds both grade lists from scratch (RemoveAllViews) and then refreshes the quantity
        /// list, so it can be called again without leaving duplicate rows.
        /// </summary>
        private void CarregarListasGrades()
        {
            //Cores
            if (_cores != null)
            {
                _tituloListaCores.Visibility = Android.Views.ViewStates.Visible;
                _layoutCores.Visibility = Android.Views.ViewStates.Visible;

                bool primeiroItem = true;

                _layoutCores.RemoveAllViews();
                // With two or more colors, a "select all" row is inserted at child index 0 with no
                // Tag. The handlers that walk _layoutCores rely on this: TodasCoresClicada starts
                // at index 1, and the others skip rows whose Tag is null.
                if (_cores.Count >= 2)
                {
                    LinearLayout cor2 = (LinearLayout)this.LayoutInflater.Inflate(Resource.Layout.activity_cadastro_item_grade, null);
                    primeiroItem = false;

                    cor2.FindViewById<LinearLayout>(Resource.Id.itemGradeRepresentada).Visibility = Android.Views.ViewStates.Gone;
                    TextView nomecor2 = cor2.FindViewById<TextView>(Resource.Id.textViewGrade);
                    nomecor2.Text = "Marcar todas as cores";
                    nomecor2.SetTextColor(this.ObterCor(Resource.Color.lightBlue));

                    cor2.Click -= TodasCoresClicada;
                    cor2.Click += TodasCoresClicada;

                    _botaoSelecionarTodasCores = cor2;
                    _layoutCores.AddView(cor2);
                }

                if (_cores.Count == 1)
                {
                    primeiroItem = false;
                }


                foreach(IGrade cor in _cores)
                {
                    LinearLayout cor1 = (LinearLayout)this.LayoutInflater.Inflate(Resource.Layout.activity_cadastro_item_grade, null);

                    if (primeiroItem)
                    {
                        primeiroItem = false;
                        cor1.FindViewById<LinearLayout>(Resource.Id.itemGradeRepresentada).Visibility = Android.Views.ViewStates.Gone;
                    }

                    TextView nomecor1 = cor1.FindViewById<TextView>(Resource.Id.textViewGrade);
                    nomecor1.Text = cor.Texto;

                    LinearLayout cores = cor1.FindViewById<LinearLayout>(Resource.Id.linearCores);
                    ImageView imagemCor = cores.FindViewById<ImageView>(Resource.Id.imageViewCor);

                    // An empty Cor string leaves the color swatch hidden; any other value shows
                    // it, using white when Cor is null or the stored hex prefixed with an opaque
                    // alpha byte.
                    if (cor.Cor != string.Empty)
                    {
                        if (string.IsNullOrEmpty(cor.Cor))
                        {
                            imagemCor.SetBackgroundColor(Android.Graphics.Color.ParseColor("#FFFFFFFF"));
                        }
                        else
                        {
                            imagemCor.SetBackgroundColor(Android.Graphics.Color.ParseColor("#FF" + cor.Cor));
                        }
                        cores.Visibility = Android.Views.ViewStates.Visible;
                    }

                    // A texture image, when present, takes the place of the solid color.
                    // Everything up to the first comma is dropped, so "data:image/png;base64,AAAA"
                    // decodes only "AAAA"; with no comma, IndexOf gives -1, the start becomes 0
                    // and the whole string is decoded.
                    if (!string.IsNullOrEmpty(cor.ImagemTexturaBase64))
                    {

                        string testeTextura = cor.ImagemTexturaBase64.Substring(cor.ImagemTexturaBase64.IndexOf(",") + 1);
                        byte[] textura = Convert.FromBase64String(testeTextura);
                        Android.Graphics.Bitmap decodedTextura = Android.Graphics.BitmapFactory.DecodeByteArray(textura, 0, textura.Length);

                        imagemCor.SetImageBitmap(decodedTextura);
                        imagemCor.SetBackgroundColor(Android.Graphics.Color.White);
                    }

                    cor1.Click -= GradeClicada;
                    cor1.Click += GradeClicada;

                    // The wrapper in Tag holds the grade and its Selected flag; every selection
                    // handler reads and writes state through this Tag, not through the view's own
                    // Selected property.
                    var corWrapper = new GradeWrapper(cor);
                    cor1.Tag = corWrapper;

                    _layoutCores.AddView(cor1);
                }
            }
            else
            {
                _tituloListaCores.Visibility = Android.Views.ViewStates.Gone;
                _layoutCores.Visibility = Android.Views.ViewStates.Gone;
            }


            //Tamanhos
            if (_tamanhos != null)
            {
                _tituloListaTamanhos.Visibility = Android.Views.ViewStates.Visible;
                _layoutTamanhos.Visibility = Android.Views.ViewStates.Visible;

                bool primeiroItem = true;


                _layoutTamanhos.RemoveAllViews();
                // Same layout as the colors: with two or more sizes a Tag-less "select all" row
                // sits at index 0. Size rows get no color swatch.
                if (_tamanhos.Count >= 2)
                {
                    LinearLayout tamanho2 = (LinearLayout)this.LayoutInflater.Inflate(Resource.Layout.activity_cadastro_item_grade, null);

                    primeiroItem = false;

                    tamanho2.FindViewById<LinearLayout>(Resource.Id.itemGradeRepresentada).Visibility = Android.Views.ViewStates.Gone;

                    TextView nometamanho2 = tamanho2.FindViewById<TextView>(Resource.Id.textViewGrade);
                    nometamanho2.Text = "Marcar todos os tamanhos";
                    nometamanho2.SetTextColor(this.ObterCor(Resource.Color.lightBlue));

                    tamanho2.Click -= TodosTamanhosClicado;
                    tamanho2.Click += TodosTamanhosClicado;

                    _botaoSelecionarTodosTamanhos = tamanho2;
                    _layoutTamanhos.AddView(tamanho2);
                }

                if (_tamanhos.Count == 1)
                {
                    primeiroItem = false;
                }


                foreach (IGrade tamanho in _tamanhos)
                {
                    LinearLayout tamanho1 = (LinearLayout)this.LayoutInflater.Inflate(Resource.Layout.activity_cadastro_item_grade, null);

                    if (primeiroItem)
                    {
                        primeiroItem = false;
                        tamanho1.FindViewById<LinearLayout>(Resource.Id.itemGradeRepresentada).Visibility = Android.Views.ViewStates.Gone;
                    }

                    TextView nometamanho1 = tamanho1.FindViewById<TextView>(Resource.Id.textViewGrade);
                    nometamanho1.Text = tamanho.Texto;

                    tamanho1.Click -= GradeClicada;
                    tamanho1.Click += GradeClicada;
                    

                    var tamanhoWrapper = new GradeWrapper(tamanho);
                    tamanho1.Tag = tamanhoWrapper;

                    _layoutTamanhos.AddView(tamanho1);
                }
            }
            else
            {
                _tituloListaTamanhos.Visibility = Android.Views.ViewStates.Gone;
                _layoutTamanhos.Visibility = Android.Views.ViewStates.Gone;
            }

            //Combinações de Grades
            AtualizarCombinacoesGrades();
        }

        /// <summary>
        /// Toggles every color row. If all colors are already selected it unselects them all;
        /// otherwise it selects only the unselected ones. Example: with 3 colors and 2 selected,
        /// only the third is clicked, the counter reaches 3 and the label becomes "Desmarcar todas
        /// as cores".
        /// </summary>
        void TodasCoresClicada(object sender, System.EventArgs e)
        {
            bool marcarTodas = true;
            TextView tv = _botaoSelecionarTodasCores.FindViewById<TextView>(Resource.Id.textViewGrade);

            if (qtdCoresSelecionadas == _cores.Count)
            {
                marcarTodas = false;
            }

            // Starts at 1 to skip the select-all row itself, which has no GradeWrapper in its Tag.
            for (int i = 1; i < _layoutCores.ChildCount; i++)
            {
                var grade = (LinearLayout)_layoutCores.GetChildAt(i);
                var wrapper = (GradeWrapper)grade.Tag;

                if (marcarTodas && !wrapper.Selected)
                {
                    // Each row goes through GradeClicada, so the flag, the check icon and the
                    // counter stay in step.
                    GradeClicada(grade, null);
                }

                if (!marcarTodas && wrapper.Selected)
                {
                    GradeClicada(grade, null);
                }

            }
              
            
            if (!marcarTodas)
            {
                // Sets the counter to zero directly after a full unselect, even though each
                // GradeClicada call has already decremented it.
                qtdCoresSelecionadas = 0;
            }

            // GradeClicada has already set this label from string resources; this overwrites it
            // with literal text based on the final count.
            if (qtdCoresSelecionadas == _cores.Count)
            {
                tv.Text = "Desmarcar todas as cores";
            }
            else
            {
                tv.Text = "Marcar todas as cores";
            }
        }

        /// <summary>
        /// Same toggle as TodasCoresClicada, applied to the size rows and qtdTamanhosSelecionados.
        /// </summary>
        void TodosTamanhosClicado(object sender, System.EventArgs e)
        {
            bool marcarTodas = true;
            TextView tv = _botaoSelecionarTodosTamanhos.FindViewById<TextView>(Resource.Id.textViewGrade);

            if (qtdTamanhosSelecionados == _tamanhos.Count)
            {
                marcarTodas = false;
            }

            for (int i = 1; i < _layoutTamanhos.ChildCount; i++)
            {
                var grade = (LinearLayout)_layoutTamanhos.GetChildAt(i);
                var wrapper = (GradeWrapper)grade.Tag;

                if (marcarTodas && !wrapper.Selected)
                {
                    GradeClicada(grade, null);
                }

                if (!marcarTodas && wrapper.Selected)
                {
                    GradeClicada(grade, null);
                }

            }


            if (!marcarTodas)
            {
                qtdTamanhosSelecionados = 0;
            }

            if (qtdTamanhosSelecionados == _tamanhos.Count)
            {
                tv.Text = "Desmarcar todos os tamanhos";
            }
            else
            {
                tv.Text = "Marcar todos os tamanhos";
            }
        }

        /// <summary>
        /// Flips one grade row between selected and unselected: it updates the wrapper flag, the
        /// view state, the check icon and the color or size counter, chosen by the grade's Tipo.
        /// Any Tipo other than Cor is counted as a size.
        /// </summary>
        protected void GradeClicada(object sender, System.EventArgs e)
        {
            var item = (LinearLayout)sender;
            var wrapper = (GradeWrapper)item.Tag;
            var imagemSelecionado = item.FindViewById<ImageView>(Resource.Id.imageViewSelecionado);

            if (!wrapper.Selected)
            {
                wrapper.Selected = true;
                item.Selected = true;
                imagemSelecionado.Visibility = Android.Views.ViewStates.Visible;
                if (wrapper.Value.Tipo == TipoGrade.Cor)
                    qtdCoresSelecionadas += 1;
                else
                    qtdTamanhosSelecionados += 1;
            }
            else
            {
                wrapper.Selected = false;
                item.Selected = false;
                imagemSelecionado.Visibility = Android.Views.ViewStates.Invisible;
                if (wrapper.Value.Tipo == TipoGrade.Cor)
                    qtdCoresSelecionadas -= 1;
                else
                    qtdTamanhosSelecionados -= 1;
            }

            // The select-all rows exist only when a list has two or more entries, so the labels
            // are refreshed only when those fields have been set.
            if (_botaoSelecionarTodasCores != null)
            {
                TextView tv = _botaoSelecionarTodasCores.FindViewById<TextView>(Resource.Id.textViewGrade);
                if (qtdCoresSelecionadas != _cores.Count)
                {
                    tv.SetText(Resource.String.marcar_todas_as_cores);
                }
                else
                {
                    tv.SetText(Resource.String.desmarcar_todas_as_cores);
                }
            }

            if (_botaoSelecionarTodosTamanhos != null)
            {
                TextView tv = _botaoSelecionarTodosTamanhos.FindViewById<TextView>(Resource.Id.textViewGrade);
                if (qtdTamanhosSelecionados != _tamanhos.Count)
                {
                    tv.SetText(Resource.String.marcar_todos_os_tamanhos);
                }
                else
                {
                    tv.SetText(Resource.String.desmarcar_todos_os_tamanhos);
                }
            }

        }

        /// <summary>
        /// Gathers the selected grades, asks for a quantity on the numeric keypad, and adds it to
        /// every matching combination. The add happens inside the keypad callback, so it runs after
        /// the user confirms.
        /// </summary>
        protected void DefinirQuantidadesClicado(object sender, EventArgs e)
        {
            MontarCombinaçõesGrades();

            // Empty selections are rejected only for a dimension the item actually has; a product
            // whose GradesCores is null can be filled with sizes alone, and the same holds the
            // other way round.
            if (_coresSelecionadas.Count == 0 && registro.GradesCores != null)
            {
                Toast.MakeText(this, "Selecione ao menos uma cor", ToastLength.Short).Show();
                return;
            }
            if (_tamanhosSelecionados.Count == 0 && registro.GradesTamanhos != null)
            {
                Toast.MakeText(this, "Selecione ao menos um tamanho", ToastLength.Short).Show();
                return;
            }

            string msg = null;
            if (_produto.Multiplo.HasValue)
            {
                msg = $"Vendido em múltiplos de {_produto.Multiplo}";
            }

            TecladoUtils.MostrarTecladoNumerico(this, msg, (val) => {

                // qtd is the rounded value of the typed text used for the sums, while the multiple
                // check below runs on the raw text.
                var qtd = CamposDoItemDoPedido.Quantidade.Arredondar(val);

                if (ValorMultiploValido(val))
                {
                    // With both dimensions selected, every pair gets the amount. Example: 2 colors
                    // × 3 sizes updates 6 keys, and a key holding 6 becomes 18 after typing 12.
                    // The key built by GradesKey.ToString() must already exist in Quantidades,
                    // because the dictionary indexer with += throws on a missing key.
                    if (_coresSelecionadas.Count > 0 && _tamanhosSelecionados.Count > 0)
                    {
                        for (int i = 0; i < _coresSelecionadas.Count; i++)
                        {
                            for (int j = 0; j < _tamanhosSelecionados.Count; j++)
                            {
                                var gradeKey = new GradesKey(_coresSelecionadas[i], _tamanhosSelecionados[j]);
                                registro.Quantidades[gradeKey.ToString()] += qtd;
                            }
                        }
                    }
                    else
                    {
                        // Only one dimension is selected, so each key is built with null on the
                        // other side, according to the grade's Tipo.
                        var lista = _coresSelecionadas.Count > 0 ? _coresSelecionadas : _tamanhosSelecionados;
                        for (int i = 0; i < lista.Count; i++)
                        {
                            GradesKey gradeKey;
                            if (lista[i].Tipo == TipoGrade.Cor)
                            {
                                gradeKey = new GradesKey(lista[i], null);
                            }
                            else
                            {
                                gradeKey = new GradesKey(null, lista[i]);
                            }
                            registro.Quantidades[gradeKey.ToString()] += qtd;
                        }

                    }

                    // The list is rebuilt and the selection cleared only when the value passed the
                    // multiple check; a rejected value leaves the grade selection in place.
                    AtualizarCombinacoesGrades();
                    LimparSelecaoGrades();
                }

                registro.AtualizarStringGradesEQuantidade();
            });
        }

        /// <summary>
        /// Returns true when the product has no Multiplo. Otherwise it runs ValidacaoMultiplo on
        /// the raw text, shows its error message in a long toast and returns false when the text
        /// fails.
        /// </summary>
        private bool ValorMultiploValido(string valor)
        {
            if (_produto.Multiplo != null)
            {
                var validacao = new ValidacaoMultiplo((decimal)_produto.Multiplo);
                var erroValidacao = validacao.Validar(valor);

                if (erroValidacao != null)
                {
                    Android.Widget.Toast.MakeText(this, erroValidacao.Erro, Android.Widget.ToastLength.Long).Show();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces the quantity of the selected combination rows with the typed value. Unlike
        /// adding, it overwrites instead of summing and uses the parsed number without the
        /// Arredondar step.
        /// </summary>
        void EditarQuantidadesClicado(object sender, EventArgs e)
        {
            var combinacoesSelecionadas = new List<string>();

            for (int i = 0; i < _listaQuantidades.ChildCount; i++)
            {
                // Row 0 can be the Tag-less "Selecionar tudo" row, so a null Tag is skipped.
                var combinacaoGrade = (CombinacaoGradesWrapper)((LinearLayout)_listaQuantidades.GetChildAt(i)).Tag;
                if (combinacaoGrade != null)
                {
                    if (combinacaoGrade.Selected)
                    {
                        combinacoesSelecionadas.Add(combinacaoGrade.Key);
                    }
                }
            }

            if (combinacoesSelecionadas.Count == 0)
            {
                Toast.MakeText(this, "Nenhuma quantidade selecionada", ToastLength.Short).Show();
                return;
            }

            string msg = null;
            if (_produto.Multiplo.HasValue)
            {
                msg = $"Vendido em múltiplos de {_produto.Multiplo}";
            }

            TecladoUtils.MostrarTecladoNumerico(this, msg, (val) => {

                // Nothing is written if the multiple check fails or the text does not parse as a
                // decimal, but the list is still rebuilt and the selections cleared afterwards.
                if (ValorMultiploValido(val) && decimal.TryParse(val, out decimal number))
                {
                    foreach (var key in combinacoesSelecionadas)
                    {
                        registro.Quantidades[key] = number;
                    }
                }

                registro.AtualizarStringGradesEQuantidade();

                AtualizarCombinacoesGrades();
                LimparSelecaoGrades();
            });
        }

        /// <summary>
        /// Sets the selected combinations to zero instead of deleting their keys; the entries stay
        /// in Quantidades but drop out of the list, because AtualizarCombinacoesGrades shows only
        /// values above zero.
        /// </summary>
        void RemoverQuantidadesClicado(object sender, EventArgs e)
        {
            var combinacoesSelecionadas = new List<string>();

            for (int i = 0; i < _listaQuantidades.ChildCount; i++)
            {
                var combinacaoGrade = (CombinacaoGradesWrapper)((LinearLayout)_listaQuantidades.GetChildAt(i)).Tag;
                if (combinacaoGrade != null)
                {
                    if (combinacaoGrade.Selected)
                    {
                        combinacoesSelecionadas.Add(combinacaoGrade.Key);
                    }
                }
            
            }

            if (combinacoesSelecionadas.Count == 0)
            {
                Toast.MakeText(this, "Nenhuma quantidade selecionada", ToastLength.Short).Show();
                return;
            }

            foreach (var key in combinacoesSelecionadas)
            {
                registro.Quantidades[key] = 0;
            }

            registro.AtualizarStringGradesEQuantidade();

            AtualizarCombinacoesGrades();
            LimparSelecaoGrades();
        }

        /// <summary>
        /// Rebuilds the quantity list from registro.Quantidades, one row per key whose value is
        /// above zero. Each key string is turned back into a GradesKey to show its readable name.
        /// Because the rows are inflated fresh on every call, adding SelecionarItem with += does
        /// not stack handlers.
        /// </summary>
        private void AtualizarCombinacoesGrades()
        {
            _listaQuantidades.RemoveAllViews();
            qtdCombinacoes = 0;

            for (int i = 0; i < registro.Quantidades.Keys.Count; i++)
            {
                var key = registro.Quantidades.Keys.ElementAt(i);

                if (registro.Quantidades[key] > 0)
                {
                    var gradesKey = new GradesKey(key);
                    LinearLayout item = (LinearLayout)this.LayoutInflater.Inflate(Resource.Layout.activity_cadastro_item_grade_quantidade, null);

                    TextView nomeTamanhoCor = item.FindViewById<TextView>(Resource.Id.textViewGrade);
                    TextView qtdTamanhoCor = item.FindViewById<TextView>(Resource.Id.subTextViewGrade);

                    nomeTamanhoCor.Text = gradesKey.NomeExtenso();
                    qtdTamanhoCor.Text = CamposDoItemDoPedido.Quantidade.Apresentar(registro.Quantidades[key]);
                    // Quantity text is formatted by the quantity field and followed by the
                    // product's unit.
                    qtdTamanhoCor.Text = qtdTamanhoCor.Text + " " + _produto.Unidade;

                    item.Tag = new CombinacaoGradesWrapper(key);
                    item.Click += SelecionarItem;

                    _listaQuantidades.AddView(item);

                    qtdCombinacoes += 1;
                }
            }

            _listaQuantidades.Visibility = Android.Views.ViewStates.Visible;

            if (_listaQuantidades.ChildCount > 0)
            {
                _nenhumaQuantidade.Visibility = Android.Views.ViewStates.Gone;
                _layout_adicionado.Visibility = Android.Views.ViewStates.Visible;
                // With two or more combination rows, a "Selecionar tudo" row with no Tag is
                // inserted at index 0, which is why TodasQuantidadesSelecionadas starts its loop
                // at 1.
                if (_listaQuantidades.ChildCount >= 2)
                {
                    LinearLayout item = (LinearLayout)this.LayoutInflater.Inflate(Resource.Layout.activity_cadastro_item_grade_quantidade, null);
                    TextView nomeTamanhoCor = item.FindViewById<TextView>(Resource.Id.textViewGrade);

                    nomeTamanhoCor.Text = "Selecionar tudo";
                    nomeTamanhoCor.SetTextColor(this.ObterCor(Resource.Color.lightBlue));


                    item.FindViewById<TextView>(Resource.Id.subTextViewGrade).Visibility = Android.Views.ViewStates.Gone;

                    item.Click += TodasQuantidadesSelecionadas;

                    _listaQuantidades.AddView(item, 0);

                    _scrollViewCadastro = FindViewById(Resource.Id.scrollView_edicao) as ScrollView;

                    // The scroll waits 500 ms on a pool thread and then runs on the UI thread,
                    // because views may only be touched there; y = 10000 pushes the scroll view
                    // toward its bottom so the new rows come into view.
                    System.Threading.ThreadPool.QueueUserWorkItem(o => {
                        System.Threading.Thread.Sleep(500);

                        this.RunOnUiThread(() => {
                            _scrollViewCadastro.SmoothScrollTo(0, 10000);
                        });
                    });
                }
            }
            else
            {
                _nenhumaQuantidade.Visibility = Android.Views.ViewStates.Visible;
                _layout_adicionado.Visibility = Android.Views.ViewStates.Gone;
            }

            
            
        }


        /// <summary>
        /// Selects every combination row, or unselects them all when qtdQuantidadesSelecionadas
        /// already equals qtdCombinacoes, by routing each row through SelecionarItem.
        /// </summary>
        void TodasQuantidadesSelecionadas(object sender, System.EventArgs e)
        {
            bool marcarTodas = true;

            if (qtdQuantidadesSelecionadas == qtdCombinacoes)
            {
                marcarTodas = false;
            }

            for (int i = 1; i < _listaQuantidades.ChildCount; i++)
            {
                var combinacaoGrade = (LinearLayout)_listaQuantidades.GetChildAt(i);
                var wrapper = (CombinacaoGradesWrapper)combinacaoGrade.Tag;

                if (marcarTodas && !wrapper.Selected)
                {
                    SelecionarItem(combinacaoGrade, null);
                }

                if (!marcarTodas && wrapper.Selected)
                {
                    SelecionarItem(combinacaoGrade, null);
                }

            }


            if (!marcarTodas)
            {
                qtdQuantidadesSelecionadas = 0;
            }
        }

        /// <summary>
        /// Flips one combination row, keeping the wrapper flag, the view state, the check icon and
        /// qtdQuantidadesSelecionadas in step.
        /// </summary>
        private void SelecionarItem(object sender, EventArgs e)
        {
            var item = (LinearLayout)sender;
            var wrapper = (CombinacaoGradesWrapper)item.Tag;
            var imagemSelecionado = item.FindViewById<ImageView>(Resource.Id.imageViewSelecionado);

            if (!wrapper.Selected)
            {
                item.Selected = true;
                wrapper.Selected = true;
                imagemSelecionado.Visibility = Android.Views.ViewStates.Visible;
                qtdQuantidadesSelecionadas += 1;
            }
            else
            {
                item.Selected = false;
                wrapper.Selected = false;
                imagemSelecionado.Visibility = Android.Views.ViewStates.Invisible;
                qtdQuantidadesSelecionadas -= 1;
            }
        }

        /// <summary>
        /// Reads the Selected flag from each row's GradeWrapper to fill _coresSelecionadas and
        /// _tamanhosSelecionados; select-all rows have no Tag and are skipped. It also resets
        /// qtdQuantidadesSelecionadas to zero.
        /// </summary>
        private void MontarCombinaçõesGrades()
        {
            _coresSelecionadas = new List<IGrade>();
            for (int i = 0; i < _layoutCores.ChildCount; i++)
            {
                var gradeCor = (GradeWrapper)((LinearLayout)_layoutCores.GetChildAt(i)).Tag;
                if (gradeCor != null)
                {
                    if(gradeCor.Selected)
                    {
                        _coresSelecionadas.Add(gradeCor.Value);
                    }
                }
            }

            _tamanhosSelecionados = new List<IGrade>();
            for (int i = 0; i < _layoutTamanhos.ChildCount; i++)
            {
                var gradeTamanho = (GradeWrapper)((LinearLayout)_layoutTamanhos.GetChildAt(i)).Tag;
                if (gradeTamanho != null)
                {
                    if (gradeTamanho.Selected)
                    {
                        _tamanhosSelecionados.Add(gradeTamanho.Value);
                    }
                }
            }

            qtdQuantidadesSelecionadas = 0;
        }

        /// <summary>
        /// Clears every grade selection after quantities are applied, and sets both grade counters
        /// to zero so the select-all toggles start from "mark all" again.
        /// </summary>
        private void LimparSelecaoGrades()
        {
            _coresSelecionadas = new List<IGrade>();
            for (int i = 0; i < _layoutCores.ChildCount; i++)
            {
                var gradeCor = (LinearLayout)_layoutCores.GetChildAt(i);
                // The background is set to white on every row, including the select-all row,
                // before the Tag check.
                gradeCor.SetBackgroundColor(Android.Graphics.Color.White);
                var wrapper = (GradeWrapper)gradeCor.Tag;
                if (wrapper != null)
                {
                    ImageView imagemSelecionado = gradeCor.FindViewById<ImageView>(Resource.Id.imageViewSelecionado);
                    
                    if (wrapper.Selected)
                    {
                        wrapper.Selected = false;
                        gradeCor.Selected = false;
                        imagemSelecionado.Visibility = Android.Views.ViewStates.Invisible;
                    }
                }
            }

            _tamanhosSelecionados = new List<IGrade>();
            for (int i = 0; i < _layoutTamanhos.ChildCount; i++)
            {
                var gradeTamanho = (LinearLayout)_layoutTamanhos.GetChildAt(i);
                gradeTamanho.SetBackgroundColor(Android.Graphics.Color.White);
                var wrapper = (GradeWrapper)gradeTamanho.Tag;
                if (wrapper != null)
                {
                    ImageView imagemSelecionado = gradeTamanho.FindViewById<ImageView>(Resource.Id.imageViewSelecionado);
                    
                    if (wrapper.Selected)
                    {
                        wrapper.Selected = false;
                        gradeTamanho.Selected = false;
                        imagemSelecionado.Visibility = Android.Views.ViewStates.Invisible;
                    }
                }
            }

            qtdCoresSelecionadas = qtdTamanhosSelecionados = 0;
        }

        //Método que houver validação por campo, deve ser implementado para exibir indicar se não é válido
        protected override bool ValidarDados()
        {
            // This runs before Quantidade is read, so the checks see whatever that call derives
            // from the current Quantidades.
            registro.AtualizarStringGradesEQuantidade();

            decimal qtd = registro.Quantidade;
            Toast toast = null;

            // The checks do not stop at the first failure; each later match replaces the toast, so
            // only the last failing message is shown. Example: a quantity of 0 shows "Informe a
            // quantidade." unless the stock check also fails.
            if (qtd <= 0)
            {
                toast = Toast.MakeText(this, "Informe a quantidade.", ToastLength.Short);
            }

            if (qtd > 999999.99m)
            {
                toast = Toast.MakeText(this, "Quantidade máxima excedida.", ToastLength.Short);
            }

            // The stock limit applies only when the supplier controls stock and an integration
            // configuration exists with BloquearProdutosSemEstoque set; then SaldoDisponivel must
            // accept qtd.
            if (_representada.ControlarEstoque && Sessao.sessao.ConfiguracaoIntegracao != null && Sessao.sessao.ConfiguracaoIntegracao.BloquearProdutosSemEstoque && !_produto.SaldoDisponivel(qtd))
            {
                toast = Toast.MakeText(this, "Quantidade maior que estoque disponível.", ToastLength.Short);
            }

            if (toast != null)
            {
                toast.Show();

                System.Threading.ThreadPool.QueueUserWorkItem(o => {
                    System.Threading.Thread.Sleep(2000);
                    toast = null;
                });

                return false;
            }

            return true;
        }

        /// <summary>
        /// Puts the dictionary as JSON, the product id and the drawer route on this activity's
        /// Intent, using the same "DicionarioGradeQuantidade" key that CarregarDados reads.
        /// </summary>
        protected override void SalvarRegistro(ItemPedido itemPedido)
        {
            //Passa a StringDicionarioGrade para o intent finalizar e poder reconstruir os objetos nas outras activity
            Intent.PutExtra("DicionarioGradeQuantidade", JsonConvert.SerializeObject(registro.Quantidades));
            Intent.PutExtra("ProdutoID", registro.ProdutoID);
            Intent.PutExtra(DrawerActivity.ChaveNovaRota, Resource.Id.nav_pedido);
        }

        /// <summary>
        /// Returns false for every item, although OnCreateOptionsMenu inflates a menu that includes
        /// a delete entry.
        /// </summary>
        protected override bool PermiteExcluir(ItemPedido itemPedido)
        {
            return false;
        }

        /// <summary>
        /// Has no body, so a call here changes nothing.
        /// </summary>
        protected override void ExcluirRegistro(ItemPedido itemPedido)
        {
        }

    }
}
