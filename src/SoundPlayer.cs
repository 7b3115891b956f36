/// <summary>
/// Plays the game's sound effects through the scene's AudioManager; without one nothing plays.
/// </summary>
public static class SoundPlayer
{
    public static void PlayAttractSE()
    {
        Play(AudioName.Kiin);
    }

    public static void PlayCombineSEClear()
    {
        Play(AudioName.Success);
    }

    public static void PlayCombineSENotClear()
    {
        Play(AudioName.Pop);
    }

    private static void Play(AudioName audioName)
    {
        AudioManager audioManager = AudioManager.Instance;
        if (audioManager != null)
        {
            audioManager.PlaySE(audioName);
        }
    }
}
