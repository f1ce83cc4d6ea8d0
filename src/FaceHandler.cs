/*
 * Scrolls the base texture offset of one material slot on a renderer to pick a face, starting at
 * defaultOffset. The material in that slot is replaced by a copy in Awake and released in
 * OnDestroy.
 */
using UnityEngine;

public class FaceHandler : MonoBehaviour
{
    public Renderer faceRenderer;
    public int materialIndex;
    public Vector2 defaultOffset;

    Material createdMaterial;

    private void Awake()
    {
        faceRenderer.materials[materialIndex] = new Material(faceRenderer.materials[materialIndex]);
        createdMaterial = faceRenderer.materials[materialIndex];

        SetFace(defaultOffset);
    }

    public void SetFace(Vector2 offset)
    {
        // Only moves the _BaseMap offset; the texture itself is unchanged.
        faceRenderer.materials[materialIndex].SetTextureOffset("_BaseMap", offset);
    }

    private void OnDestroy()
    {
        if(createdMaterial != null)
        {
            // Materials created at runtime are not freed with the object, so the copy is destroyed
            // here.
            Destroy(createdMaterial);
        }
    }
}
