/*
 * Button that exposes its pressed state through IsDown and carries two public float values, Count
 * and Speed.
 */
using UnityEngine.UI;

internal class SpawnButton : Button
{
    public float Count;
    public float Speed;

    public bool IsDown()
    {
        return IsPressed();
    }

}
