/*
 * Creates a new copy of the assigned prefab on every GetObject call.
 */
using UnityEngine;

public class SimpleObjectPool : MonoBehaviour
{
    public GameObject prefab;

    public GameObject GetObject()
    {
        return Instantiate(prefab);
    }
}
