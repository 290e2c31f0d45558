// Stand-in for the Unity 4 Pro image effects on the main camera (Standard Assets
// AntialiasingAsPostEffect and SSAOEffect). The viewer only switches them on and off; the engine
// stand-in renders nothing, so they have no effect here.
using UnityEngine;

public class AntialiasingAsPostEffect : MonoBehaviour
{
}

public class SSAOEffect : MonoBehaviour
{
}
