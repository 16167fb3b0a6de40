/*
 * Keeps a registry of SpriteOverride tiles keyed by snapped position and drives their sprite
 * selection. Tiles register through AddToDictionary. The vectors list mirrors the dictionary keys
 * so that entries can be removed by index. Both Awake and the delayed coroutine first drop entries
 * whose tile is destroyed or inactive, then call Initialize on every remaining tile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpriteOverrideManager : MonoBehaviour
{
    public static SpriteOverrideManager Instance;

    /// <summary>
    /// Keys are positions snapped to 0.5 steps; SpriteOverride's neighbour lookups depend on this
    /// layout.
    /// </summary>
    public Dictionary<Vector2, SpriteOverride> dictionary = new Dictionary<Vector2, SpriteOverride>();

    public List<Vector2> vectors;

    public bool defaultInitFinished;

    public void Awake()
    {
        if (Instance == null)
            Instance = this;
        // Walks backwards so that RemoveAt does not shift entries that are still to be visited.
        // The null test also catches tiles Unity has destroyed.
        for (int i = vectors.Count - 1; i >= 0; i--)
        {
            if (dictionary[vectors[i]] == null || !dictionary[vectors[i]].gameObject.activeInHierarchy)
            {
                dictionary.Remove(vectors[i]);
                vectors.RemoveAt(i);
            }
        }

        foreach (KeyValuePair<Vector2, SpriteOverride> k in dictionary)
        {
            k.Value.Initialize();
        }
        defaultInitFinished = true;
    }

    public void AddToDictionary(Vector2 position, SpriteOverride SO)
    {
        Vector2 pos = new Vector2(MercenaryController.RoundToFraction(position.x, 0.5f), MercenaryController.RoundToFraction(position.y, 0.5f));
        // A key is overwritten only when its stored tile is null, for example destroyed, so the
        // first live tile at a position wins and later duplicates are ignored. The key is added to
        // vectors only when it is new, which keeps one list entry per key.
        if (!dictionary.ContainsKey(pos) || dictionary[pos] == null)
        {
            if (SO != null)
            {
                if (!dictionary.ContainsKey(pos))
                    vectors.Add(pos);
                dictionary[pos] = SO;
            }
        }
    }

    IEnumerator tempCoroutine;
    public void UpdateAfterDelayRequest()
    {
        // Stopping the pending run means only one refresh happens, one second after the most
        // recent request.
        if (tempCoroutine != null)
            StopCoroutine(tempCoroutine);
        tempCoroutine = UpdateAfterDelay(1f);
        StartCoroutine(tempCoroutine);
    }

    IEnumerator UpdateAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Same cleanup as Awake, so tiles destroyed or disabled during the delay are not
        // initialized.
        for (int i = vectors.Count - 1; i >= 0; i--)
        {
            if (dictionary[vectors[i]] == null || !dictionary[vectors[i]].gameObject.activeInHierarchy)
            {
                dictionary.Remove(vectors[i]);
                vectors.RemoveAt(i);
            }
        }
        foreach (KeyValuePair<Vector2, SpriteOverride> k in dictionary)
        {
            k.Value.Initialize();
        }
    }
}
