/*
 * Keeps a serialized list of the TextAssets under a Resources subfolder and rebuilds it on the
 * next update after refreshExample is set, in the editor as well as in play mode.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class InitFilesDatabase : SingletonBase<InitFilesDatabase>
{
    public string subPath = "Config/Init Files";
    public bool refreshExample;

    public List<ExampleData> exampleList;

    protected override void OnAwake()
    {
        base.OnAwake();

        // Ensures the list exists, because UpdateExampleData clears it without a null check.
        if (exampleList == null)
            exampleList = new List<ExampleData>();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (refreshExample)
        {
            UpdateExampleData();
        }
    }

    void UpdateExampleData()
    {
        // Reset first so one request triggers one reload. An empty or missing folder leaves the
        // list empty.
        refreshExample = false;
        exampleList.Clear();
        
        var inits = Resources.LoadAll<TextAsset>(subPath);
        if (inits == null || inits.Length == 0)
            return;
        
        for (int i = 0; i < inits.Length; i++)
        {
            exampleList.Add(new ExampleData(inits[i]));
            
        }
    }
}

[Serializable]
public class ExampleData
{
    public string name;
    public TextAsset asset;

    public ExampleData()
    {

    }

    public ExampleData(TextAsset a)
    {
        name = a.name;
        asset = a;
    }
}
