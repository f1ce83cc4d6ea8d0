/*
 * Shifts Model so that the Bone's world position lands on the Camera's, logging the result; Bone
 * only lands there if it moves with Model.
 */
using UnityEngine;

public class CamerCenter : MonoBehaviour
{
    public Transform Camera;
    public Transform Model;
    public Transform Bone;

    public void Center()
    {
        if (Camera == null || Bone == null)
        {
            return;
        }

        // Clearing the previous offset first makes repeated calls give the same placement rather
        // than stacking shifts.
        Model.localPosition = Vector3.zero;

        // Разница между целью и кошкой
        Vector3 difference = Camera.position - Bone.position;

        Model.position += difference;

        Debug.Log($"Объект Bone смещён. Теперь мировые координаты Bone: {Bone.position}, Camera: {Camera.position}");
    }
}
