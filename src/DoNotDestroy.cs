/*
 * Keeps this component's GameObject alive when Unity loads another scene.
 */
using UnityEngine;

public class DoNotDestroy : MonoBehaviour {
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
