// The menu: register, log in, play as a guest, run from the start as a player runs it.
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

public class MenuTests
{
    [Fact]
    public void RegisterRefusesANickOrEmailAlreadyUsed()
    {
        // Account sets the email to the nick itself, so the first registration below, with nick
        // and email both new, succeeds, the repeat clashes on both, and the third clashes on the
        // nick alone.
        string nick = Play.Account(0);
        string output = Play.Run($"type RegisterNick {nick}x; type RegisterPassword pw; type RegisterEmail {nick}x@mail.org; click Register; show RegisterStatus; " +
            $"click Register; show RegisterStatus; type RegisterNick {nick}; type RegisterEmail other{nick}; click Register; show RegisterStatus");
        Assert.Equal($"{nick}x@mail.org", Play.Email(nick + "x"));
        Assert.Matches("text=\"<b><color=green>Successfully registed!</color></b>\"(.|\n)*color=red>Nick or email already used!(.|\n)*color=red>Nick or email already used!", output);
    }

    [Fact]
    public void LoginReadsTheAccountAndRefusesAWrongPassword()
    {
        string nick = Play.Account(250, Play.Inventory((3, 2, 7)));
        // The nick % with the right password must fail too, which is why two "Not Logged" lines
        // are counted below; Play.Login then logs in with the real nick.
        string output = Play.Run($"type LoginNick {nick}; type LoginPassword wrong; click Login; show LoginStatus; frames 2; type LoginNick %; type LoginPassword secret; click Login; frames 2; {Play.Login(nick)}; " +
            "show HealtText; press i; frames 2; show Money; show 3");
        Assert.Contains("text=\"<b><color=red>Nickname or password are invalid!</color></b>\"", output);
        Assert.Equal(2, Regex.Matches(output, "Not Logged").Count);
        Assert.Contains("Logged!", output);
        Assert.Contains("[GUI] <size=16>", output);
        Assert.Contains("HealtText active=True position=(0.00, 0.00, 0.00) rotation=(0.00, 0.00, 0.00) text=\"100\"", output);
        Assert.Contains("text=\"250\"", output);
        // Play.Inventory put 7 of item 2 in slot 3, so slot 3 must show that amount and the name
        // Helmet.
        Assert.Matches("\n3 active=True.*\n  ItemIcon\\(Clone\\).*\n    Amount .*text=\"7\".*\n    Name .*text=\"Helmet\"", output);
    }

    [Fact]
    public void AGuestPlaysWithANick()
    {
        string server = Play.Server(out var process);
        using (process)
        {
            // The watcher starts first and shows the remote player after 80 frames, so its output
            // must carry the nick that the second player sets.
            Task<string> watcher = Play.Player("type Nick watcher; click SetNick; frames 80; show RemotePlayer(Clone)", server);
            string output = Play.Player("frames 10; type Nick guest7; click SetNick; frames 120; show HealtText", server).Result;
            Assert.Contains("text=\"100\"", output);
            Assert.Contains("[GUI] <size=16>", output);
            Assert.Matches("Nick active=True.* text=\"guest7\"", watcher.Result);
            process.Kill();
        }
    }
}
