// Stand-in for Android.App.DatePickerDialog and TimePickerDialog (Mono.Android): alert dialogs holding a DatePicker /
// TimePicker; OK (android:id/button1) reports the picked value through DateSet / TimeSet and the listener.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;

namespace Android.App
{
    public class DatePickerDialog : AlertDialog
    {
        readonly IOnDateSetListener ouvinte;
        readonly EventHandler<DateSetEventArgs> aoDefinir;

        public DatePickerDialog(Context context) : this(context, (IOnDateSetListener)null, DateTime.Today.Year, DateTime.Today.Month - 1, DateTime.Today.Day) { }

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            aoDefinir = callBack;
            Iniciar(context, year, monthOfYear, dayOfMonth);
        }

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            ouvinte = listener;
            Iniciar(context, year, month, dayOfMonth);
        }

        public DatePickerDialog(Context context, int themeResId, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth) : base(context, themeResId)
        {
            ouvinte = listener;
            Iniciar(context, year, monthOfYear, dayOfMonth);
        }

        protected DatePickerDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        void Iniciar(Context context, int ano, int mes, int dia)
        {
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(ano, mes, dia);
            SetView(DatePicker);
            SetButton((int)DialogButtonType.Positive, context.GetString(Android.Resource.String.Ok), (s, e) =>
            {
                var p = DatePicker;
                ouvinte?.OnDateSet(p, p.Year, p.Month, p.DayOfMonth);
                aoDefinir?.Invoke(this, new DateSetEventArgs(p, p.Year, p.Month, p.DayOfMonth));
            });
            SetButton((int)DialogButtonType.Negative, context.GetString(Android.Resource.String.Cancel), (s, e) => Cancel());
        }

        public DatePicker DatePicker { get; private set; }

        public void UpdateDate(int year, int month, int dayOfMonth) => DatePicker.UpdateDate(year, month, dayOfMonth);
        public void UpdateDate(DateTime date) => UpdateDate(date.Year, date.Month - 1, date.Day);

        public interface IOnDateSetListener : IJavaObject
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DatePicker view, int year, int monthOfYear, int dayOfMonth)
            {
                View = view;
                Year = year;
                MonthOfYear = monthOfYear;
                DayOfMonth = dayOfMonth;
            }

            public DatePicker View { get; }
            public int Year { get; }
            public int MonthOfYear { get; }
            public int DayOfMonth { get; }
            public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        readonly IOnTimeSetListener ouvinte;
        readonly EventHandler<TimeSetEventArgs> aoDefinir;

        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            aoDefinir = callBack;
            Iniciar(context, hourOfDay, minute, is24HourView);
        }

        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            ouvinte = listener;
            Iniciar(context, hourOfDay, minute, is24HourView);
        }

        protected TimePickerDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        TimePicker picker;

        void Iniciar(Context context, int hora, int minuto, bool formato24)
        {
            picker = new TimePicker(context) { Hour = hora, Minute = minuto };
            picker.SetIs24HourView(new Java.Lang.Boolean(formato24));
            SetView(picker);
            SetButton((int)DialogButtonType.Positive, context.GetString(Android.Resource.String.Ok), (s, e) =>
            {
                ouvinte?.OnTimeSet(picker, picker.Hour, picker.Minute);
                aoDefinir?.Invoke(this, new TimeSetEventArgs(picker, picker.Hour, picker.Minute));
            });
            SetButton((int)DialogButtonType.Negative, context.GetString(Android.Resource.String.Cancel), (s, e) => Cancel());
        }

        /// <summary>The picker the device sets the time on.</summary>
        public TimePicker TimePicker => picker;

        public void UpdateTime(int hourOfDay, int minuteOfHour)
        {
            picker.Hour = hourOfDay;
            picker.Minute = minuteOfHour;
        }

        public interface IOnTimeSetListener : IJavaObject
        {
            void OnTimeSet(TimePicker view, int hourOfDay, int minute);
        }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(TimePicker view, int hourOfDay, int minute)
            {
                View = view;
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public TimePicker View { get; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }
}
