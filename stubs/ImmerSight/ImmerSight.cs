// Stand-in for the ImmerSight projector libraries: the IS_camera_control behaviour that the IMS
// rig carries (the viewer only switches it on or off), and the namespaces ImmerSightInterface
// and Renmenix, which the viewer's files name in using lines but take nothing from.
using UnityEngine;

public class IS_camera_control : MonoBehaviour
{
}

namespace ImmerSightInterface
{
    internal class Placeholder
    {
    }
}

namespace Renmenix
{
    internal class Placeholder
    {
    }
}
