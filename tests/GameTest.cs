using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game through the example's host, one fresh save folder a test.
public abstract class GameTest : IDisposable
{
    protected readonly string saveDir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
    protected Session session;

    protected GameTest() { session = new Session(saveDir); }

    // Runs the lines and returns what they print.
    protected string Play(params string[] lines)
    {
        StringBuilder s = new StringBuilder();
        foreach (string line in lines) s.Append(session.Run(line));
        return s.ToString();
    }

    // The program started again on the same save folder.
    protected void Restart() { session = new Session(saveDir); }

    // New game named "explorer" in the opening level, the intro messages read through.
    protected void NewGame()
    {
        Play("click NewGame", "type explorer", "key enter", "wait 4");
        SkipMessages();
        Play("wait 2");
    }

    protected void SkipMessages()
    {
        for (int i = 0; i < 40 && DialogboxManager.Dm.messageBoxIsOn; i++) Play("key space", "wait 0.2");
    }

    public void Dispose()
    {
        if (Directory.Exists(saveDir)) Directory.Delete(saveDir, true);
    }
}
