/*
 * Serializable container of build and runtime settings, including server URL, console and login
 * flags.
 */
using System;

[Serializable]
public class ConfigOption
{
    public bool isDevelopment;
    public string title = string.Empty;
    public string apiServerURL = string.Empty;
    public bool consoleActive;
    public string facebookAppId = string.Empty;
    public bool facebookCanvasLoginFlow;
}
