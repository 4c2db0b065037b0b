// Stand-in for Android.Widget.DatePicker and TimePicker (Mono.Android): views holding a date / a time of day (the pickers'
// wheels are not drawn; the device sets the value with UpdateDate / Hour and Minute).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }
        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected DatePicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        DateTime data = DateTime.Today;

        public int Year => data.Year;
        /// <summary>0-based, as on Android.</summary>
        public int Month => data.Month - 1;
        public int DayOfMonth => data.Day;
        public DateTime DateTime => data;
        /// <summary>
        /// These are only stored: UpdateDate never clamps to them, and both start at zero, unlike
        /// Android, which keeps the date inside a default range of years.
        /// </summary>
        public long MinDate { get; set; }
        public long MaxDate { get; set; }

        public event EventHandler<DateChangedEventArgs> DateChanged;

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            var nova = new DateTime(year, month + 1, dayOfMonth);
            if (nova == data) return;
            data = nova;
            DateChanged?.Invoke(this, new DateChangedEventArgs(year, month, dayOfMonth));
        }

        public class DateChangedEventArgs : EventArgs
        {
            public DateChangedEventArgs(int year, int monthOfYear, int dayOfMonth)
            {
                Year = year;
                MonthOfYear = monthOfYear;
                DayOfMonth = dayOfMonth;
            }

            public int Year { get; }
            public int MonthOfYear { get; }
            public int DayOfMonth { get; }
        }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context) { }
        public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected TimePicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        int hora, minuto;

        /// <summary>
        /// Every set raises TimeChanged even for an unchanged value, and the time starts at zero,
        /// unlike Android, which starts at the current time and notifies only on a change.
        /// </summary>
        public int Hour
        {
            get => hora;
            set { hora = value; TimeChanged?.Invoke(this, new TimeChangedEventArgs(hora, minuto)); }
        }

        public int Minute
        {
            get => minuto;
            set { minuto = value; TimeChanged?.Invoke(this, new TimeChangedEventArgs(hora, minuto)); }
        }

        public bool Is24HourView { get; private set; }
        public void SetIs24HourView(Java.Lang.Boolean is24HourView) => Is24HourView = is24HourView.BooleanValue();

        public event EventHandler<TimeChangedEventArgs> TimeChanged;

        public class TimeChangedEventArgs : EventArgs
        {
            public TimeChangedEventArgs(int hourOfDay, int minute)
            {
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }
}
