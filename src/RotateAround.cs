/*
 * Orbits this object around the target about the world up axis at speed degrees per second while
 * facing it, unless relax mode deactivates it at start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RotateAround : MonoBehaviour
{
    public float speed = 10f;
    public Transform target;

    void Start()
    {
        if (UISettings.relaxMode)
        {
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
        transform.RotateAround(target.position, Vector3.up, speed * Time.deltaTime);
        transform.LookAt(target);
    }
}
