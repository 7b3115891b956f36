/// <summary>
/// Integer codes for the audio state: AudioOff is 0 and AudioOn is one more, so 1.
/// </summary>
public struct EventAudioOnOffValue {
    public static readonly int AudioOff = 0;
    public static readonly int AudioOn = AudioOff + 1;
}
