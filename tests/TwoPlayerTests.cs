// What passes between players (seeing each other, shots, bought vehicles, dropped items, driving), two players run from the start on one game server stand-in.
using Xunit;

/// <summary>
/// Each test runs two scripted players at once through Two.Play. The returned tuple holds the first
/// script's output, the second script's output and the server's output, in that order.
/// </summary>
public class TwoPlayerTests
{
    [Fact]
    public void PlayersSeeEachOtherAppearMoveAndGo()
    {
        // Bob's script runs 145 frames and Ann's runs 270. Ann's first show, at frame 120, catches
        // bob while he is connected. Her second show, at frame 270, comes after bob's script has
        // ended.
        var (ann, _, _) = Two.Play("type Nick ann; click SetNick; frames 120; show RemotePlayer(Clone); frames 150; show RemotePlayer(Clone)",
            "type Nick bob; click SetNick; frames 20; mouse 90 0; frames 3; press 1; frames 2; hold w; frames 20; release w; frames 100");
        // The (.|\n)* parts let the pattern span lines, so the position, the active Rifle, the
        // nick "bob" and the bar size must appear in that order.
        Assert.Matches("RemotePlayer\\(Clone\\) active=True position=\\(2.00, 0.00, 0.00\\)(.|\n)*Rifle active=True(.|\n)*Nick .*text=\"bob\"\n.*\n    Bar .*size=\\(470.00", ann);
        // The disconnect line must come before the report that the remote object is gone.
        Assert.Matches("Player disconnected, id:\\d+(.|\n)*no object RemotePlayer\\(Clone\\)", ann);
    }

    [Fact]
    public void AKillingShotRespawnsTheVictimAndMovesMoney()
    {
        string shooter = Play.Account(1000), victim = Play.Account(1000);
        // The shooter walks forward for 40 frames and waits 80 frames, then holds the mouse button
        // for 70 frames. The victim is still in the game at that point.
        Two.Play($"{Play.Login(shooter)}; frames 20; hold w; frames 40; release w; frames 80; mousedown 0; frames 70; mouseup 0; frames 30",
            $"{Play.Login(victim)}; frames 20; hold w; frames 60; release w; frames 150");
        // The shooter's money goes from 1000 to 1060, a gain of 60. The victim's goes from 1000 to
        // 950, a loss of 50.
        Assert.Equal(1060, Play.Money(shooter));
        Assert.Equal(950, Play.Money(victim));
    }

    [Fact]
    public void AShotInASafeZoneTakesNoHealth()
    {
        var (_, victim, _) = Two.Play("type Nick ann; click SetNick; frames 20; hold s; frames 40; release s; frames 10; mousedown 0; frames 30; mouseup 0; frames 20",
            "type Nick bob; click SetNick; frames 130; show HealtText");
        // The victim's output shows a shot was seen, yet health still reads 100.
        Assert.Contains("Shooting", victim);
        Assert.Contains("HealtText active=True position=(0.00, 0.00, 0.00) rotation=(0.00, 0.00, 0.00) text=\"100\"", victim);
    }

    [Fact]
    public void BuyingAVehicleShowsItToEveryoneAndTakesItsPrice()
    {
        string buyer = Play.Account(1000);
        var (guest, bought, _) = Two.Play("type Nick ann; click SetNick; frames 30; hold s; frames 90; release s; frames 60; show Car(Clone); show Ship(Clone)",
            $"{Play.Login(buyer)}; frames 20; hold w; frames 95; release w; frames 10; press i; frames 2; show Money; frames 60; show Ship(Clone)");
        Assert.Contains("Car(Clone) active=True position=(0.00, 0.00, 14.00)", guest);
        Assert.Contains("no object Ship(Clone)", guest);
        Assert.Contains("no object Ship(Clone)", bought);
        // The buyer's money goes from 1000 to 900.
        Assert.Contains("Money active=True position=(0.00, 0.00, 0.00) rotation=(0.00, 0.00, 0.00) text=\"900\"", bought);
    }

    [Fact]
    public void ADroppedItemAppearsForTheOtherAndGoesWhenPickedUp()
    {
        // The dropping account starts with zero money and one inventory entry.
        string owner = Play.Account(0, Play.Inventory((0, 1, 3)));
        var (picker, dropper, server) = Two.Play("type Nick ann; click SetNick; frames 90; show ItemDrop(Clone); hold w; frames 10; release w; frames 30; press i; frames 2; show 0",
            $"{Play.Login(owner)}; frames 40; press i; frames 2; mouse 100 400; mousedown 1; frames 1; mouseup 1; frames 2; show ItemDrop(Clone); frames 100; show ItemDrop(Clone)");
        Assert.Contains("ItemDrop(Clone) active=True position=(0.00, 0.00, 1.00)", picker);
        // After the pickup, slot 0 of the picker's inventory shows one Potion.
        Assert.Matches("Amount .*text=\"1\".*\n    Name .*text=\"Potion\"", picker);
        Assert.Matches("ItemDrop\\(Clone\\) active=True(.|\n)*no object ItemDrop\\(Clone\\)", dropper);
        // The server output must contain this exact record.
        Assert.Contains(": SID:1|AM:1|;", server);
    }

    [Fact]
    public void OthersFollowADrivenCarThatIsFreeAgainWhenItsDriverLeaves()
    {
        string driver = Play.Account(1000);
        var (other, _, _) = Two.Play("type Nick ann; click SetNick; frames 30; hold w; frames 30; release w; frames 180; show Car(Clone); show RemotePlayer(Clone); " +
            "frames 20; hold w; frames 100; release w; frames 20; press e; frames 5; hold w; frames 10; release w; frames 5; show Car(Clone)",
            $"{Play.Login(driver)}; frames 20; hold w; frames 95; release w; frames 10; press e; frames 5; hold w; frames 20; release w; frames 80; press left shift; frames 300");
        // The remote player sits at the car's position, z=18, so the driver's avatar moves with
        // the car.
        Assert.Matches("Car\\(Clone\\) active=True position=\\(0.00, 0.00, 18.00\\)(.|\n)*RemotePlayer\\(Clone\\) active=True position=\\(0.00, 0.00, 18.00\\)", other);
        Assert.Contains("Press 'SHIFT'</b> to close vehicle", other);
        // After the driver leaves, the other player presses e and drives the same car to z=20.
        Assert.Contains("Car(Clone) active=True position=(0.00, 0.00, 20.00)", other);
    }
}
