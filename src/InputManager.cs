/*
 * Turns pad button names and stick axes into the strings Unity's Input reads for a given joystick
 * number. Every query is gated by padSet: until SetPad finds a joystick, buttons read false and
 * axes read 0.
 */
using UnityEngine;

public class InputManager
{
    public static bool padSet;

    // Botones del pad: A y la cruceta, como botones del joystick
    static string PadButton(string name, int player)
    {
        // Any name other than the four listed falls to button 0: PadButton("DPL", 2) gives
        // "joystick 2 button 11".
        string number = "0";
        if (name == "DPU") number = "13";
        if (name == "DPD") number = "14";
        if (name == "DPL") number = "11";
        if (name == "DPR") number = "12";
        return "joystick " + player + " button " + number;
    }

    // Busca un pad conectado
    public static bool SetPad()
    {
        padSet = false;
        foreach (string name in Input.GetJoystickNames())
        {
            // Any non-empty joystick name counts, and an empty list leaves padSet false.
            if (!string.IsNullOrEmpty(name)) padSet = true;
        }
        return padSet;
    }

    public static bool GetButton(string name, int player)
    {
        return padSet && Input.GetKey(PadButton(name, player));
    }

    public static bool GetButtonDown(string name, int player)
    {
        return padSet && Input.GetKeyDown(PadButton(name, player));
    }

    public static bool GetButtonUp(string name, int player)
    {
        return padSet && Input.GetKeyUp(PadButton(name, player));
    }

    // Ejes de las palancas (LX, LY)
    public static float GetAxis(string name, int player)
    {
        if (!padSet) return 0f;
        return Input.GetAxis("joystick " + player + " " + name);
    }
}
