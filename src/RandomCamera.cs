/*
 * Intro camera. For the first four seconds it follows a smooth four-point path from iTween while
 * looking at a target, extending the path with new points as it moves. After that it blows apart
 * two groups of rigidbodies once, then eases both the camera and its target toward a final view.
 * Start fills the path, Update moves along it, and RandomPoint, GetPathLength and SetMarkers keep
 * the points, speed and markers in step.
 */
using UnityEngine;

public class RandomCamera : MonoBehaviour
{
    public Transform _target;
    public Transform quabetixLogo;
    public Transform gameLogo;
    public Transform quabetix;
    public Transform cubes;
    public Transform games;
    public float speed = 2f;
    /// <summary>
    /// Before time1 (seconds since start), new path points are random; reaching time2 ends the path
    /// phase and triggers the explosion.
    /// </summary>
    private float time1 = 2f;
    private float time2 = 4f;
    /// <summary>
    /// Progress along the path, from 0 to 1, as iTween.PointOnPath expects.
    /// </summary>
    private float fraction;
    private float _speed;
    private Transform[] markers = new Transform[4];
    private Vector3[] path = new Vector3[4];
    /// <summary>
    /// Once progress passes two thirds, Update shifts the path forward.
    /// </summary>
    private float boundary = 2f / 3f;
    private bool godown = false;

    private UnityStandardAssets.ImageEffects.Bloom myBloom;

    void Start()
    {

        for (int i = 0; i < path.Length; i++)
        {
            if (i < 10)
            {
                path[i] = new Vector3(0f, 1.48f, -1f);
            }
            else
            {
                path[i] = RandomPoint();
            }
            
            GameObject marker = new GameObject();
            marker.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            marker.transform.position = path[i];
            markers[i] = marker.transform;
        }
        GetPathLength();
        // Dividing by the path length keeps travel near speed units per second: with speed 2 over
        // a 4-unit path, fraction grows by 0.5 each second.
        _speed = speed / GetPathLength();
        _target.position = quabetixLogo.position;

        myBloom = GetComponent<UnityStandardAssets.ImageEffects.Bloom>();
    }

    void Update()
    {
        if (Time.time < time2)
        {
            transform.position = iTween.PointOnPath(path, fraction);
            transform.LookAt(_target);
            fraction += Time.deltaTime * _speed;

            // The old second point and the current position become the first two points, the old
            // last point moves to third, a fresh point is appended, and fraction restarts at one
            // third. Speed is then rescaled to the new length.
            if (fraction > boundary)
            {
                path[0] = path[1];
                path[1] = transform.position;
                path[2] = path[3];
                path[3] = RandomPoint();
                fraction = 1f / 3f;
                _speed = speed / GetPathLength();
                SetMarkers();
            }
        }
        else
        {
            if (!godown)
            {
                // The explosion centre sits 0.1 units toward negative z from the first logo.
                Vector3 position = quabetixLogo.position; position.z = position.z - 0.1f;

                // Physics is switched on for every child of both groups, and each gets the same
                // force of 200 within radius 20; godown limits this to a single frame.
                foreach (Transform child in cubes)
                {
                    child.GetComponent<Rigidbody>().isKinematic = false;
                    child.GetComponent<Rigidbody>().WakeUp();
                    child.GetComponent<Rigidbody>().AddExplosionForce(200f, position, 20f);
                }

                foreach (Transform child in games)
                {
                    child.GetComponent<Rigidbody>().isKinematic = false;
                    child.GetComponent<Rigidbody>().WakeUp();
                    child.GetComponent<Rigidbody>().AddExplosionForce(200f, position, 20f);
                }

                godown = true;
            }
        }

        if(godown) //GO TO GAMELOGO
        {
            // Lerping by deltaTime × 2 covers a share of the remaining gap each frame, about 3% at
            // 60 fps, so both target and camera slow as they arrive.
            _target.position = Vector3.Lerp(_target.position, gameLogo.position, Time.deltaTime * 2f);
            transform.position = Vector3.Lerp(transform.position, new Vector3(0f, 0.48f, -1.5f), Time.deltaTime * 2f);
            transform.LookAt(_target);

            // Bloom turns on once the camera drops below a height of 0.7; goback is set on every
            // frame after the explosion.
            if (transform.position.y < 0.7)
            {
                myBloom.enabled = true;
            }
            BackToOrigin.goback = true;
        }

    }

    void SetMarkers()
    {
        for (int i = 0; i < markers.Length; i++)
        {
            markers[i].position = path[i];
        }
    }

    private float GetPathLength()
    {
        float pathlength = 0f;
        for (int i = 1; i < path.Length; i++)
        {
            pathlength = pathlength + Vector3.Distance(path[i - 1], path[i]);
        }
        return pathlength;
    }

    private Vector3 RandomPoint()
    {
        Vector3 vector;
        if (Time.time < time1)
        {
            float x = Random.Range(-0.5f, 0.5f);
            float y = Random.Range(1.18f, 1.78f);
            // The float bounds are given in reverse order, but the result still falls between -1
            // and -0.3.
            float z = Random.Range(-0.3f, -1f);
            vector = new Vector3(x, y, z);
        }
        else
        {
            // After time1, every new point is the same fixed spot.
            vector = new Vector3(0f, 0f, -1f);
        }
        return vector;
    }

}
