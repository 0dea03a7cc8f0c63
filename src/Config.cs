/*
 * Holds a fixed set of environment options and tracks which one is selected. getConfigOptions
 * builds a fresh list of five ConfigOption entries on every call; they differ in development flag,
 * API server, Facebook app id and whether the canvas login flow is used. getConfigTitles keeps
 * that list's order, so a title's position is the index to pass to setCurrentByIndex, which stores
 * the index and copies the matching option into current.
 */
using System.Collections.Generic;
using UnityEngine;

public class Config : MonoBehaviour
{
    /// <summary>
    /// The selected option; within this class only setCurrentByIndex assigns it.
    /// </summary>
    public ConfigOption current;
    /// <summary>
    /// Serialized but hidden so the chosen index is saved with the component; it is read back
    /// through getConfigIndex.
    /// </summary>
    [SerializeField, HideInInspector]
    int configIndexCount = 0;

    public List<ConfigOption> getConfigOptions()
    {
        // Order matters: indexes 0 to 4 are Mobile Development, Mobile Production, Facebook
        // Development, Facebook Production and WebGL Test, and reordering changes what a stored
        // index selects.
        List<ConfigOption> configOptions = new List<ConfigOption>();

        ConfigOption developmentMobile = new ConfigOption();
        developmentMobile.isDevelopment = true;
        developmentMobile.title = "Mobile Development";
        developmentMobile.apiServerURL = "http://dev.game-server.example:8002/v0/";
        developmentMobile.facebookAppId = "YOUR_DEV_FACEBOOK_APP_ID";
        developmentMobile.consoleActive = false;
        developmentMobile.facebookCanvasLoginFlow = false;

        configOptions.Add(developmentMobile);


        ConfigOption productionMobile = new ConfigOption();
        productionMobile.isDevelopment = false;
        productionMobile.title = "Mobile Production";
        productionMobile.apiServerURL = "https://api.game-server.example/v0/";
        productionMobile.facebookAppId = "YOUR_PROD_FACEBOOK_APP_ID";
        productionMobile.consoleActive = false;
        productionMobile.facebookCanvasLoginFlow = false;

        configOptions.Add(productionMobile);

        ConfigOption developmentFB = new ConfigOption();
        developmentFB.isDevelopment = true;
        developmentFB.title = "Facebook Development";
        developmentFB.apiServerURL = "http://dev.game-server.example:8002/v0/";
        developmentFB.facebookAppId = "YOUR_DEV_FACEBOOK_APP_ID";
        developmentFB.consoleActive = false;
        developmentFB.facebookCanvasLoginFlow = true;

        configOptions.Add(developmentFB);

        ConfigOption productionFB = new ConfigOption();
        productionFB.isDevelopment = false;
        productionFB.title = "Facebook Production";
        productionFB.apiServerURL = "https://api.game-server.example/v0/";
        productionFB.facebookAppId = "YOUR_PROD_FACEBOOK_APP_ID";
        productionFB.consoleActive = false;
        productionFB.facebookCanvasLoginFlow = true;

        configOptions.Add(productionFB);

        ConfigOption webGLTest = new ConfigOption();
        webGLTest.isDevelopment = true;
        webGLTest.title = "WebGL Test";
        webGLTest.apiServerURL = "http://dev.game-server.example:8002/v0/";
        webGLTest.facebookAppId = "YOUR_DEV_FACEBOOK_APP_ID";
        webGLTest.consoleActive = false;
        webGLTest.facebookCanvasLoginFlow = false;

        configOptions.Add(webGLTest);

        return configOptions;
    }

    public string[] getConfigTitles()
    {
        List<string> titles = new List<string>();
        List<ConfigOption> configOptions = getConfigOptions();
        for (int i = 0; i < configOptions.Count; i++)
        {
            titles.Add(configOptions[i].title);
        }
        return titles.ToArray();
    }

    public void setCurrentByIndex(int index)
    {
        configIndexCount = index;
        // An index outside 0 to 4 makes the list indexer throw ArgumentOutOfRangeException.
        current = getConfigOptions()[configIndexCount];
    }

    public int getConfigIndex()
    {
        return configIndexCount;
    }
}
