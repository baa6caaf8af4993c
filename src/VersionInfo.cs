/*
 * Singleton that reads the MainBuildInfo text resource. Line one is the simple version number,
 * line two the build version string, and line three semicolon-separated build flags. Any flag
 * listed in m_doNotReleaseFlags, or any m_mustForReleaseFlags entry that is missing, sets the
 * do-not-release state. Awake runs Init, and GetVersionString, ContainsFlag and DoNotRelease call
 * it again before reading.
 */
using JalreFen;
using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * Stores and parses (from resource) version information
 * 
 * */

public class VersionInfo : Singleton<VersionInfo>
{
    
    [SerializeField]
    private string m_displayFormat = "v{1}";

    [SerializeField]
    private string[] m_doNotReleaseFlags;

    [SerializeField]
    private string[] m_mustForReleaseFlags;

    private HashSet<string> m_buildFlags = new HashSet<string>();
    private string m_simpleVersionNumber;
    private string m_buildVersionString;
    private bool m_doNotRelease;

    private bool m_initialised;
    private void Init()
    {
        if (!m_initialised)
        {
            TextAsset mytxtData = Resources.Load<TextAsset>("MainBuildInfo");
            if (mytxtData != null)
            {
                // Any exception is swallowed, leaving whatever was read before it. One example is
                // Split on the null that ReadLine returns when the resource has fewer than three
                // lines.
                try
                {
                    System.IO.StringReader reader = new System.IO.StringReader(mytxtData.text);
                    m_simpleVersionNumber = reader.ReadLine();
                    m_buildVersionString = reader.ReadLine();
                
                    string[] flags = reader.ReadLine().Split(';');
                    foreach (string f in flags)
                    {
                        m_buildFlags.Add(f);

                        foreach (string dontRelease in m_doNotReleaseFlags)
                        {
                            if (dontRelease == f)
                            {
                                m_doNotRelease = true;
                            }
                        }
                    }

                    // Example: must-for-release {A, B} with flags A;C finds B missing and marks
                    // the build not for release.
                    foreach (string release in m_mustForReleaseFlags)
                    {
                        bool found = false;

                        foreach (string f in flags)
                        {
                            if (release == f)
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            m_doNotRelease = true;
                            break;
                        }
                    }
                }
                catch
                {

                }
            }
        }
    }

    void Awake(){
        Init();
    }
    public string GetVersionString()
    {
        Init();
        return string.Format(m_displayFormat, m_simpleVersionNumber, m_buildVersionString);
    }

    public int GetVersionNumber()
    {
        // There is no Init call here. A null number converts to 0, and non-numeric text throws
        // FormatException.
        return Convert.ToInt32(m_simpleVersionNumber);
    }

    public bool ContainsFlag(string flag)
    {
        Init();
        return m_buildFlags.Contains(flag);
    }

    public bool DoNotRelease()
    {
        Init();
        return m_doNotRelease;
    }
}
