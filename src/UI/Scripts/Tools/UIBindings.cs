/*
 * Keeps the list of registered BindingComponents and refreshes them. Every BindingRefreshTime
 * seconds it updates the bindings that have UpdateOnChange set. Refresh updates all bindings of
 * one data property on demand. The instance is found lazily as the UIBindings component on the
 * object named Main, so bindings can reach it only once Main exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UIBindings : MonoBehaviour
{
    public float BindingRefreshTime;

    private float mRefreshtimer;

    List<BindingComponent> mBindings = new List<BindingComponent>();

    public List<BindingComponent> BindingsList
    {
        get { return mBindings; }
    }

    static UIBindings _instance;

    public static UIBindings Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = GameObject.Find("Main");
                if (go == null)
                {
                    // Returns null without caching when Main is missing, so the next call searches
                    // again.
                    return null;
                }
                _instance = go.GetComponent<UIBindings>();
            }

            return _instance;
        }
    }

    void Start()
    {
    }

    void Update()
    {
        mRefreshtimer += Time.deltaTime;
        // A BindingRefreshTime of zero or less refreshes every frame; the timer resets to 0 rather
        // than carrying over the excess.
        if (mRefreshtimer >= BindingRefreshTime)
        {
            mRefreshtimer = 0f;
            UpdateAllBindings();
        }
    }

    public void AddBinding(BindingComponent bc)
    {
        // Duplicates are detected by component reference and are only logged.
        if (!mBindings.Contains(bc))
        {
            mBindings.Add(bc);
        }
        else
        {
            Logger.Log("You tried to add a binding with teh same property name you idiot!", LogType.Error, LogTag.Default);
        }
    }

    public void RemoveBinding(BindingComponent bc)
    {
        if (mBindings.Contains(bc))
        {
            mBindings.Remove(bc);
        }
    }

    public void Refresh(string dataProperty)
    {
        for (int i = 0; i < mBindings.Count; i++)
        {
            // Refresh ignores UpdateOnChange, so every binding for that property is updated.
            if (mBindings[i].DataBinding == dataProperty)
            {
                mBindings[i].UpdateUI();
            }
        }
    }

    public void UpdateAllBindings()
    {
        for (int i = 0; i < mBindings.Count; i++)
        {
            if (mBindings[i].UpdateOnChange == true)
                mBindings[i].UpdateUI();
        }
    }
}
