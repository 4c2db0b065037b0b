namespace App.Droid.Utils {
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using Android.App;
	using Android.Graphics;
	using Android.Views;
	using Android.Widget;
	using global::App.Droid.Extensions;
	using global::App.Droid.Utils;
	using Core.Infraestrutura;
	using Core.Infraestrutura.Utils;

	/// <summary>
	/// Base adapter for a fast-scroll list: each section letter maps to the position of the first
	/// item starting with it. Grouping only works if items arrive already sorted by their ToString
	/// text.
	/// </summary>
	public abstract class ListagemAdapter<T> : BaseAdapter<string>, ISectionIndexer where T : class, IModel {
		protected int _viewItem;
		Activity _context;
		protected List<T> _items = new List<T>();
		Dictionary<string, int> _sectionsIndex;
		string[] _sections;
		string _sectionsLetras = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		Java.Lang.Object[] _sectionObjects;
		int _highlightID;
		int _highlightIDtemp;
		Color _backgroungOriginal;

		Dictionary<TextView, Android.Content.Res.ColorStateList> _coresOriginais;

		protected abstract ListagemAdapterViewHolder CreateViewHolder(View view);
		protected abstract void FormatarView(int position, View view, T item);

		public ListagemAdapter(Activity context, List<T> items) {
			_context = context;
			_items = items;
			_viewItem = this.BuscarLayout();

			//cria uma lista de sessões, guardando apenas a 
			//posição do primeiro item que começa com aquela letra
			this._sectionsIndex = new Dictionary<string, int>();
			for (int i = 0; i < this._items.Count; i++) {

				// Entries that are empty after trimming go to the "#" section, together with
				// digits and symbols.
				string nome = items[i].ToString().TrimStart();
				if (string.IsNullOrEmpty(nome))
				{
					if (!this._sectionsIndex.ContainsKey("#"))
					{
						this._sectionsIndex.Add("#", i);
					}
				}
				else
				{
					string letra = nome[0].ToString().ToUpper();
					// Accents are removed, so "Á" falls in section "A" rather than "#".
					letra = Formatacao.RemoverAcentos(letra).ToUpper();

					// se o campo começar com letra
					if (this._sectionsLetras.Contains(letra))
					{
						// se entrou numa nova letra
						if (!this._sectionsIndex.ContainsKey(letra)) {
							this._sectionsIndex.Add(letra, i);
						}
					} else {
						// se não, cria uma pra numeros e caracteres especiais
						if (!this._sectionsIndex.ContainsKey("#")) {
							this._sectionsIndex.Add("#", i);
						}
					}
				}	
			}
			//converte a lista de chaves do dicionario em um array
			this._sections = new String[this._sectionsIndex.Keys.Count];
			// Section order follows the order the keys were added, which is list order. An
			// unsorted list would give a section array out of alphabetical order.
			this._sectionsIndex.Keys.CopyTo(this._sections, 0);
			//converte o array em um array de objetos
			this._sectionObjects = new Java.Lang.Object[this._sections.Length];
			for (int j = 0; j < this._sections.Length; j++)
			{
				this._sectionObjects[j] = new Java.Lang.String(this._sections[j]);
			}
		}

		public void DefinirHighlight(int highlightID) {
			_highlightID = highlightID;
		}

		protected virtual int BuscarLayout() {
			return Android.Resource.Layout.SimpleListItem1;
		}

		public override long GetItemId(int position) => position;

		public override string this[int position] => _items[position].ToString();

		public override int Count => _items.Count;

		/// <summary>
		/// Build Layouts for each list item.
		/// </summary>
		/// <param name="position">The index of the item in the list</param>
		/// <param name="convertView">Layout that can be reused.</param>
		/// <param name="parent"></param>
		/// <returns></returns>
		public override View GetView(int position, View convertView, ViewGroup parent) {
			View itemView = convertView; // Deixa a View reaproveitável, pq acho que sempre cria uma nova, sem necessidade.

			if (itemView == null) { // recria se necessário.
				try {
					itemView = _context.LayoutInflater.Inflate(_viewItem, null);
				} catch (Exception e) {
					DevLogGateway.LogarErro(e);
					itemView = _context.LayoutInflater.Inflate(_viewItem, null);
				}
			}

			var item = _items[position];
			if (itemView.Tag == null) {
				// Cria o viewHolder.
				itemView.Tag = this.CreateViewHolder(itemView);
			}
			(itemView.Tag as ListagemAdapterViewHolder).ID = item.ID;
			this.FormatarView(position, itemView, item);

			// muda as cores do layout para evidenciar o item modificado.
			if (itemView is ViewGroup) {
				// A highlight is shown once. Clearing _highlightID stops rebinds from highlighting
				// again, and _highlightIDtemp keeps the row marked until the one-second timer
				// restores its colours.
				if (item.ID == _highlightID) {
					_highlightIDtemp = _highlightID;
					_highlightID = 0;
					// These saved colours are shared adapter state. A second highlight before the
					// timer fires overwrites them, and the first row is restored using the second
					// row's values.
					_backgroungOriginal = itemView.DrawingCacheBackgroundColor; //pra ficar salvo. 
					_coresOriginais = new Dictionary<TextView, Android.Content.Res.ColorStateList>();
					itemView.SetBackgroundColor(parent.Context.ObterCor(Resource.Color.primary));
					this.DefinirTextColor(_coresOriginais, itemView as ViewGroup, Color.White);

					// The sleep runs off the UI thread so scrolling is not blocked. The restore
					// must be posted back with RunOnUiThread because views can only be changed on
					// the UI thread.
					ThreadPool.QueueUserWorkItem(o => {
						Thread.Sleep(1000);
						_context.RunOnUiThread(() => {
							_highlightIDtemp = 0;
							itemView.SetBackgroundColor(_backgroungOriginal);
							foreach (var text in _coresOriginais.Keys) {
								text.SetTextColor(_coresOriginais[text]);
							}
						});
					});

				} else if (item.ID != _highlightIDtemp && _coresOriginais != null) {
					itemView.SetBackgroundColor(_backgroungOriginal);
					foreach (var text in _coresOriginais.Keys) {
						if (PertenceA(text, itemView)) {
							text.SetTextColor(_coresOriginais[text]);
						}
					}
				}
			}

			return itemView;
		}

		private static bool PertenceA(View view, View raiz) {
			for (var atual = view; atual != null; atual = atual.Parent as View) {
				if (atual.Equals(raiz)) {
					return true;
				}
			}
			return false;
		}

		private void DefinirTextColor(Dictionary<TextView, Android.Content.Res.ColorStateList> coresOrignais, ViewGroup view, Color cor) {
			for (int i = 0; i < view.ChildCount; i++) {
				var subView = view.GetChildAt(i);
				if (subView is TextView) {
					// Records each TextView's colour state list before overwriting it, recursing
					// through nested groups so that all text turns white.
					coresOrignais[subView as TextView] = (subView as TextView).TextColors;
					(subView as TextView).SetTextColor(cor);
				} else if (subView is ViewGroup) {
					DefinirTextColor(coresOrignais, subView as ViewGroup, cor);
				}
			}
		}

		/// <summary>
		/// Nos três metodos abaixo sera definido o requerimento de barra de pesquisa.
		/// </summary>
		/// <returns></returns>
		public virtual Java.Lang.Object[] GetSections() {
			//retorna o array de <letras>
			return this._sectionObjects;
		}

		public virtual int GetPositionForSection(int section) {
			//busca a posição daquela letra na listview caso exista,
			//a letra a ser buscada é obtida através de 
			//array[] de <letras>: section-->índice e retorna em que posição aquela letra se encontra na listview
			try
			{
				// A section index outside the array falls back to the first list position instead
				// of throwing.
				return this._sectionsIndex[this._sections[section]];
			}
			catch (IndexOutOfRangeException)
			{
				return 0;
			}
		}


		/// <summary>
		/// Always reports section 0, so the fast-scroll overlay does not track the current letter
		/// while scrolling.
		/// </summary>
		public virtual int GetSectionForPosition(int position) {
			return 0;
		}
	}

	public abstract class ListagemAdapterViewHolder : Java.Lang.Object {
		public int ID;
	}
}
