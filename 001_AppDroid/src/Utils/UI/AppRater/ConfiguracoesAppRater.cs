/*
 * Names the preferences store and the keys the app rating prompt uses to keep a crash date, a
 * launch date, a launch count and a don't-show-again flag.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Util;
using Android.Net;
using Android.Provider;
using Android.Views.InputMethods;
using Android.Widget;
using Java.IO;
using Xamarin.Essentials;

namespace App.Droid.Utils.UI.AppRater
{
    public static class ConfiguracoesAppRater
    {
        // SharedPrefences
        public const String NomeDasConfiguracoes = "config_apprater";

        // Chaves das configurações
        public const String DataUltimoErro = "apprater_crashdate";
        /// <summary>
        /// The key strings themselves are what gets stored, so changing one leaves values saved
        /// under the old string unreachable.
        /// </summary>
        public const String DataUltimaVezQueAbriuApp = "apprater_firstlaunch";
        public const String QuantasVezesAbriuApp = "apprater_launchcount";
        public const String NaoExibirNovamente = "apprater_dontshowagain";
    }

}
