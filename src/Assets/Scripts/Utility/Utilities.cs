/*
 * Static helpers shared across the game: random strings and numeric ids, file and folder paths
 * beside the game or under the Assets folder in the editor, a free UDP port search, a UI raycast
 * under the mouse, and unit queries. The unit queries scan every Unit in the scene on each call
 * and sort them by comparing assignedHwid; Unit.Update calls them each frame for units that can
 * attack.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Utilities
{
    /// <summary>
    /// Each character is drawn independently from 62 letters and digits; a length of 0 returns an
    /// empty string.
    /// </summary>
    public static string GenerateRandomString(int length)
    {
        //setup string 
        string s = "";

        for(int i = 0; i < length; i++)
        {
            string characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            int index = Random.Range(0, characters.Length);
            s += characters[index];
        }

        return s;
    }

    #region IDs

    public static int CreateGuid(int amountOfNumbers)
    {
        List<int> idChar = new List<int>();
        string fIdChar = "";

        for(int i = 0; i < amountOfNumbers; i++)
        {
            // Integer Random.Range excludes the upper bound, so each digit is 0 to 8.
            int rng = Random.Range(0, 9);
            idChar.Add(rng);
        }

        foreach(int c in idChar)
        {
            fIdChar += c.ToString();
        }

        // Leading zeros vanish on parsing, so the digits 0, 4, 2 give 42.
        return int.Parse(fIdChar);
    }

    #endregion

    #region Files

    public static string GameQueuePath = "/Game Queue/";

    /// <summary>
    /// Returns true whenever the file existed, including when it has just been deleted.
    /// </summary>
    public static bool CheckIfFileExists(string filePath, string fileName, bool deleteFile)
    {
        string fullPath = string.Format("{0}/{1}", filePath, fileName);

        if (File.Exists(fullPath))
        {
            if (deleteFile)
            {
                File.Delete(fullPath);
            }

            return true;
        }
        return false;
    }

    public static bool DeleteDirectory(string directory)
    {
        if (Directory.Exists(directory))
        {
            Directory.Delete(directory, true);
            return true;
        }
        else
        {
            return false;
        }
    }

    public static string GetMainDirectory()
    {
        string directory = Application.dataPath;

        // In the editor paths start from the Assets folder; a built game uses the current working
        // directory instead.
        if (!Application.isEditor)
        {
            directory = Path.GetFullPath(".");
        }

        return directory;
    }

    public static string GetDataDirectory(string extraPath)
    {
        // extraPath is appended as is, so it should start with a slash; GameQueuePath gives
        // ".../Data/Game Queue/". The folder is created when missing, so the returned path exists.
        string fullPath = Application.dataPath + "/Data" + extraPath;

        if (!Application.isEditor)
        {
            fullPath = Path.GetFullPath(".") + "/Data" + extraPath;
        }

        if (!Directory.Exists(fullPath))
        {
            Directory.CreateDirectory(fullPath);
        }

        return fullPath;
    }

    #endregion

    #region Network

    public static int NextAvaliablePort()
    {
        int nextPort = 7777;

        IPEndPoint[] endPoints = IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners();

        // Each listener whose port equals the current candidate bumps it by one, checked in
        // enumeration order: listeners 7777 then 7778 give 7779, and with nothing on 7777 the
        // result is 7777.
        foreach(IPEndPoint p in endPoints)
        {
            if (nextPort == p.Port)
                nextPort += 1;
        }

        return nextPort;
    }

    #endregion

    #region UI

    public static List<GameObject> RaycastMouse()
    {
        // pointerId -1 is the left mouse button in Unity's input module.
        PointerEventData pointerData = new PointerEventData(EventSystem.current)
        {
            pointerId = -1
        };

        pointerData.position = Input.mousePosition;

        List<RaycastResult> results = new List<RaycastResult>();
        
        // Without an EventSystem no raycast runs and an empty list is returned.
        if(EventSystem.current != null)
            EventSystem.current.RaycastAll(pointerData, results);

        List<GameObject> g = new List<GameObject>();

        foreach(RaycastResult result in results)
        {
            g.Add(result.gameObject);
        }

        return g;
    }

    #endregion
    
    #region Units

    public static List<Unit> GetEnemyUnitsInRadius(Unit thisUnit, float radius)
    {
        List<Unit> units = new List<Unit>();

        Unit[] allUnits = Object.FindObjectsOfType<Unit>();

        foreach(Unit u in allUnits)
        {
            // Skips itself, units with the same owner id, units farther than radius (exactly equal
            // distance still counts) and dead units.
            if (u == thisUnit)
                continue;
            if (u.assignedHwid.Value == thisUnit.assignedHwid.Value)
                continue;
            if (Vector3.Distance(thisUnit.transform.position, u.transform.position) > radius)
                continue;
            if (u.unitIsDead.Value)
                continue;

            units.Add(u);
        }

        return units;
    }

    public static List<Unit> GetPlayerUnitsInRadius(Unit thisUnit, float radius)
    {
        List<Unit> units = new List<Unit>();

        Unit[] allUnits = Object.FindObjectsOfType<Unit>();

        foreach (Unit u in allUnits)
        {
            if (u == thisUnit)
                continue;
            // Mirrors the enemy query but keeps only units that share this unit's owner id.
            if (u.assignedHwid.Value != thisUnit.assignedHwid.Value)
                continue;
            if (Vector3.Distance(thisUnit.transform.position, u.transform.position) > radius)
                continue;
            if (u.unitIsDead.Value)
                continue;

            units.Add(u);
        }

        return units;
    }

    public static void SetColorLocal(GameObject thisObject, Color32 color)
    {
        SkinnedMeshRenderer[] sRenderer = thisObject.GetComponentsInChildren<SkinnedMeshRenderer>();

        foreach(SkinnedMeshRenderer s in sRenderer)
        {
            // Reading .material gives each renderer its own material instance before the colour is
            // set.
            s.material.SetColor("_Color", color);
        }
    }

    #endregion

    #region Physics

    public static List<GameObject> GetGameObjectsInRadius(Vector3 center, float radius, LayerMask layerMask)
    {
        Collider[] colliders = Physics.OverlapSphere(center, radius, layerMask);

        List<GameObject> o = new List<GameObject>();

        for(int i = 0; i < colliders.Length; i++)
        {
            // One entry per collider, so an object with several colliders in range appears several
            // times.
            o.Add(colliders[i].gameObject);
        }

        return o;
    }

    #endregion
}
