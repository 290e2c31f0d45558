/*
 * Declares an internal class holding only an empty constructor.
 */
using UnityEngine;

using ImmerSightInterface;


class MetroDownload
{
    public MetroDownload() { }
}
