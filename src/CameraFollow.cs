/*
 * Places this object at a fixed offset from the target every frame, and does nothing while no
 * target is set.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public GameObject target;
    public Vector3 offset;

    private void Update()
    {
        if (target != null)
        {
            transform.position = target.transform.position + offset;
        }
    }
}
