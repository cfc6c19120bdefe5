// Stand-in for NGUI's UIAtlas: the sprite sheet a UISprite names its sprite in; the art is missing, so an
// atlas is only something a sprite can point at.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
