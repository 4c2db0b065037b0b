/*
 * Checks and requests runtime permissions for storage, notifications, exact alarms and the camera,
 * using the device's API level to report permissions that the version does not have as granted.
 * Requests go through ActivityCompat with a caller-chosen request code, which comes back to the
 * activity's permission result callback.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;

namespace App.Droid.Utils
{
	public class PermissoesAplicativo
	{
		private readonly Activity _activity;
		private readonly BuildVersionCodes _apiAndroidDoDispositivo;

		public PermissoesAplicativo(Activity activity, BuildVersionCodes apiAndroidDoDispositivo)
		{
			_activity = activity;
			_apiAndroidDoDispositivo = apiAndroidDoDispositivo;
		}
		
		private void RequisitarPermissoes(string[] permissoesParaSolicitar, int requestCodeParaCicloDeVida) =>
			ActivityCompat.RequestPermissions(_activity, permissoesParaSolicitar, requestCodeParaCicloDeVida);

		private bool PossuiPermissao(string permissao) =>
			ContextCompat.CheckSelfPermission(_activity, permissao) == Permission.Granted;

		public bool PossuiPermissaoDeLeituraEEscrita()
		{
			// Above API 28 (P) storage access is reported as granted without a check; below that,
			// both read and write must be granted.
			return _apiAndroidDoDispositivo > BuildVersionCodes.P ? true : PossuiPermissao(Manifest.Permission.ReadExternalStorage) && PossuiPermissao(Manifest.Permission.WriteExternalStorage);
		}

		public void SolicitarPermissaoDeLeituraEEscrita(int requestCodeParaCicloDeVida)
		{
			var permissosParaSolicitar = new[] { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage };
			RequisitarPermissoes(permissosParaSolicitar, requestCodeParaCicloDeVida);
		}

		public bool PossuiPermissaoDeNotificacoes()
		{
			// Notification permission only exists from API 33, so API 32 (S_V2) and below is reported
			// as granted.
			return _apiAndroidDoDispositivo < BuildVersionCodes.Tiramisu ? true : PossuiPermissao(Manifest.Permission.PostNotifications);
		}

		public void SolicitarPermissaoDeNotificacoes(int requestCodeParaCicloDeVida)
		{
			var permissosParaSolicitar = new[] { Manifest.Permission.PostNotifications };
			RequisitarPermissoes(permissosParaSolicitar, requestCodeParaCicloDeVida);
		}

		/// <summary>
		/// On API 32 and above, once notifications are allowed, an exact alarm is also needed: a
		/// non-null manager that cannot schedule exact alarms yields false. Every other case yields
		/// true, including a null manager.
		/// </summary>
		public bool PossuiPermissaoParaAgendar(AlarmManager alarmManager)
		{
			if (Build.VERSION.SdkInt > BuildVersionCodes.S && PossuiPermissaoDeNotificacoes())
			{
				if (alarmManager != null && !alarmManager.CanScheduleExactAlarms()) return false;
				return true;
			}

			return true;
		}

		public bool PossuiPermissaoParaAcessarCamera()
		{
			return PossuiPermissao(Manifest.Permission.Camera);
		}

		public void SolicitarPermissaoParaAcessarCamera(int requestCodeParaCicloDeVida)
		{
			var permissosParaSolicitar = new[] { Manifest.Permission.Camera };
			RequisitarPermissoes(permissosParaSolicitar, requestCodeParaCicloDeVida);
		}
	}

	/// <summary>
	/// Builds the checker with the running device's SDK level.
	/// </summary>
	public static class PermissoesAplicativoFactory
	{
		public static PermissoesAplicativo Make(Activity activity)
		{
			var apiAndroidDoDispositivo = Build.VERSION.SdkInt;
			return new PermissoesAplicativo(activity, apiAndroidDoDispositivo);
		}
	}
}
