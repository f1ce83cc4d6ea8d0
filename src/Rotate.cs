/*
 * Spins its object about its local y axis at 10 degrees per scaled second.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    private void Update()
    {
        transform.Rotate(new Vector3(0, 10, 0) * Time.deltaTime);
    }
}
