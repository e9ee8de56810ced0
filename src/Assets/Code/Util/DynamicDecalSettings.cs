/*
 * A ScriptableObject that holds decal pool definitions, four layer names and two rendering flags.
 * Its constructor seeds one "Default" pool. Each PoolInstance gets an id that differs from those
 * in the array it is given, along with fifteen preset limits.
 */
using UnityEngine;
using System;

public class DynamicDecalSettings : ScriptableObject
{
    public PoolInstance[] pools;
    public string[] layerNames;

    public bool highPrecision;
    public bool forceForward;

    public DynamicDecalSettings()
    {
        // initialize data field
        pools = new PoolInstance[1] { new PoolInstance("Default", null) };
        layerNames = new string[4] { "Layer 1", "Layer 2", "Layer 3", "Layer 4" };

        highPrecision = false;
        forceForward = false;
    }
}

[Serializable]
public class PoolInstance
{
    public int id;
    public string title;
    public int[] limits;
    public PoolInstance(string Title, PoolInstance[] CurrentInstances)
    {
        id = UniqueID(CurrentInstances);
        title = Title;

        limits = new int[15];
        for (int i = 0; i < limits.Length; i++)
        {
            // This gives the limits 250, 300, 350 … up to 950 at index 14 (250 + 14 × 50).
            limits[i] = 250 + i * 50;
        }
    }

    /// <summary>
    /// With a null array the id is 0. Otherwise it returns the smallest positive id not used by any
    /// non-null entry; for example, existing ids {1, 2, 4} give 3.
    /// </summary>
    int UniqueID(PoolInstance[] CurrentInstances)
    {
        int mID = 0;
        bool unique = false;

        if (CurrentInstances != null)
        {
            while (!unique)
            {
                mID += 1;
                unique = true;
                for (int i = 0; i < CurrentInstances.Length; i++)
                {
                    if (CurrentInstances[i] != null && mID == CurrentInstances[i].id)
                    {
                        unique = false;
                    }
                }
            }
        }

        return mID;
    }
}
