/*
 * Dialog fragment that takes a context, a start date and a date-set listener. View creation is
 * left to the base class after RetainInstance is set, so the instance survives activity
 * recreation.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Core.Infraestrutura.Extensions;


namespace App.Droid.Utils {
    public class DatePickerDialogFragment : DialogFragment {
        private readonly Context _context;
        private readonly DateTime _date;
        private readonly DatePickerDialog.IOnDateSetListener _listener;

        public DatePickerDialogFragment(Context context, DateTime date, DatePickerDialog.IOnDateSetListener listener) {
            _context = context;
            _date = date;
            _listener = listener;
        }

        /// <summary>
        /// Android recreates fragments through a no-argument constructor, and in that case the
        /// fields keep their defaults.
        /// </summary>
        public DatePickerDialogFragment() {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            RetainInstance = true;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }
}
