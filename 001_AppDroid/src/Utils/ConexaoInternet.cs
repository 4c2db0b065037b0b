/*
 * Reports whether the device has a connected Wi-Fi or mobile network by scanning every network
 * that the ConnectivityManager lists, and serves as the Android implementation of
 * IConexaoInternet. Any failure while querying is logged and treated as no connection.
 */
using Android.Content;
using Android.Net;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using System;

namespace App.Droid.Utils
{
    public class ConexaoInternet : IConexaoInternet
    {
        private Context context;

        public ConexaoInternet(Context context)
        {
            this.context = context;
        }

        public bool PossuiConexaoInternet()
        {
            try
            {
                ConnectivityManager cm = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
                NetworkInfo[] netInfos = cm.GetAllNetworkInfo();

                // The whole list is scanned for a connected WIFI entry before any MOBILE entry is
                // checked. Type names are compared ignoring case, and other network types never
                // count as connected.
                foreach (NetworkInfo ni in netInfos)
                    if (ni.TypeName.Equals("WIFI", StringComparison.OrdinalIgnoreCase))
                        if (ni.IsConnected)
                            return true;
                foreach (NetworkInfo ni in netInfos)
                    if (ni.TypeName.Equals("MOBILE", StringComparison.OrdinalIgnoreCase))
                        if (ni.IsConnected)
                            return true;

                return false;
            }
            catch (Exception e)
            {
                DevLogGateway.LogarErro(e);
                return false;
            }
        }
    }
}
