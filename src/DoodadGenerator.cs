/*
 * Fills a parent object with randomly scattered decoration prefabs for a level set. Generate
 * clears the parent's old children, then for each doodad entry with a prefab it makes a holder
 * object named after the entry and instantiates that entry's Number of copies under it. Each copy
 * after the first is the best of five random candidates, the one farthest from its nearest
 * sibling. One GameRandom from the SetTracker supplies every position and rotation, so the count
 * and order of Range calls decide all later values.
 */
using UnityEngine;
using System.Collections.Generic;

public static class DoodadGenerator
{
    /// <summary>
    /// One candidate in the best-of-five search; score is the distance from position to its nearest
    /// already placed doodad of the same kind, and a higher score wins.
    /// </summary>
    private struct Placement
    {
        public Vector3 position;
        // The closest possible distance to an object
        public float score;
    }

    public static void Generate(SetMetaData metaData, GameObject parent, SetTracker setTracker)
    {
        if (parent == null)
        {
            Debug.LogError("No doodad parent set on LevelGenerator.");
            return;
        }

        // Destroy all of its children
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            // Object.Destroy is deferred to the end of the frame, so childCount and the child
            // indices stay unchanged while this loop runs.
            Object.Destroy(parent.transform.GetChild(i).gameObject);
        }

        var random = setTracker.Random;
        var doodads = metaData.Doodads;

        foreach (var doodad in doodads)
        {
            // Skip doodads without a prefab
            if (doodad.DoodadPrefab == null)
                continue;

            // Store positions for this kind of doodad to check for positions close to each other.
            var created = new List<Vector3>(doodad.Number);

            var doodadsParent = new GameObject(doodad.name);
            doodadsParent.transform.SetParent(parent.transform);

            for (int i = 0; i < doodad.Number; i++)
            {
                Vector3 position = Vector3.zero;

                if (i == 0)
                {
                    position = GeneratePosition(random, doodad);
                }
                else
                {
                    var p = new Placement();

                    // Example: with copies already at (0,0,0) and (10,0,0), candidates at (3,0,0)
                    // and (5,0,0) score 3 and 5, so (5,0,0) is kept.
                    for (int j = 0; j < 5; j++)
                    {
                        Vector3 pos = GeneratePosition(random, doodad);

                        // Check if there are stuff in the list
                        float closest = 1000000.0f;
                        foreach (var existing in created)
                        {
                            closest = Mathf.Min(Vector3.Distance(existing, pos), closest);
                        }

                        if (closest > p.score)
                        {
                            p.position = pos;
                            p.score = closest;
                        }
                    }

                    position = p.position;
                }

                GameObject instanceObject = CreateObjectAtPosition(doodad, position, random);
                // Passing true keeps the world position and rotation that Instantiate gave the
                // copy.
                instanceObject.transform.SetParent(doodadsParent.transform, true);

                created.Add(position);

            }
        }
    }

    private static Vector3 GeneratePosition(GameRandom random, DoodadData data)
    {
        Vector3 position = new Vector3();
        position.x = random.Range(data.MinX, data.MaxX);
        position.y = random.Range(data.MinY, data.MaxY);
        position.z = random.Range(data.MinZ, data.MaxZ);

		return position;
    }

    private static GameObject CreateObjectAtPosition(DoodadData data, Vector3 position, GameRandom random)
    {
        Vector3 eulerAngles = Vector3.zero;
		eulerAngles.x = random.Range(data.RotationMin.x, data.RotationMax.x);
		eulerAngles.y = random.Range(data.RotationMin.y, data.RotationMax.y);
		eulerAngles.z = random.Range(data.RotationMin.z, data.RotationMax.z);

        // Create the doodad at given transform
        Quaternion r = Quaternion.Euler(eulerAngles);
        GameObject obj = Object.Instantiate(data.DoodadPrefab, position, r) as GameObject;

        return obj;
    }
}
