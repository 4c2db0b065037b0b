#nullable enable
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using Google.Android.Material.Button;
using Google.Android.Material.FloatingActionButton;

namespace ReactiveMarbles.ObservableEvents {
  /// <summary>
  /// Observable generation helpers.
  /// </summary>
  internal static class ObservableGeneratorExtensions {
    /// <summary>
    /// Gets the observable events for a class.
    /// </summary>
    /// <typeparam name="T">The type of the view model to get the observable event from.</typeparam>
    /// <param name="eventHost">The underlying view model.</param>
    /// <returns>The event properties for the view model.</returns>
    public static NullEvents Events<T>(this T eventHost) => default;

    /// <summary>
    /// Gets the events for the View class.
    /// </summary>
    /// <param name="item">The instance to retrieve events from.</param>
    /// <returns>The event class.</returns>
    public static global::Android.Views.RxViewEvents Events(this global::Android.Views.View item) => new global::Android.Views.RxViewEvents(item);

    /// <summary>
    /// Gets the events for the Button class.
    /// </summary>
    /// <param name="item">The instance to retrieve events from.</param>
    /// <returns>The event class.</returns>
    public static global::Android.Widget.RxButtonEvents Events(this global::Android.Widget.Button item) => new global::Android.Widget.RxButtonEvents(item);

    /// <summary>
    /// Gets the events for the ImageView class.
    /// </summary>
    /// <param name="item">The instance to retrieve events from.</param>
    /// <returns>The event class.</returns>
    public static global::Android.Widget.RxImageViewEvents Events(this global::Android.Widget.ImageView item) => new global::Android.Widget.RxImageViewEvents(item);

    /// <summary>
    /// Gets the events for the RadioGroup class.
    /// </summary>
    /// <param name="item">The instance to retrieve events from.</param>
    /// <returns>The event class.</returns>
    public static global::Android.Widget.RxRadioGroupEvents Events(this global::Android.Widget.RadioGroup item) => new global::Android.Widget.RxRadioGroupEvents(item);

    /// <summary>
    /// Gets the events for the AppCompatImageView class.
    /// </summary>
    /// <param name="item">The instance to retrieve events from.</param>
    /// <returns>The event class.</returns>
    public static global::AndroidX.AppCompat.Widget.RxAppCompatImageViewEvents Events(this global::AndroidX.AppCompat.Widget.AppCompatImageView item) => new global::AndroidX.AppCompat.Widget.RxAppCompatImageViewEvents(item);

    /// <summary>
    /// Gets the events for the AppCompatTextView class.
    /// </summary>
    /// <param name="item">The instance to retrieve events from.</param>
    /// <returns>The event class.</returns>
    public static global::AndroidX.AppCompat.Widget.RxAppCompatTextViewEvents Events(this global::AndroidX.AppCompat.Widget.AppCompatTextView item) => new global::AndroidX.AppCompat.Widget.RxAppCompatTextViewEvents(item);

    /// <summary>
    /// Gets the events for the CardView class.
    /// </summary>
    /// <param name="item">The instance to retrieve events from.</param>
    /// <returns>The event class.</returns>
    public static global::AndroidX.CardView.Widget.RxCardViewEvents Events(this global::AndroidX.CardView.Widget.CardView item) => new global::AndroidX.CardView.Widget.RxCardViewEvents(item);

    /// <summary>
    /// Gets the events for the MaterialButton class.
    /// </summary>
    /// <param name="item">The instance to retrieve events from.</param>
    /// <returns>The event class.</returns>
    public static global::Google.Android.Material.Button.RxMaterialButtonEvents Events(this global::Google.Android.Material.Button.MaterialButton item) => new global::Google.Android.Material.Button.RxMaterialButtonEvents(item);

    /// <summary>
    /// Gets the events for the FloatingActionButton class.
    /// </summary>
    /// <param name="item">The instance to retrieve events from.</param>
    /// <returns>The event class.</returns>
    public static global::Google.Android.Material.FloatingActionButton.RxFloatingActionButtonEvents Events(this global::Google.Android.Material.FloatingActionButton.FloatingActionButton item) => new global::Google.Android.Material.FloatingActionButton.RxFloatingActionButtonEvents(item);
  }

  /// <summary>
  /// Generates static observable capability for a type.
  /// </summary>
  [global::System.AttributeUsage(global::System.AttributeTargets.Assembly)]
  internal class GenerateStaticEventObservablesAttribute : global::System.Attribute {
    /// <summary>
    /// Initializes a new instance of the <see cref="GenerateStaticEventObservablesAttribute"/> class.
    /// </summary>
    /// <param name="type">The source type to generate event support on.</param>
    public GenerateStaticEventObservablesAttribute(global::System.Type type) {
      // The attribute only records the type it is given; it performs no work at run time by
      // itself.
      Type = type;
    }

    /// <summary>
    /// Gets the source type.
    /// </summary>
    public global::System.Type Type { get; }
  }
}
