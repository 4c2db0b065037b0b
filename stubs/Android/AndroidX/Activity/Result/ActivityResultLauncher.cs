// Stand-in for AndroidX.Activity.Result.ActivityResultLauncher / ActivityResultRegistry (androidx.activity): Launch
// starts the contract's intent for result from the host activity; the result comes back to the registered callback.
using System.Collections.Generic;
using Android.Content;
using AndroidX.Activity.Result.Contract;

namespace AndroidX.Activity.Result
{
    public abstract class ActivityResultLauncher : Java.Lang.Object
    {
        public abstract ActivityResultContract Contract { get; }
        public abstract void Launch(Java.Lang.Object input);
        public abstract void Unregister();
    }

    public class ActivityResultRegistry : Java.Lang.Object
    {
        const int PrimeiroCodigo = 0x10000;

        readonly Dictionary<int, (ActivityResultContract Contrato, IActivityResultCallback Retorno)> registros =
            new Dictionary<int, (ActivityResultContract, IActivityResultCallback)>();
        readonly Android.App.Activity atividade;
        int proximoCodigo = PrimeiroCodigo;

        internal ActivityResultRegistry(Android.App.Activity atividade) { this.atividade = atividade; }

        internal ActivityResultLauncher Registrar(ActivityResultContract contrato, IActivityResultCallback retorno)
        {
            int codigo = proximoCodigo++;
            registros[codigo] = (contrato, retorno);
            return new Lancador(this, codigo, contrato);
        }

        /// <summary>Hands a result to the callback registered under the request code; false when none is.</summary>
        public bool DispatchResult(int requestCode, int resultCode, Intent data)
        {
            if (!registros.TryGetValue(requestCode, out var registro)) return false;
            // A null callback drops the result here and still returns true; AndroidX instead keeps
            // it as a pending result for a later registration.
            registro.Retorno?.OnActivityResult(registro.Contrato.ParseResult(resultCode, data));
            return true;
        }

        sealed class Lancador : ActivityResultLauncher
        {
            readonly ActivityResultRegistry registro;
            readonly int codigo;
            readonly ActivityResultContract contrato;

            public Lancador(ActivityResultRegistry registro, int codigo, ActivityResultContract contrato)
            {
                this.registro = registro;
                this.codigo = codigo;
                this.contrato = contrato;
            }

            public override ActivityResultContract Contract => contrato;

            /// <summary>
            /// There is no check that the launcher is still registered, so it starts the activity
            /// even after Unregister; AndroidX throws IllegalStateException there.
            /// </summary>
            public override void Launch(Java.Lang.Object input)
            {
                var intent = contrato.CreateIntent(registro.atividade, input);
                registro.atividade.StartActivityForResult(intent, codigo);
            }

            public override void Unregister() => registro.registros.Remove(codigo);
        }
    }
}
