// What one player does alone (walking, zones, inventory, weapons, vehicles, the NPC, the wheel), run from the start as a player runs it.
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class SoloTests
{
    /// <summary>
    /// Each run starts as a guest named bob and gives the scene 20 frames before the steps that
    /// follow.
    /// </summary>
    const string Guest = "type Nick bob; click SetNick; frames 20";

    [Fact]
    public void WalkRunTurnAndSwitchPerspective()
    {
        // The mouse values are pointer positions: going from 90 to 180 turns the player a further
        // 90 degrees, to the 180 asserted below, and press r brings the FPSCamera that the second
        // check expects.
        string output = Play.Run($"{Guest}; hold w; frames 20; release w; hold left shift; hold w; frames 10; release w; release left shift; " +
            "mouse 90 0; hold w; frames 10; release w; show Player; press r; frames 2; mouse 180 0; frames 2; show Player; show HealtBar; show HealtText; " +
            "hold w; frames 5; press i; frames 20; release w; show Player");
        Assert.Contains("Player active=True position=(0.90, 0.00, 4.10) rotation=(0.00, 90.00, 0.00)", output);
        Assert.Matches("Player active=True position=\\(0.90, 0.00, 4.10\\) rotation=\\(0.00, 180.00, 0.00\\)(.|\n)*FPSCamera active=True", output);
        // Holding w over the last 25 frames moves the player only 0.5, from 4.10 to 3.60, so
        // walking stops once the inventory is open.
        Assert.Contains("Player active=True position=(0.90, 0.00, 3.60) rotation=(0.00, 180.00, 0.00)", output);
        Assert.Contains("HealtBar active=True position=(0.00, 0.00, 0.00) rotation=(0.00, 0.00, 0.00) size=(250.00, 0.00)", output);
        Assert.Contains("text=\"100\"", output);
    }

    [Fact]
    public void TheLabelTellsTheSafeZoneFromThePvpZone()
    {
        string output = Play.Run($"{Guest}; hold w; frames 40; release w; frames 2; hold s; frames 40; release s; frames 2");
        // The search starts at the first safezone label, so the pattern needs safezone, then pvp
        // zone after walking out, then safezone again after walking back.
        Assert.Matches("In safezone</b> 'Spawn'(.|\n)*In pvp zone(.|\n)*In safezone</b> 'Spawn'", output.Substring(output.IndexOf("In safezone")));
    }

    [Fact]
    public void InventoryShowsDragsDropsAndPicksUpStacking()
    {
        string nick = Play.Account(30, Play.Inventory((0, 0, 2), (1, 2, 1)));
        // Moving from 100 to 228 with the left button held drags slot 0's two coins to slot 2; the
        // right click then drops one coin as an ItemDrop, and walking onto it stacks it back to 2.
        string output = Play.Run($"{Play.Login(nick)}; press i; frames 2; show Money; mouse 100 400; mousedown 0; frames 1; mouse 228 400; frames 2; mouseup 0; frames 2; show 0; show 2; " +
            "mousedown 1; frames 1; mouseup 1; frames 1; show 2; show ItemDrop(Clone); press i; mouse 0 0; frames 2; hold w; frames 10; release w; press i; frames 2; show 2; show ItemDrop(Clone)");
        Assert.Contains("Money active=True position=(0.00, 0.00, 0.00) rotation=(0.00, 0.00, 0.00) text=\"30\"", output);
        Assert.Matches("\n0 active=True.*\n2 active=True.*\n  ItemIcon.*\n.*text=\"2\"\n.*text=\"Coin\"", output);
        Assert.Matches("\n2 active=True.*\n  ItemIcon.*\n.*text=\"1\"\n.*text=\"Coin\"\nItemDrop\\(Clone\\) active=True position=\\(0.00, 0.00, 1.00\\)", output);
        Assert.Matches("\n2 active=True.*\n  ItemIcon.*\n.*text=\"2\"\n.*text=\"Coin\"\nno object ItemDrop\\(Clone\\)", output);
    }

    [Fact]
    public void WeaponsArePickedSwitchedShotWithRechargeAndThrown()
    {
        string output = Play.Run($"{Guest}; mouse 90 0; frames 3; press 1; frames 2; mouse 0 0; frames 2; hold w; frames 40; release w; show Hand; " +
            "mousedown 0; frames 60; show Hand; frames 36; show Hand; frames 40; mouseup 0; show Bullet(Clone); show Hand; press q; frames 5; show Rifle; show Hand");
        string[] parts = output.Split("Hand active");
        Assert.Matches("Pistol active=False(.|\n)*Rifle active=True", parts[1]);
        // Splitting at each shown Hand leaves the output between shows in parts 1 to 3, so the
        // counts are 5 shots in the first 60 frames, none in the next 36, and 3 in the last 40.
        Assert.Equal(new[] { 5, 0, 3 }, parts[1..4].Select(p => Regex.Matches(p, "\nShoot\n").Count));
        // Three digits before the point mean the bullet flew more than 100 along z.
        Assert.Matches("Bullet\\(Clone\\) active=True position=\\(0.40, 0.50, [1-9]\\d\\d\\.", output);
        Assert.Contains("Rifle active=True position=(0.40, 0.50, 5.40)", output);
        // After q throws the rifle, the last part must end with the pistol back in the hand.
        Assert.Matches("^=True.*\n  Pistol active=True.*\n    Canon.*\nApplication", parts[^1]);
    }

    [Fact]
    public void TheCarSteersTheShipFliesAndShiftLeavesBeside()
    {
        var (car, ship, _) = Two.Play($"{Play.Login(Play.Account(1000))}; hold w; frames 95; release w; frames 10; press e; frames 2; hold w; hold d; frames 20; release w; frames 1; show Car(Clone); release d; press left shift; frames 2; show Player",
            $"{Play.Login(Play.Account(1000))}; hold s; frames 95; release s; frames 10; mouse 180 0; frames 2; press e; frames 2; hold w; hold a; frames 25; release a; release w; frames 1; show Ship(Clone); press left shift; frames 2; show Player");
        Assert.Contains("Car(Clone) active=True position=(0.40, 0.00, 17.97) rotation=(0.00, 12.00, 0.00)", car);
        // 42 is the car's 12 plus a steer angle of 30, as GetWorldPose adds it; turning at 30
        // degrees a second for the 20 frames of 0.02 s with w held gives the 12.
        Assert.Contains("Visual active=True position=(-0.27, -0.50, 19.65) rotation=(0.00, 42.00, 0.00)", car);
        // Left shift puts the player beside the car rather than inside it.
        Assert.Contains("Player active=True position=(-1.07, 0.00, 18.28)", car);
        Assert.Matches("Ship\\(Clone\\) active=True position=\\(-0\\.\\d\\d, -0\\.0\\d, -12\\.\\d\\d\\) rotation=\\(1.27, 314.99, 358.73\\)", ship);
        Assert.Matches("Player active=True position=\\(-1\\.\\d\\d, -0\\.0\\d, -13\\.\\d\\d\\)", ship);
    }

    [Fact]
    public void TheNpcGivesItsRewardOnOkOnly()
    {
        string output = Play.Run($"{Guest}; mouse -90 0; frames 2; press e; frames 2; show NPCBox; click OK; frames 2; show NPCBox; " +
            "press e; frames 2; click Close; frames 2; show NPCBox; press i; frames 2; show 0");
        // OK closes the box and gives the potion; opening it again and pressing Close gives
        // nothing more, so slot 0 holds just one.
        Assert.Matches("NPCBox active=True.*\n  Text .*text=\"Take this potion, traveller.\"(.|\n)*NPCBox active=False(.|\n)*NPCBox active=False", output);
        Assert.Matches("\n0 active=True.*\n  ItemIcon.*\n.*text=\"1\"\n.*text=\"Potion\"", output);
    }

    [Fact]
    public void UpAndDownSpinTheWheel()
    {
        string output = Play.Run($"{Guest}; press up; frames 1; show Wheel; press down; frames 1; show Wheel; press down; frames 1; show Wheel");
        // Euler angles print from 0 to 360, so 348.54 is a turn of -11.46 degrees about x.
        Assert.Matches("Wheel .*rotation=\\(348.54, 0.00, 0.00\\)(.|\n)*Wheel .*rotation=\\(348.54, 0.00, 0.00\\)(.|\n)*Wheel .*rotation=\\(0.00, 0.00, 0.00\\)", output);
    }
}
