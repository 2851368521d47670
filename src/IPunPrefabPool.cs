/*
 * Lets a pool supply how prefabs are created by id and destroyed.
 */
using UnityEngine;

public interface IPunPrefabPool
    {
        GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

        void Destroy(GameObject gameObject);
    }
