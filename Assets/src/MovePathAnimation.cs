/*
 * Moves the object toward the current Path waypoint at speed units per second, moves on to the
 * next waypoint once it arrives, and loops back to the first after the last.
 */
using UnityEngine;

public class MovePathAnimation : MonoBehaviour
{

    public float speed = 2.5f;
    public Transform[] Path;


    private int i = 0;
    
    void Update()
    {
        float step = speed * Time.deltaTime; // calculate distance to move
        if (transform.position == Path[i].position){
            i++;
            if (i >= Path.Length)
                i = 0;
        }
        transform.position = Vector3.MoveTowards(transform.position, Path[i].position, step);
    }
}
