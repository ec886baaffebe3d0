using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartReachesLandingWithItsMusic()
    {
        Assert.Contains("scenes: landing", Play("wait 1", "look"));
        Assert.Contains(AudioManager.Am.GetComponentsInChildren<UnityEngine.AudioSource>(), a => a.isPlaying);
    }
}
