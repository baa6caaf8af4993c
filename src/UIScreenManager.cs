using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one UIScreen at a time: showing a screen activates it and deactivates every other screen
/// under this manager.
/// </summary>
public class UIScreenManager : JalreFen.Singleton<UIScreenManager>
{
    public void ShowScreen(UIScreen screen)
    {
        foreach (UIScreen s in GetAllScreens())
        {
            if (s != screen)
            {
                s.gameObject.SetActive(false);
            }
        }
        if (screen != null)
        {
            screen.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Finds the screen by its GameObject name; an unknown name shows no screen.
    /// </summary>
    public void ShowScreen(string screenName)
    {
        UIScreen found = null;
        foreach (UIScreen s in GetAllScreens())
        {
            if (s.name == screenName)
            {
                found = s;
                break;
            }
        }
        ShowScreen(found);
    }

    public void ShowNoScreen()
    {
        ShowScreen((UIScreen)null);
    }

    private UIScreen[] GetAllScreens()
    {
        return GetComponentsInChildren<UIScreen>(true);
    }
}
