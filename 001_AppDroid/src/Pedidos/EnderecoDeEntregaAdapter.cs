/*
 * Lists a client's delivery addresses in a RecyclerView, and a tap on a row does one of two things
 * depending on the parent screen name. The adapter copies the client's additional addresses into a
 * list. Only when the parent is "EdicaoPedido" does it put the client's main address first, with
 * id 0, and look up the address of the client's last order with status "2" so it can be flagged.
 * Each bound row stores its address id in the item view's Tag. On a click, EnderecoViewHolder
 * reads that tag and either returns the id as the activity result or opens the additional-address
 * editor.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Core.Clientes;
using Core.Contatos;
using Core.Infraestrutura.Database;
using Core.Pedidos;

namespace App.Droid.Pedidos
{
    public class EnderecoDeEntregaAdapter : RecyclerView.Adapter
    {
        private readonly Context _context;
        private readonly Cliente _cliente;
        private readonly int _enderecoEntregaId;
        /// <summary>
        /// Row order equals list order; in "EdicaoPedido" mode index 0 is the main address.
        /// </summary>
        private readonly List<EnderecoDeEntregaStruct> _enderecosDoCliente;
        /// <summary>
        /// Stays null outside "EdicaoPedido" mode. GetValueOrDefault then treats it as 0, which
        /// hides the indicator on every row.
        /// </summary>
        private int? _ultimoEnderecoEntregaUtilizadoId;
        private readonly string _activityPai;
        
        public EnderecoDeEntregaAdapter(Context context, Cliente cliente, int enderecoEntregaId, string activityPai)
        {
            _context = context;
            _cliente = cliente;
            _enderecoEntregaId = enderecoEntregaId;
            _activityPai = activityPai;
            _enderecosDoCliente = new List<EnderecoDeEntregaStruct>();
            // The null-conditional accesses turn a null entry into a row whose properties are all
            // null, so it still takes a position in the list.
            _enderecosDoCliente.AddRange(_cliente.EnderecosAdicionais.Select(adicional => 
                new EnderecoDeEntregaStruct
                {
                    EnderecoEntregaId = adicional?.ID,
                    EnderecoEntregaNumero = adicional?.Numero,
                    EnderecoEntregaBairro = adicional?.Bairro,
                    EnderecoEntregaCidade = adicional?.Cidade,
                    EnderecoEntregaEndereco = adicional?.Endereco,
                    EnderecoEntregaEstado = adicional?.Estado,
                    EnderecoEntregaComplemento = adicional?.Complemento,
                    EnderecoEntregaCep = adicional?.Cep
                }));
            if (activityPai.Equals("EdicaoPedido"))
            {
                EnderecoDeEntregaStruct enderecoDoPrincipalDoCliente = new EnderecoDeEntregaStruct
                {
                    EnderecoEntregaId = 0,
                    EnderecoEntregaNumero = _cliente.Numero,
                    EnderecoEntregaBairro = _cliente.Bairro,
                    EnderecoEntregaCidade = _cliente.Cidade,
                    EnderecoEntregaEndereco = _cliente.Rua,
                    EnderecoEntregaEstado = _cliente.Estado,
                    EnderecoEntregaComplemento = _cliente.Complemento,
                    EnderecoEntregaCep = _cliente.CEP
                };
                
                // Inserted at 0 so the main address is always the first row in this mode.
                _enderecosDoCliente.Insert(0, enderecoDoPrincipalDoCliente);
                BuscarUltimoEnderecoDeEntregaAdicionado();
            }
        }

        /// <summary>
        /// Both sides of the match use GetValueOrDefault, so an order whose delivery address id is
        /// null matches the main address (id 0). When no such order exists, nothing is set.
        /// </summary>
        private void BuscarUltimoEnderecoDeEntregaAdicionado()
        {
            Pedido ultimoPedido = MobileBD.bd.database
                .Table<Pedido>()
                .Where(x => x.ClienteID == _cliente.ID && x.Status == "2")
                .LastOrDefault();
            EnderecoDeEntregaStruct ultimoEnderecoIdentificado = _enderecosDoCliente.FirstOrDefault(x => ultimoPedido != null && x.EnderecoEntregaId.GetValueOrDefault() == ultimoPedido.EnderecoEntregaId.GetValueOrDefault());
            if (ultimoEnderecoIdentificado != null)
            {
                _ultimoEnderecoEntregaUtilizadoId = ultimoEnderecoIdentificado.EnderecoEntregaId;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            EnderecoViewHolder viewHolder = (EnderecoViewHolder)holder;
            EnderecoDeEntregaStruct enderecoDeEntrega = _enderecosDoCliente.ElementAt(position);
            viewHolder.Endereco.Text = ObterDescricaoDoEndereco(enderecoDeEntrega);
            // A null id leaves the tag null; the click handlers read this tag as the selected
            // address id.
            viewHolder.ItemView.Tag = enderecoDeEntrega.EnderecoEntregaId.HasValue ? (Java.Lang.Object)enderecoDeEntrega.EnderecoEntregaId.Value : null;

            // Only the row whose id equals the id passed to the constructor is checked.
            if (enderecoDeEntrega.EnderecoEntregaId == _enderecoEntregaId)
            {
                viewHolder.Endereco.Checked = true;
            }

            // The indicator needs a nonzero id, so the main address (id 0) never shows it, even
            // when it was the last one used. Example: a last-used id of 7 shows it only on the row
            // with id 7.
            viewHolder.UltimoEnderecoUtilizado.Visibility = enderecoDeEntrega.EnderecoEntregaId.GetValueOrDefault() == _ultimoEnderecoEntregaUtilizadoId.GetValueOrDefault() && _ultimoEnderecoEntregaUtilizadoId.GetValueOrDefault() != 0
                ? ViewStates.Visible
                : ViewStates.Gone;
        }

        private string ObterDescricaoDoEndereco(EnderecoDeEntregaStruct endereco)
        {
            // Rows with an invalid address show a fixed placeholder text instead of the address
            // text.
            return endereco.EnderecoEhValido() ? endereco.ToString() : "Endereço não cadastrado";
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View layout = LayoutInflater
                .From(parent.Context)
                .Inflate(Resource.Layout.linha_lista_simples, parent, false);
            // The holder gets the parent name and the client id so it can wire the click for the
            // current mode.
            return new EnderecoViewHolder(_context, layout, _activityPai, _cliente.ID);
        }
        
        public override int ItemCount => _enderecosDoCliente.Count;
    }

    public class EnderecoViewHolder : RecyclerView.ViewHolder
    {
        public TextView UltimoEnderecoUtilizado;
        public CheckedTextView Endereco;
        
        public EnderecoViewHolder(Context context, View view, string activityPai, int clienteId) : base(view)
        {
            Endereco = view.FindViewById<CheckedTextView>(Resource.Id.campo1);
            UltimoEnderecoUtilizado = view.FindViewById<TextView>(Resource.Id.cardIndicadorUltimoEnderecoDeEntregaUtilizado);
            // Selection mode: a tap returns the row's id under "EnderecoSelecionadoId" with
            // Result.Ok and finishes the screen, so the context must be an Activity here.
            if (activityPai.Equals("EdicaoPedido"))
            {
                view.Click += (sender, args) =>
                {
                    Endereco.Checked = true;
                    Intent resultadoIntent = new Intent();                    
                    resultadoIntent.PutExtra("EnderecoSelecionadoId", (int)this.ItemView.Tag);
                    ((Android.App.Activity)context).SetResult(Android.App.Result.Ok, resultadoIntent);
                    ((Android.App.Activity)context).Finish();
                };
                return;
            }
            // Outside selection mode the check mark is removed, and a tap opens the
            // additional-address editor with the row id and the client id.
            Endereco.SetCheckMarkDrawable(null);
            
            view.Click += (sender, args) =>
            {
                Intent editar = new Intent(context, typeof(Clientes.EdicaoEnderecoAdicionalActivity));
                var bundle = new Android.OS.Bundle();
                bundle.PutInt("EnderecoSelecionadoId", (int)this.ItemView.Tag);
                bundle.PutInt("clienteId", clienteId);               
                editar.PutExtras(bundle);
                context.StartActivity(editar);
            };
        }
    }
}
