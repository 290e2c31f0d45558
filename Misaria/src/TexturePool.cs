/*
 * Holds an array of textures assigned to this component in the inspector.
 */
using UnityEngine;

public class TexturePool : MonoBehaviour
{
    public Texture2D[] TEXTURES;
}
