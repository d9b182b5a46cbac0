using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Plays the example's scene through its commands, as a user at the keyboard would.
static class Play
{
    // Runs the commands; returns what was printed meanwhile (sounds, log lines, errors).
    public static string Run(params string[] commands) => Printed(() => { foreach (string c in commands) Example.Do(c); });

    /// <summary>
    /// Output and error go to one writer so that errors show up in the returned text. The finally
    /// restores both even if act throws, so later tests do not print into this writer.
    /// </summary>
    public static string Printed(Action act)
    {
        TextWriter screen = Console.Out, errors = Console.Error;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        Console.SetError(printed);
        try { act(); }
        finally { Console.SetOut(screen); Console.SetError(errors); }
        return printed.ToString();
    }

    public static string MouseAt(Vector3 world)
    {
        Vector3 p = PlayerCamera.instance.playerCamera.WorldToScreenPoint(world);
        // Screen coordinates are rounded to whole pixels, the form the mouse command takes.
        return $"mouse {p.x:F0} {p.y:F0}";
    }

    public static string[] Click(string button) => new[] { "press " + button, "release " + button };

    public static string[] Box(int x0, int y0, int x1, int y1) =>
        new[] { $"mouse {x0} {y0}", "press leftButton", $"mouse {x1} {y1}", "release leftButton" };

    /// <summary>
    /// With own false this gives the units whose hwid differs from the local player's.
    /// </summary>
    public static List<T> Own<T>(bool own = true) where T : Unit => Object.FindObjectsOfType<T>()
        .Where(u => (u.assignedHwid.Value == Player.instance.playerHwid.Value) == own).ToList();

    public static List<Unit> Selected => PlayerSelectionController.instance.selectedUnits;

    public static Color Colour(Component c) => c.GetComponentInChildren<SkinnedMeshRenderer>().material.GetColor("_Color");
}
