/*
 * Declares a component whose OnGUI hook is empty, so it draws nothing and handles no input.
 */
using UnityEngine;

public class DbgKamcord : MonoBehaviour
{
    private bool isPaused = false;

    public void OnGUI()
    {
    }
}
