/*
 * Root screen manager for the game scene: it registers itself as CurManager, loads DataStorage,
 * opens the start screen and sends the Escape key to the current screen. Background music follows
 * the player's music setting, and its volume is eased toward a target set by SetMusicVolume.
 */
using UnityEngine;

class GameContext : ScreenManager {
    AudioSource _music;
    float _musicVolume = 0.3f;

    void Awake() {
        CurManager = this;
        DataStorage.Load();
        _music = this.GetChild<AudioSource>("music");
        _music.volume = _musicVolume;
    }

    void Start() {
        SwitchScreen(StartScreen);
        // Starts at 0.5 while _musicVolume is 0.3, so Update's lerp fades the music down, closing
        // about 3% of the gap per frame at 60 fps.
        _music.volume = 0.5f;
        _music.Play();
        if (!DataStorage.Player.Music)
            _music.Pause();
    }

    void Update() {
        if (Input.GetKeyUp(KeyCode.Escape)) {
            if (CurScreen is GameWnd)
                ((GameWnd)CurScreen).OnBackTap();
            else if (CurScreen is StoreWnd)
                ((StoreWnd)CurScreen).OnBackTap();
            else if (CurScreen is MenuWnd)
                Application.Quit();
            else CurScreen.DelayedMoveBack();
        }
        // Checked every frame, so a change to the Music setting takes effect at once.
        if (DataStorage.Loaded) {
            if (DataStorage.Player.Music && !_music.isPlaying)
                _music.UnPause();
            if (!DataStorage.Player.Music && _music.isPlaying)
                _music.Pause();
        }
        _music.volume = Mathf.Lerp(_music.volume, _musicVolume, 2 * Time.deltaTime);
    }

    public override bool IsSoundOn() {
        return DataStorage.Player.Sound;
    }

    public void SetMusicVolume(float val) {
        _musicVolume = val;
    }
}
