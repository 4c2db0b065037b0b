#nullable enable
namespace ReactiveMarbles.ObservableEvents {
  /// <summary>
  /// Returned by the generic <c>Events()</c> for a type that has no generated event class: it exposes no events.
  /// </summary>
  internal struct NullEvents {
  }
}
