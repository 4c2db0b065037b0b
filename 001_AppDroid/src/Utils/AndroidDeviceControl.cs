/*
 * Reports the device's ANDROID_ID, whether it counts as a tablet through
 * UtilsAndroid.EstaUsandoTablet, and its orientation. All three come from the Context given to the
 * constructor.
 */
using Android.Content;
using Core.Infraestrutura.Utils;
using Core.Sincronizacao;

namespace App.Droid.Utils {
    public class AndroidDeviceControl : IDeviceControl {

        Context _context;

        public string GetDeviceID() {
            // Secure.AndroidId is read through the application context's content resolver.
            return Android.Provider.Settings.Secure.GetString(_context.ApplicationContext.ApplicationContext.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
        }

        public TipoAparelho GetTipo() {
            if (UtilsAndroid.EstaUsandoTablet(_context)) {
                return TipoAparelho.Tablet;
            }
            return TipoAparelho.Smartphone;
        }

        public TipoOrientacao GetTipoOrientacao() {
            // Orientation is read from the current configuration at each call, so it follows
            // rotation.
            if (_context.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape) {
                return TipoOrientacao.Landscape;
            } else if (_context.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait) {
                return TipoOrientacao.Portrait;
            } else {
                // Square and undefined orientations both map to Unknown.
                return TipoOrientacao.Unknown;
            }
        }

        public AndroidDeviceControl(Context context) {
            _context = context;
        }
    }
}
