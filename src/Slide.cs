/*
 * Serializable pairing of a CanvasGroup with an integer length.
 */
using UnityEngine;

[System.Serializable]
public class Slide 
{
    public CanvasGroup bg; 
    public int length; 
}
