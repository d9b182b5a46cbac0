using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The player's jobs, each from the example's start, through its devices.
public class PlayerJobTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test begins from a fresh start of the
    /// example.
    /// </summary>
    public PlayerJobTests() => Example.Start();

    [Fact]
    public void StartGivesThePlayerItsHwidAndColourAndRegistersOnlyItsOwn()
    {
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, Player.instance.playerHwid.Value);
        Assert.Equal(Color.blue, Player.instance.playerColor.Value);
        var own = Play.Own<Unit>();
        Assert.Equal(4, own.Count);
        Assert.Equal(4, PlayerSelectionController.instance.avaliableUnits.Count);
        Assert.All(own, u => Assert.Contains(u, PlayerSelectionController.instance.avaliableUnits));
        Assert.All(own, u => Assert.Equal(Color.blue, Play.Colour(u)));
        Assert.All(Play.Own<Unit>(false), u => Assert.Equal(Color.white, Play.Colour(u)));
        Assert.Single(PlayerSelectionController.instance.avaliableBuildings);

        Rpcs.SpawnUnit("Tank", Player.instance.playerHwid.Value, Vector3.zero, Quaternion.identity, 0);
        // Six holds only if the start has one unit of another hwid besides the four own units, and
        // the call adds exactly one.
        Assert.Equal(6, Object.FindObjectsOfType<Unit>().Length);
    }

    [Fact]
    public void CameraPansClampedRisesWithinLimitsAndEdgePanningToggles()
    {
        Transform camera = PlayerCamera.instance.transform;
        // The exact values expected are the pan and height limits that the test name calls
        // clamping.
        Play.Run("press rightArrow", "wait 5", "release rightArrow", "scroll 1", "scroll 1");
        Assert.Equal(new Vector3(60, 100, 0), camera.position);
        // Three steps down reach the lowest height of 20. The mouse at screen x 0 sits on the left
        // edge and pans left.
        Play.Run("scroll -1", "scroll -1", "scroll -1", "mouse 0 540", "wait 1");
        Assert.Equal(20, camera.position.y);
        Assert.True(camera.position.x < 45);
        float x = camera.position.x;
        // The m key turns edge panning off, so x must stay put to three decimals although the
        // mouse is still on the edge.
        Play.Run("press m", "release m", "wait 1");
        Assert.Equal(x, camera.position.x, 3);
    }

    [Fact]
    public void AClientThatJoinsAndLeavesTakesNoneOfTheHostsCameraHudOrControls()
    {
        PlayerCamera own = PlayerCamera.instance;
        // A second player, owned by client 1, is spawned in this same process. It must not take
        // the singletons, the HUD or the input from the host's player.
        GameObject client = (GameObject)Object.Instantiate(NetworkManager.Singleton.NetworkConfig.PlayerPrefab);
        client.GetComponent<NetworkObject>().SpawnAsPlayerObject(1);
        Play.Run("wait 1");
        Assert.Equal(own, PlayerCamera.instance);
        Assert.False(client.GetComponent<Camera>().enabled);

        Play.Run(Play.Box(700, 400, 900, 600));
        Assert.Equal(own.GetComponentInChildren<UI_PlayerHUD>(), UI_PlayerHUD.instance);
        Play.Run(Play.Click("a"));
        Play.Run(Play.Click("rightButton"));
        Assert.All(Play.Selected, u => Assert.True(u.aMoveInProgress));

        // Despawn destroys the client. Input that follows must still move the host's camera and
        // print no exception.
        client.GetComponent<NetworkObject>().Despawn();
        string printed = Play.Run("press upArrow", "wait 1", "release upArrow", "press rightButton", "release rightButton");
        Assert.True(own.transform.position.z > 10);
        Assert.DoesNotContain("Exception", printed);
    }

    [Fact]
    public void BoxSelectsOnlyOwnUnitsAndEscapeDeselectsForGood()
    {
        Play.Run(Play.Box(10, 10, 1900, 1000));
        Assert.Equal(4, Play.Selected.Count);
        Assert.All(Play.Selected, u => Assert.True(u.healthUIObject.activeSelf));
        // Selecting shows the name of a selected unit type.
        Assert.Contains(Object.FindObjectsOfType<UnityEngine.UI.Text>(), t => t.text == "Builder" || t.text == "Infantry");

        Play.Run(Play.Click("escape"));
        // The wait checks that the deselection lasts beyond the release.
        Play.Run("wait 1");
        Assert.Empty(Play.Selected);
        Assert.DoesNotContain(Object.FindObjectsOfType<UnityEngine.UI.Text>(), t => t.name == "Selected Name");
    }

    [Fact]
    public void RightClickSendsEachSelectedUnitToItsOwnPlaceThenIdle()
    {
        Play.Run(Play.Box(700, 400, 900, 600));
        Play.Run(Play.MouseAt(new Vector3(10, 0, -10)));
        Play.Run(Play.Click("rightButton"));
        Play.Run("wait 6");
        var places = Play.Selected.Select(u => u.transform.position).ToList();
        // Four different places, each within 3 of the clicked point.
        Assert.Equal(4, places.Distinct().Count());
        Assert.All(places, p => Assert.True(Vector3.Distance(p, new Vector3(10, 0, -10)) < 3));
        Assert.All(Play.Selected, u => Assert.Equal("Idle", u.animator.playing));
    }

    [Fact]
    public void FormationDragShowsAMarkerPerUnitAndTheyTakeThosePlaces()
    {
        Play.Run(Play.Box(700, 400, 900, 600));
        // The right button is held while the left button drags from z -10 toward z -15. This draws
        // a formation whose markers all stay at the press point's z.
        Play.Run(Play.MouseAt(new Vector3(0, 0, -10)), "press rightButton", "press leftButton", Play.MouseAt(new Vector3(0, 0, -15)));
        var markers = Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("Formation Marker")).Select(t => t.position).ToList();
        Assert.Equal(4, markers.Count);
        Assert.All(markers, m => Assert.Equal(-10, m.z, 0.1f));

        Play.Run("release leftButton", "release rightButton", "wait 6");
        Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("Formation Marker"));
        // Both lists are sorted by x, so the check does not depend on which unit took which
        // marker.
        Assert.Equal(markers.OrderBy(m => m.x), Play.Selected.Select(u => u.transform.position).OrderBy(p => p.x));
    }

    [Fact]
    public void ClickSelectsABuildingAndEscapeDeselectsIt()
    {
        Building headquarters = PlayerSelectionController.instance.avaliableBuildings[0];
        Play.Run(Play.MouseAt(headquarters.transform.position));
        Play.Run(Play.Click("leftButton"));
        Assert.Equal(new[] { headquarters }, PlayerSelectionController.instance.selectedBuildings);
        Assert.Contains(Object.FindObjectsOfType<UnityEngine.UI.Text>(), t => t.text == "Headquarters");
        Play.Run(Play.Click("escape"));
        Assert.Empty(PlayerSelectionController.instance.selectedBuildings);
    }

    [Fact]
    public void ProductionBuildsAStructureWhichIsPlacedOnlyWhereNothingStands()
    {
        // 5.5 seconds are enough for the structure to finish, as the completion sound shows.
        string printed = Play.Run("mouse 1820 900", "press leftButton", "release leftButton", "wait 5.5");
        Assert.Contains("[sound] Building", printed);
        Assert.Contains("[sound] Construction completed", printed);

        // This click takes up the finished structure as a ghost that follows the mouse.
        Play.Run("press leftButton", "release leftButton");
        Building headquarters = PlayerSelectionController.instance.avaliableBuildings[0];
        Play.Run(Play.MouseAt(headquarters.transform.position), "wait 0.2");
        GameObject ghost = PlayerBuildingController.instance.buildingGhost;
        Assert.False(PlayerBuildingController.instance.canPlace);
        Assert.Contains(headquarters.GetComponentsInChildren<Transform>(), t => t.name == "Radius Circle");
        // The click over the headquarters places nothing, and the ghost remains.
        Play.Run(Play.Click("leftButton"));
        // Unity's bool conversion of an Object turns false once it is destroyed.
        Assert.True(ghost);

        // The building stands at the press point; the drag to x 14 does not move it.
        Play.Run(Play.MouseAt(new Vector3(10, 0, -10)), "wait 0.2", "press leftButton", Play.MouseAt(new Vector3(14, 0, -10)), "release leftButton", "wait 0.2");
        Assert.False(ghost);
        OtherBuilding placed = Object.FindObjectsOfType<OtherBuilding>().Single();
        Assert.True(Vector3.Distance(new Vector3(10, 0, -10), placed.transform.position) < 0.1f);
        Assert.Equal(Color.blue, Play.Colour(placed));
        Assert.True(placed.miniMapObject.activeSelf);
        Assert.Equal("Rise", placed.GetComponent<Animator>().playing);
        Assert.DoesNotContain(headquarters.GetComponentsInChildren<Transform>(), t => t.name == "Radius Circle");

        // After placement, production can start again.
        printed = Play.Run("mouse 1820 900", "press leftButton", "release leftButton");
        Assert.Contains("[sound] Building", printed);
    }

    [Fact]
    public void ProductionHoldsResumesAndCancelsAndRightClickDropsTheGhost()
    {
        Play.Run("mouse 1820 900", "press leftButton", "release leftButton");
        // The first right click holds the production, and a second one cancels it.
        Play.Run(Play.Click("rightButton"));
        Assert.Contains("[sound] Canceled", Play.Run(Play.Click("rightButton")));
        Assert.Contains("[sound] Building", Play.Run(Play.Click("leftButton")));
        Assert.Contains("[sound] On hold", Play.Run(Play.Click("rightButton")));
        // While it is on hold, production does not finish.
        Assert.DoesNotContain("completed", Play.Run("wait 6"));
        Assert.Contains("[sound] Construction completed", Play.Run("press leftButton", "release leftButton", "wait 6"));

        // This click takes up the finished structure, and the right click below drops it.
        Play.Run(Play.Click("leftButton"));
        Play.Run("mouse 600 300", "wait 0.2");
        Assert.True(PlayerBuildingController.instance.buildingGhost);
        Play.Run(Play.Click("rightButton"));
        Assert.Null(PlayerBuildingController.instance.buildingGhost);
    }

    [Fact]
    public void FloatingObjectKeepsToTheWaterHeight()
    {
        var water = Object.FindObjectsOfType<UnityEngine.Rendering.HighDefinition.WaterSurface>().Single();
        // At least one floating object must sit at exactly the water's height.
        Assert.Contains(Object.FindObjectsOfType<WaterSurfaceTransform>(), f => f.transform.position.y == water.transform.position.y);
    }

    [Fact]
    public void CallsNoInputReaches()
    {
        Assert.Contains("[log] hello", Play.Printed(() => Rpcs.SendLog("hello")));

        Building headquarters = PlayerSelectionController.instance.avaliableBuildings[0];
        // The minimap object is hidden first, so the assertion shows that SpawnBuildingJIP turned
        // it on again.
        headquarters.miniMapObject.SetActive(false);
        Rpcs.SpawnBuildingJIP(headquarters.NetworkObjectId, true);
        Assert.True(headquarters.miniMapObject.activeSelf);

        Unit unit = Play.Own<Unit>()[0];
        Material outline = unit.GetComponentInChildren<SkinnedMeshRenderer>().materials[1];
        unit.SetOutline(1);
        Assert.Equal(1, outline.GetFloat("_SetOutline"));
        Assert.Equal(Color.blue, outline.GetColor("_OutlineColor"));
        unit.SetOutline(0);
        Assert.Equal(0, outline.GetFloat("_SetOutline"));

        string sounds = Play.Printed(() => { for (int i = 0; i < 5; i++) PlayerSoundController.instance.PlaySound(i); });
        Assert.Equal(new[] { "Building", "Construction completed", "Canceled", "On hold", "Training" },
            sounds.Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Select(l => l.Substring(8, l.IndexOf(" at ") - 8)));
    }
}
