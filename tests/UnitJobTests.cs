using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Fights and building by a unit, from the example's start, through its devices.
public class UnitJobTests
{
    /// <summary>
    /// A new instance for each test restarts the example, so no fight carries over.
    /// </summary>
    public UnitJobTests() => Example.Start();

    [Fact]
    public void AUnitInRangeIsShotDownDeselectedAndDespawnedAndTheShooterStandsIdle()
    {
        Unit enemy = Play.Own<Unit>(false).OrderBy(u => u.transform.position.x).First();
        Play.Run(Play.Box(830, 520, 870, 560));
        Play.Run(Play.MouseAt(enemy.transform.position + new Vector3(-7, 0, 0)));
        Play.Run(Play.Click("rightButton"));
        string printed = Play.Run("wait 10");

        Unit dead = Object.FindObjectsOfType<Unit>().Single(u => u.unitIsDead.Value);
        // The unit that dies is the own unit on the positive-x side.
        Assert.Equal(Play.Own<Unit>().Single(u => u.transform.position.x > 0), dead);
        Assert.Equal(0, dead.health.Value);
        Assert.Equal("Death", dead.animator.playing);
        Assert.DoesNotContain(dead, Play.Selected);
        Assert.False(dead.healthUIObject.activeSelf);
        Assert.Contains("[sound] Weapon fire", printed);
        Assert.All(Object.FindObjectsOfType<Unit>().Where(u => !u.unitIsDead.Value), u => Assert.Equal("Idle", u.animator.playing));

        Play.Run("wait 10");
        // Unity's == counts a destroyed object as null, so this means the dead unit is gone after
        // the further wait.
        Assert.True(dead == null);
    }

    [Fact]
    public void AUnitWhoseTargetFallsBeforeItsFirstShotTurnsToTheNextOne()
    {
        Unit opponent = Play.Own<Unit>(false).OrderBy(u => u.transform.position.x).First();
        Play.Run(Play.Box(790, 520, 870, 560));
        Play.Run(Play.MouseAt(new Vector3(14, 0, 10)));
        Play.Run(Play.Click("rightButton"));
        // Frames are stepped one at a time, up to 300, until the opponent starts attacking. Its
        // target can then be killed before the first shot.
        for (int i = 0; i < 300 && !opponent.isAttacking; i++)
            Engine.Step();
        Unit first = opponent.attackingUnit;
        first.health.Value = 0; // another unit's shot lands first

        Play.Run("wait 2");
        Assert.True(first.unitIsDead.Value);
        // The opponent must have switched to a living target and still be attacking.
        Assert.False(opponent.attackingUnit.unitIsDead.Value);
        Assert.Equal("Attack", opponent.animator.playing);
    }

    [Fact]
    public void AttackMoveStopsToFightOnTheWayThenWalksOn()
    {
        Play.Run(Play.Box(700, 500, 900, 600));
        Play.Run(Play.Click("a"));
        Play.Run(Play.MouseAt(new Vector3(34, 0, 8)));
        Play.Run(Play.Click("rightButton"));
        Play.Run("wait 15");

        Assert.All(Play.Own<Unit>(false), u => Assert.True(u.unitIsDead.Value));
        // The surviving infantry went on past x 30, toward the target at x 34.
        Assert.All(Play.Own<Infantry>().Where(u => !u.unitIsDead.Value), u => Assert.True(u.transform.position.x > 30));
    }

    [Fact]
    public void FriendlyFireTurnsOwnUnitsOnEachOtherUntilToggledOff()
    {
        Play.Run(Play.Box(760, 500, 830, 600));
        Assert.Equal(2, Play.Selected.Count);
        // The f key turns friendly fire on, and one second is enough for the two selected units to
        // hurt each other.
        Play.Run("press f", "release f", "wait 1");
        Assert.All(Play.Selected, u => Assert.True(u.health.Value < 100));

        // After friendly fire is turned off, health must stay unchanged for three seconds.
        Play.Run("press f", "release f", "wait 0.5");
        float[] health = Play.Selected.Select(u => u.health.Value).ToArray();
        Play.Run("wait 3");
        Assert.Equal(health, Play.Selected.Select(u => u.health.Value));
    }

    [Fact]
    public void TheBuilderWalksToThePlacedGhostAndBuildsItUnlessMovedAway()
    {
        Builder builder = Play.Own<Builder>().Single();
        // The box holds only the builder. The q key opens its ability, which shows the ability
        // image.
        Play.Run(Play.MouseAt(builder.transform.position + new Vector3(-1, 0, -1)), "press leftButton",
            Play.MouseAt(builder.transform.position + new Vector3(1, 0, 1)), "release leftButton", "press q", "release q");
        Assert.Contains(Object.FindObjectsOfType<UnityEngine.UI.Image>(), i => i.sprite == builder.abilityImage);

        Vector3 site = new Vector3(-10, 0, -15);
        Play.Run(Play.MouseAt(site), "wait 0.2");
        Assert.Equal("Headquarters(Clone)", PlayerBuildingController.instance.buildingGhost.name);
        Play.Run("press leftButton", Play.MouseAt(site + new Vector3(3, 0, 0)), "release leftButton", "wait 0.3");
        Play.Run(Play.MouseAt(new Vector3(0, 0, -5)));
        // Moving the builder away before it builds leaves the headquarters as the only building.
        Play.Run(Play.Click("rightButton"));
        Play.Run("wait 5");
        Assert.Single(Object.FindObjectsOfType<Building>());

        Play.Run("press q", "release q", Play.MouseAt(site), "wait 0.2", "press leftButton", "release leftButton", "wait 5");
        // The new building stands where the builder stands.
        Building built = Object.FindObjectsOfType<Building>().Single(b => b.transform.position == builder.transform.position);
        Assert.True(Vector3.Distance(site, built.transform.position) < 0.1f);
        Assert.Equal(Color.blue, Play.Colour(built));
        Assert.True(built.miniMapObject.activeSelf);
        Assert.Contains(built, PlayerSelectionController.instance.avaliableBuildings);
    }
}
