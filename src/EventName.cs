/// <summary>
/// Holds event name keys, each one a string equal to its own field name.
/// </summary>
public struct EventName {
    /// <summary>
    /// オーディオのボタンが押された時の呼ばれる
    /// </summary>
    public static readonly string EventPostAudioOnOrOff = "EventPostAudioOnOrOff";
}
