using UnityEngine;

public class Rotate : MonoBehaviour {

    float speed = 40f;

    // Update is called once per frame
    void Update ()
    {
        // Spins 40 degrees per second around the object's own up axis.
        transform.Rotate(Vector3.up * Time.deltaTime * speed);
    }
}
