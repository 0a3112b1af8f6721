/*
 * Registers itself in RM at Awake, exposing the prefab used to build Mama.
 */
using UnityEngine;

public class ModelManager : MonoBehaviour
{
    public GameObject mamaModel;
    void Awake()
    {
        RegisterSelf();
    }

    void RegisterSelf() {
        RM.modelManager = this;
    }
}
