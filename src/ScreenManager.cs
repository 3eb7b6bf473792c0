/*
 * Manages GUI screens and a pool of sound sources for one GameObject. Screen prefabs are loaded
 * from Resources on first request, then cached by name. SwitchScreen pushes the current screen
 * onto a back stack, which MoveScreenBack pops. PlaySound reuses idle AudioSource components and
 * adds a new one only when every existing source is busy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using utils;

/// <summary>
/// Objects that read and write their state through a JSONNode, identified by a WanterName that
/// subclasses set.
/// </summary>
public abstract class IWantSave
{
    public string WanterName { get; protected set; }
    public abstract void Load(JSONNode data);
    public abstract void Save(JSONNode data);
}

class ScreenManager : ExtMonoBeh
{
    public ScreenManager() : base() { }
    public static ScreenManager CurManager { get; protected set; }
    [SerializeField]
    protected string PrefabFolder = "screens";

    protected GuiScreen CreateScreen(string scrName)
    {
        // PrefabFolder is searched first, with the fixed "screens" folder as a fallback, so a
        // custom folder can override single screens.
        GameObject mObject = Resources.Load(PrefabFolder + "/" + scrName) as GameObject;
        if (mObject == null)
            mObject = Resources.Load("screens/" + scrName) as GameObject;
        if (mObject == null)
        {
            Debug.LogError("screen not found: screens/" + scrName);
            return null;
        }

        GameObject mGObject = Helper.Clone(mObject, transform);
        var mScreen = mGObject.GetComponent<GuiScreen>();
        // Renaming the instance to scrName lets GetScreen's name lookup find it later instead of
        // loading a duplicate.
        mScreen.name = scrName;
        mScreen.Visible = true;
        _screens.Add(mScreen);
        return mScreen;
    }
    public GuiScreen GetScreen(string scrName)
    {
        for (int i = 0; i < _screens.Count; ++i)
        {
            if (_screens[i].name == scrName)
                return _screens[i];
        }
        // On a cache miss the screen is created and cached, or null is returned if no prefab
        // exists.
        return CreateScreen(scrName);
    }
    [SerializeField]
    protected string StartScreen;

    public void SwitchScreen(string args)
    {
        // The expected format is "name [mode [action]]". For example, "shop buy 3" gives mode
        // "buy" and action Parse("3"), while "_back_ menu" returns to the screen named menu.
        var actions = args.Split(' ');
        var mode = actions.Length > 1 ? actions[1] : string.Empty;
        var action = actions.Length > 2 ? Helper.Parse(actions[2]) : 0;
        if (actions[0] == "_back_")
        {
            MoveScreenBack(mode);
            return;
        }

        var scr = GetScreen(actions[0]);
        if (scr == null)
            return;
        if (_curScreen != null)
        {
            // When the incoming screen has IsOver set, the current one is not hidden, but it is
            // still pushed.
            if (!scr.IsOver)
                _curScreen.OnHide();
            _stack.Push(_curScreen);
        }
        _curScreen = scr;
        _curScreen.SetShowParams(mode, action);
        _curScreen.Show(false);
        OnSwitchScreen();
    }
    protected virtual void OnSwitchScreen()
    {
    }
    public void MoveScreenBack(string toScreen = "")
    {
        // The screen is hidden even when the stack is empty, so it stays current but hidden.
        _curScreen.OnHide();
        if (_stack.Count == 0)
            return;
        _curScreen = _stack.Pop();
        // Each recursion hides and pops one more screen. If no screen matches toScreen, the stack
        // empties and the last popped screen is hidden but remains current.
        if (string.IsNullOrEmpty(toScreen) == false && _curScreen.name != toScreen)
        {
            MoveScreenBack(toScreen);
            return;
        }
        _curScreen.Show(true);
        OnSwitchScreen();
    }
    public bool IsStackEmpty { get { return _stack.Count == 0; } }
    public GuiScreen CurScreen { get { return _curScreen; } }
    #region sound
    public virtual void PlayMusic(string theme)
    {
    }
    public virtual bool IsSoundOn()
    {
        return true;
    }
    /// <summary>
    /// Only the first source with a matching clip name is stopped.
    /// </summary>
    public void StopSound(string clip)
    {
        for (int i = 0; i < _sounds.Count; ++i)
        {
            if (_sounds[i].clip.name == clip)
            {
                _sounds[i].Stop();
                break;
            }
        }
    }
    public bool IsPlaySound(string clip)
    {
        for (int i = 0; i < _sounds.Count; ++i)
        {
            if (_sounds[i].clip.name == clip && _sounds[i].isPlaying)
            {
                return true;
            }
        }
        return false;
    }
    public void PlaySound(string clip, bool loop = false, float delay = 0)
    {
        if (IsSoundOn() == false)
            return;
        // Looping clips are never duplicated. An existing source with that clip is restarted only
        // if it has stopped.
        if (loop)
        {
            for (int i = 0; i < _sounds.Count; ++i)
                if (_sounds[i].clip.name == clip)
                {
                    if (_sounds[i].isPlaying == false)
                    {
                        _sounds[i].PlayDelayed(delay);
                    }
                    return;
                }
        }
        AudioClip mClip = ResStorage.GetSound("sounds/" + clip);
        // Non-looping sounds take the first idle source. The pool only grows and never shrinks.
        for (int i = 0; i < _sounds.Count; ++i)
        {
            if (_sounds[i].isPlaying == false)
            {
                _sounds[i].clip = mClip;
                _sounds[i].loop = loop;
                _sounds[i].PlayDelayed(delay);
                return;
            }
        }
        _sounds.Add(gameObject.AddComponent<AudioSource>());
        _sounds[_sounds.Count - 1].clip = mClip;
        _sounds[_sounds.Count - 1].loop = loop;
        _sounds[_sounds.Count - 1].PlayDelayed(delay);
    }
    GuiScreen _curScreen;
    readonly List<GuiScreen> _screens = new List<GuiScreen>();
    readonly Stack<GuiScreen> _stack = new Stack<GuiScreen>();
    readonly List<AudioSource> _sounds = new List<AudioSource>();
    #endregion
}
