// Stand-in for Android.Views.Accessibility.AccessibilityEvent (Mono.Android): the namespace the app imports; the event a
// view sends to accessibility services (the console device has none listening).
namespace Android.Views.Accessibility
{
    public class AccessibilityEvent : Java.Lang.Object
    {
        public AccessibilityEvent(int eventType) { EventType = eventType; }
        public int EventType { get; }
    }
}
