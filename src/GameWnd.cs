/*
 * Runs the battle screen. It tracks player and enemy mana, points and lives, and turns held spawn
 * buttons into player units on the GameField. A periodic tick advances the field, grants flag mana
 * and spawns enemy groups sized by the current points. Player kills and strikes launch FxScore
 * flights whose arrival callbacks add points, while enemy strikes cost a life, shake the board
 * and, once lives run out, start a countdown to GameOver. Start, pause and end panels switch the
 * paused state through SetPause, and stored player boosts change starting mana, lives and mana
 * rewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using utils;

internal class GameWnd : GuiScreen {
    /// <summary>
    /// When set, only one spawn line is handled per frame and switching lines refunds the previous
    /// line's spawns. The tick clock runs only when it is false.
    /// </summary>
    public static bool TurnBase;

    /// <summary>
    /// Seconds between ticks. Update also splits it into four sections for the six-bar tick
    /// display.
    /// </summary>
    public static float TickPeriod = 3f;
    /// <summary>
    /// Starting mana for both sides. OnShow raises it to 150 when boost 0 is owned, and being
    /// static the value carries into later rounds.
    /// </summary>
    public static int StartMana = 100;

    private Text _mana;
    private GameField _field;
    private Image _blood;
    private SpawnButton _spawnSample;
    private GridLayoutGroup _spawnsBlock;
    private FinalLineFx _finalFxSample;
    private GameObject _startNode;
    private GuiScreen _endNode;
    private GuiScreen _pauseNode;
    private ExtMonoBeh _btnPause;
    private ExtMonoBeh _btnVideo;
    private Text _scores;
    private Text _result;
    private Text _plusOne;
    private Text _startBattle;
    private Transform _board;
    private FxScore _fxScore;

    /// <summary>
    /// Bars filled in pairs across each tick period: 0 and 1, then 2 and 3, then 4 and 5.
    /// </summary>
    private readonly Image[] _tickPb = new Image[6];
    /// <summary>
    /// Heart animations. Heart i stays visible while i is below the lives left, _life.Length minus
    /// _enemyScore.
    /// </summary>
    private readonly AnimSprite[] _life = new AnimSprite[4];
    private readonly List<SpawnButton> _spawns = new List<SpawnButton>();
    private readonly List<FinalLineFx> _finalFxes = new List<FinalLineFx>();
    private readonly List<FxScore> _fxPool = new List<FxScore>();
    private readonly StoreItem[] _stores = new StoreItem[5];
    /// <summary>
    /// Index of the spawn line used this turn in turn-based mode, or -1 when none is in use.
    /// </summary>
    private int _turnLine = -1;

    /// <summary>
    /// Both timers use -1 for idle. Comparisons against -0.5 tell idle from running.
    /// </summary>
    private float _plusOneTimer = -1f;
    private float _gameOverTimer = -1f;

    private int _playerMana;
    /// <summary>
    /// Displayed mana, eased toward _playerMana each frame.
    /// </summary>
    private float _curPlayerMana;
    private int _enemyMana;
    private int _playerScore;
    private int _enemyScore;
    private float _tickTimer;
    private bool _paused;
    /// <summary>
    /// Units spawned on the current turn line, refunded when the player switches line in turn-based
    /// mode.
    /// </summary>
    private int _turnSpawn;
    /// <summary>
    /// _curPoints is what the score text shows; it counts up toward _realPoints, the points
    /// actually earned.
    /// </summary>
    private int _curPoints;
    private int _realPoints;
    private int _killCount;
    private GameContext _context;
    /// <summary>
    /// Kill and point thresholds already paid out by boosts 4 and 2.
    /// </summary>
    private int _rewardKills;
    private int _rewardPoints;
    /// <summary>
    /// Set while a flag bonus is pending; the amount is read back from the "+N" label text.
    /// </summary>
    private bool _needAddMana;

    #region ScreenFunctions

    protected override void OnStart() {
        base.OnStart();

        _mana = GetChild<Text>("txt_col");
        _field = GetChild<GameField>("grid");
        // The field reports strikes and kills through these events, subscribed once here.
        _field.OnStrike += OnStrike;
        _field.OnKill += OnKill;
        _spawnSample = GetChild<SpawnButton>("btn_spawn");
        _spawnsBlock = GetChild<GridLayoutGroup>("spawn_buttons");
        for (var i = 0; i < _tickPb.Length; i++)
            _tickPb[i] = GetChild<Image>("line" + i);

        _blood = GetChild<Image>("blood");

        for (var i = 0; i < _life.Length; i++)
            _life[i] = GetChild<AnimSprite>("life" + i);

        _startNode = GetNode("node_start");
        _pauseNode = GetNode("node_pause").GetComponent<GuiScreen>();
        _endNode = GetNode("node_end").GetComponent<GuiScreen>();

        for (var i = 0; i < _stores.Length; i++)
            _stores[i] = _endNode.GetChild<StoreItem>("item" + i);

        _result = _endNode.GetChild<Text>("txt_result");
        _finalFxSample = GetChild<FinalLineFx>("item");
        // Six final-line effects, indexed by the x value that OnStrike receives.
        Helper.ResizePool(_finalFxes, _finalFxSample, 6, null);

        _btnPause = GetChild<ExtMonoBeh>("btn_pause");
        _btnVideo = GetChild<ExtMonoBeh>("btn_start_video");
        _scores = GetChild<Text>("txt_score");
        _plusOne = GetChild<Text>("txt_flag_add");
        _board = GetChild<Image>("board").transform;
        _startBattle = GetChild<Text>("txt_start");
        _fxScore = GetChild<FxScore>("fx_score");
        // The template stays hidden; ShowFxScore clones it when the pool has no free item.
        _fxScore.Visible = false;
        AdsManager.Instance.OnGainVideoReward += OnGainVideoReward;
        _context = Manager as GameContext;
    }

    private void OnKill(int val, Transform where, float delay) {
        _killCount += val;
        // Boost 4 pays 10 mana whenever kills exceed the rewarded mark by more than 200, moving
        // the mark 100 each time. For example, 350 kills from mark 0 pays twice, leaving the mark
        // at 200.
        while (DataStorage.Player.Boosts[4] > 0 && _killCount - _rewardKills > 200) {
            _rewardKills += 100;
            _playerMana += 10;
        }

        // Points are added only when the flight reaches the score text, not at the moment of the
        // kill.
        ShowFxScore(where, delay, () => AddPoints(val));
    }

    protected override void OnShow() {
        base.OnShow();
        // Six spawn buttons, each wired once through OnCreateSpawn.
        Helper.ResizePoolComponents(_spawns, _spawnSample, 6, OnCreateSpawn);
        if (DataStorage.Player.Boosts[0] == 1)
            StartMana = 150;

        _playerMana = StartMana;
        _curPlayerMana = StartMana;
        _enemyMana = StartMana;
        _playerScore = 0;
        _enemyScore = 0;
        _tickTimer = TickPeriod;
        _curPoints = 0;
        _realPoints = 0;
        _rewardPoints = 0;
        _rewardKills = 0;
        _killCount = 0;
        for (var i = 0; i < _life.Length; i++) {
            _life[i].Visible = true;
            _life[i].Stop();
        }

        // Without boost 1 the round starts one life down: _enemyScore begins at 1 and the fourth
        // heart is hidden, so three enemy strikes end the game instead of four.
        if (DataStorage.Player.Boosts[1] == 0) {
            _enemyScore = 1;
            _life[3].Visible = false;
        }

        // The blood overlay becomes fully transparent at once.
        _blood.CrossFadeAlpha(0, 0, true);
        for (var i = 0; i < _tickPb.Length; i++)
            _tickPb[i].fillAmount = 0f;

        _field.Restart();
        _pauseNode.Visible = false;
        _endNode.Visible = false;
        _startNode.SetActive(true);
        // The round waits paused on the start panel until btn_start is pressed.
        SetPause(true);
        _plusOne.gameObject.SetActive(false);
        _startBattle.gameObject.SetActive(false);
        if (!DataStorage.Player.OffAdv)
            AdsManager.ShowBanner();
    }

    public override void OnHide() {
        base.OnHide();
        AdsManager.HideBanner();
    }

    private void OnCreateSpawn(SpawnButton item) {
        // The index is looked up at click time from the item's place in _spawns.
        item.GetComponent<Button>().onClick.AddListener(() => OnSpawnClick(_spawns.IndexOf(item)));
    }

    private void OnSpawnClick(int idx) {
        // Each unit costs one mana. _turnSpawn counts them so a turn-based line switch can refund
        // them.
        if (_playerMana <= 0)
            return;

        _turnSpawn++;
        _field.SpawnPlayer(idx, 1);
        _playerMana--;
    }

    private void Update() {
        // The game-over countdown runs even while paused.
        if (_gameOverTimer > -0.5f) {
            _gameOverTimer -= Time.deltaTime;
            if (_gameOverTimer < 0f) {
                _gameOverTimer = -1f;
                GameOver();
            }
        }

        // Eases the shown mana toward the real value by 4.5 times the gap per second, about 7.5%
        // of the gap per frame at 60 fps.
        _curPlayerMana += (_playerMana - _curPlayerMana) * 4.5f * Time.deltaTime;
        _mana.text = Mathf.RoundToInt(_curPlayerMana).ToString();
        // The score counts up by about four times the remaining gap per second, at least 1 per
        // frame and never past _realPoints. For example, a gap of 1000 at dt 0.016 gives a step of
        // 64.
        var curStep = Mathf.RoundToInt((_realPoints - _curPoints) * 4f * Time.deltaTime);
        if (curStep == 0)
            curStep = 1;
        curStep = Mathf.Min(curStep, _realPoints - _curPoints);
        _curPoints += curStep;
        _scores.text = string.Format(Lang.Get("txt_game_score"), _curPoints);
        _result.text = string.Format(Lang.Get("txt_game_score"), _curPoints);
        // While paused, nothing below runs. On the start panel the video button shows only when an
        // ad is loaded and mana is at most StartMana; once the start panel is off and the pause
        // panel is no longer visible, play resumes.
        if (_paused) {
            if (_startNode.activeSelf)
                _btnVideo.Visible = AdsManager.IsVadLoaded && _playerMana <= StartMana;
            else if (!_pauseNode.Visible)
                SetPause(false);
            return;
        }

        // The "+N" label starts at 1.7 and falls by 1.5 per second. Mana is paid once the timer
        // drops below 1, about 0.47 s in, then the label rises up to 100 units until the timer
        // ends and it hides.
        if (_plusOneTimer > -0.5f) {
            _plusOneTimer -= 1.5f * Time.deltaTime;
            if (_plusOneTimer < 0f) {
                // Handles a frame long enough to skip the below-1 window, so the bonus is still
                // paid.
                if (_needAddMana) {
                    _playerMana += Helper.Parse(_plusOne.text);
                    _needAddMana = false;
                }

                _plusOneTimer = -1f;
                _plusOne.gameObject.SetActive(false);
            }
            else if (_plusOneTimer < 1f) {
                if (_needAddMana) {
                    _playerMana += Helper.Parse(_plusOne.text);
                    _needAddMana = false;
                }

                _plusOne.transform.localPosition = new Vector3(0f, (1f - _plusOneTimer) * 100f, 0f);
            }
        }

        var soundPlayed = false;
        // A held button spawns at a growing rate. The first held frame resets Count to 0 and plays
        // the click sound; later frames add Speed*dt to Count while Speed grows by its own dt
        // share, and once Count exceeds 1 its whole part is spawned. For example, Count 1.3 spawns
        // one unit and leaves 0.3.
        for (var i = 0; i < _spawns.Count; i++) {
            if (_spawns[i].IsDown()) {
                soundPlayed = true;
                if (TurnBase) {
                    // Moving to another line ends the previous line's turn: its button is reset
                    // and the units spawned on it are refunded as mana.
                    if (_turnLine >= 0 && _turnLine != i) {
                        _spawns[_turnLine].Count = -1f;
                        _playerMana += _turnSpawn;
                        _turnSpawn = 0;
                        _turnLine = -1;
                    }

                    _turnLine = i;
                }

                if (_spawns[i].Count < 0f) {
                    _spawns[i].Count = 0f;
                    _spawns[i].Speed = 10f;
                    Manager.PlaySound("clickWarrior", true);
                }
                else {
                    if (_spawns[i].Count > 1f) {
                        var toSpawn = Mathf.FloorToInt(_spawns[i].Count);
                        for (int j = 0; j < toSpawn; j++)
                            OnSpawnClick(i);
                        _spawns[i].Count -= toSpawn;
                    }

                    _spawns[i].Count += _spawns[i].Speed * Time.deltaTime;
                    _spawns[i].Speed += _spawns[i].Speed * Time.deltaTime;
                }

                // In turn-based mode the first held button ends the scan, so buttons after it keep
                // their state this frame.
                if (TurnBase)
                    break;
            }
            else {
                // A released button returns to the idle Count of -1 and the base Speed of 10.
                _spawns[i].Count = -1f;
                _spawns[i].Speed = 10f;
            }
        }

        // The click sound plays only while some button is held.
        if (!soundPlayed)
            Manager.StopSound("clickWarrior");

        // With TickPeriod 3 the section is 0.75 s. The first section fills bars 0 and 1, the next
        // two fill bars 2 and 3, and the last fills bars 4 and 5. For example, a timer of 1.5
        // gives (3-1.5-0.75)/2/0.75 = 0.5 on bars 2 and 3.
        if (!TurnBase) {
            for (var i = 0; i < _tickPb.Length; i++)
                _tickPb[i].fillAmount = 0f;
            var section = TickPeriod / 4f;
            if (_tickTimer > TickPeriod - section) {
                var val = (TickPeriod - _tickTimer) / section;
                _tickPb[0].fillAmount = val;
                _tickPb[1].fillAmount = val;
            }
            else if (_tickTimer > TickPeriod - 3f * section) {
                _tickPb[0].fillAmount = 1f;
                _tickPb[1].fillAmount = 1f;
                var val = (TickPeriod - _tickTimer - section) / 2f / section;
                _tickPb[2].fillAmount = val;
                _tickPb[3].fillAmount = val;
            }
            else {
                _tickPb[0].fillAmount = 1f;
                _tickPb[1].fillAmount = 1f;
                _tickPb[2].fillAmount = 1f;
                _tickPb[3].fillAmount = 1f;
                var val = (TickPeriod - _tickTimer - 3f * section) / section;
                _tickPb[4].fillAmount = val;
                _tickPb[5].fillAmount = val;
            }

            // When the timer passes zero it reloads to the full period and the tick fires.
            _tickTimer -= Time.deltaTime;
            if (_tickTimer < 0f) {
                _tickTimer = TickPeriod;
                OnTick();
            }
        }
    }

    /// <summary>
    /// Spawns enemy groups, with the group count, a cap on total new units and the largest group
    /// size chosen by the points bracket. The cap is the player's mana plus the player's units on
    /// the field plus a margin, minus enemy units already spawned.
    /// </summary>
    private void SpawnEnemy() {
        var enemyUnitsCount = 1;
        var totalUnits = _playerMana + _field.GetPlayerSpawnedArmy();
        var limitUnits = totalUnits + 5 - _field.GetEnemySpawnedArmy();
        var maxPower = _enemyMana / 4;
        if (_realPoints < 7000) {
            enemyUnitsCount = 1;
            limitUnits = totalUnits + 5 - _field.GetEnemySpawnedArmy();
            maxPower = _enemyMana / 4;
        }
        else if (_realPoints < 12000) {
            enemyUnitsCount = 2;
            limitUnits = totalUnits + 15 - _field.GetEnemySpawnedArmy();
            maxPower = _enemyMana / 3;
        }
        else if (_realPoints < 16000) {
            enemyUnitsCount = 1;
            limitUnits = totalUnits + 10 - _field.GetEnemySpawnedArmy();
            maxPower = _enemyMana / 4;
        }
        else if (_realPoints < 19000) {
            enemyUnitsCount = 3;
            limitUnits = totalUnits + 30 - _field.GetEnemySpawnedArmy();
            maxPower = _enemyMana / 2;
        }
        else if (_realPoints < 22000) {
            enemyUnitsCount = 1;
            limitUnits = totalUnits + 10 - _field.GetEnemySpawnedArmy();
            maxPower = _enemyMana / 4;
        }
        else if (_realPoints < 27000) {
            enemyUnitsCount = 2;
            limitUnits = totalUnits + 40 - _field.GetEnemySpawnedArmy();
            maxPower = _enemyMana / 3;
        }
        else if (_realPoints < 30000) {
            enemyUnitsCount = 4;
            limitUnits = totalUnits + 15 - _field.GetEnemySpawnedArmy();
            maxPower = _enemyMana / 2;
        }
        else if (_realPoints < 35000) {
            enemyUnitsCount = 2;
            limitUnits = totalUnits + 50 - _field.GetEnemySpawnedArmy();
            maxPower = _enemyMana / 2;
        }
        else if (_realPoints < 40000) {
            enemyUnitsCount = 1;
            limitUnits = totalUnits + 15 - _field.GetEnemySpawnedArmy();
            maxPower = _enemyMana / 2;
        }
        else if (_realPoints < 45000) {
            enemyUnitsCount = 3;
            limitUnits = totalUnits + 50 - _field.GetEnemySpawnedArmy();
            maxPower = _enemyMana / 2;
        }
        else {
            enemyUnitsCount = 2;
            limitUnits = totalUnits + 50 - _field.GetEnemySpawnedArmy();
            maxPower = _enemyMana / 2;
        }

        // Each group takes a random size from 1 to maxPower minus 1 while enemy mana is above 3,
        // limited by the remaining cap. An exhausted cap is raised to 1. For example, with mana 90
        // and cap 20, maxPower is 22, and a roll of 15 leaves cap 5 and mana 75.
        for (var i = 0; i < enemyUnitsCount; i++) {
            if (limitUnits <= 0)
                limitUnits = 1;
            var count = _enemyMana > 3 ? UnityEngine.Random.Range(1, maxPower) : 1;
            count = Math.Min(count, limitUnits);
            _enemyMana -= count;
            limitUnits -= count;
            _field.SpawnEnemy(count);
        }
    }

    private void OnTick() {
        // Ticks do nothing once the end panel shows.
        if (_endNode.Visible)
            return;

        // A new tick ends the current turn.
        _turnSpawn = 0;
        _turnLine = -1;
        // Enemy income is measured from enemy cells before the field advances.
        var score = 2 * _field.EnemyCells();
        _field.OnTick();
        var flags = _field.GetPlayerFlagsCount();
        // Each player flag grants one mana. The amount is shown as "+N" and paid later by the
        // label timer in Update.
        if (flags > 0) {
            _plusOneTimer = 1.7f;
            _plusOne.gameObject.SetActive(true);
            _plusOne.transform.localPosition = Vector3.zero;
            _plusOne.text = "+" + flags;
            _needAddMana = true;
        }

        // Enemies spawn from the mana held before this tick's income is added.
        SpawnEnemy();
        // Income is the cell score plus a bonus per full thousand points, less a bracket offset.
        // For example, 8000 points with a score of 6 gives 6 + 8*5 - 25 = 21.
        if (_realPoints < 7000)
            _enemyMana += score + _realPoints / 1000 * 10;
        else if (_realPoints < 12000)
            _enemyMana += score + _realPoints / 1000 * 5 - 25;
        else if (_realPoints < 20000)
            _enemyMana += score + _realPoints / 1000 * 5 - 50;
        else if (_realPoints < 30000)
            _enemyMana += score + _realPoints / 1000 * 5 - 95;
        else if (_realPoints < 55000)
            _enemyMana += score + _realPoints / 1000 * 3 - 75;
        else
            _enemyMana += score + _realPoints / 1000 - 24;

        // Once lives run out, the spawn buttons hide and a single 1.5 s countdown to GameOver
        // starts.
        if (_enemyScore >= _life.Length) {
            _spawnsBlock.gameObject.SetActive(false);
            if (_gameOverTimer < 0f) {
                _gameOverTimer = 1.5f;
            }
        }
    }

    private void GameOver() {
        _paused = true;
        _endNode.Show(true);
        SetPause(true);
        Manager.PlaySound("win", false);
        _context.SetMusicVolume(0.3f);
        // Starts from a random store item and steps forward past boosts already owned (value 1),
        // checking at most all five. If every one is owned, storeIdx becomes -1 and no item is
        // shown.
        var curIdx = 0;
        var storeIdx = UnityEngine.Random.Range(0, _stores.Length);
        while (DataStorage.Player.Boosts[storeIdx] == 1 && curIdx < _stores.Length) {
            storeIdx = (storeIdx + 1) % _stores.Length;
            curIdx++;
        }

        if (curIdx >= _stores.Length)
            storeIdx = -1;

        for (var i = 0; i < _stores.Length; i++)
            _stores[i].Visible = storeIdx == i;

        // The best score is compared against the displayed points.
        if (DataStorage.Player.BestScore < _curPoints) {
            DataStorage.Player.BestScore = _curPoints;
            Saver.DoSave();
        }

        if (!DataStorage.Player.OffAdv)
            AdsManager.ShowInter();
    }

    private void SetPause(bool val) {
        _context.SetMusicVolume(val ? 0.3f : 1f);
        _paused = val;
        // The pause button and spawn buttons show only during active play and never over the end
        // panel.
        _btnPause.Visible = !_paused && !_endNode.Visible;
        _spawnsBlock.gameObject.SetActive(!_paused && !_endNode.Visible);
    }

    private void OnGainVideoReward() {
        // A reward lifts mana by 20 and hides the button. Update also keeps it hidden while mana
        // is above StartMana.
        _playerMana += 20;
        _btnVideo.Visible = false;
    }

    private void StartParty() {
        Manager.PlaySound("start", false);
        _startNode.SetActive(false);
        _pauseNode.OnHide();
        SetPause(false);
        _startBattle.gameObject.SetActive(true);
    }

    protected override void OnBtnClick(string btn, ClickAction action) {
        // Routes panel buttons. btn_turn does nothing, and btn_replay resets the round by running
        // OnShow again.
        if (btn == "btn_back")
            Manager.MoveScreenBack("menu");
        else if (btn == "btn_turn") { }
        else if (btn == "btn_start_video")
            AdsManager.ShowVideo();
        else if (btn == "btn_start" || btn == "btn_play" || btn == "btn_continue") {
            // Only the first start plays the start sound and shows the start-battle label; play
            // and continue just close the panels and resume.
            if (btn == "btn_start")
                StartParty();
            else {
                _startNode.SetActive(false);
                _pauseNode.DelayedHideNode();
                SetPause(false);
            }
        }
        else if (btn == "btn_replay")
            OnShow();
        else if (btn == "btn_menu")
            DelayedMoveBack();
        else if (btn == "btn_pause") {
            // Opening the pause panel pauses play and may show an interstitial ad.
            _pauseNode.Show(false);
            SetPause(true);
            if (!DataStorage.Player.OffAdv)
                AdsManager.ShowInter();
        }
        else
            base.OnBtnClick(btn, action);
    }

    private void AddPoints(int val) {
        _realPoints += val;
        // Boost 2 pays 10 mana for each 5000 points beyond the rewarded mark. For example, 12000
        // points from mark 0 pays twice and leaves the mark at 10000.
        while (DataStorage.Player.Boosts[2] > 0 && _realPoints - _rewardPoints > 5000) {
            _rewardPoints += 5000;
            _playerMana += 10;
        }
    }

    private void ShowFxScore(Transform where, float delay, UnityAction cb) {
        // Reuses the first hidden flight; an FxScore hides itself after landing.
        for (int i = 0; i < _fxPool.Count; i++) {
            if (_fxPool[i].Visible)
                continue;
            _fxPool[i].Visible = true;
            _fxPool[i].Fly(where, _scores.transform, delay, cb);
            return;
        }

        // The template is visible only around the Clone call, and the copy is added to the pool
        // for later reuse.
        _fxScore.Visible = true;
        var item = _fxScore.Clone<FxScore>();
        _fxPool.Add(item);
        item.Fly(where, _scores.transform, delay, cb);
        _fxScore.Visible = false;
    }

    private void OnStrike(bool isPlayer, int x, Transform where, float delay) {
        // A player strike earns 1000 points, added when its flight lands.
        if (isPlayer) {
            _playerScore++;
            ShowFxScore(where, delay, () => AddPoints(1000));
        }
        else {
            _enemyScore++;

            // The blood overlay jumps to full alpha, then fades out over 1.5 s.
            _blood.enabled = true;
            _blood.CrossFadeAlpha(1f, 0f, true);
            _blood.CrossFadeAlpha(0f, 1.5f, false);

            _finalFxes[x].PlayRandomHitFx();
            StartCoroutine(ShakeBoard());
            // Boost 3 pays 50 mana for each enemy strike.
            if (DataStorage.Player.Boosts[3] > 0)
                _playerMana += 50;
        }
    }

    private IEnumerator ShakeBoard() {
        // The heart animation starts 0.25 s after the strike.
        yield return new WaitForSeconds(0.25f);

        // The heart played is the one just lost: _enemyScore 1 plays heart 3, and _enemyScore 4
        // plays heart 0.
        if (_enemyScore <= _life.Length)
            _life[_life.Length - _enemyScore].PlayOnce(OnLifeDestroy);
        var counter = 0;
        // Twelve random jolts 0.05 s apart, about 0.6 s in all, with the crack sound after the
        // third.
        while (counter < 12) {
            counter++;
            _board.localPosition = new Vector3(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-8, 8), 0);
            yield return new WaitForSeconds(0.05f);

            if (counter == 3)
                Manager.PlaySound("crackHeart", false);
        }

        // The board returns to its resting offset.
        _board.localPosition = new Vector3(0f, -12f, 0f);
    }

    private void OnLifeDestroy() {
        // For example, with _enemyScore 2, hearts 0 and 1 stay visible.
        for (var i = _life.Length - 1; i >= 0; i--)
            _life[i].Visible = _life.Length - _enemyScore > i;
    }

    public void OnBackTap() {
        // Back closes an open pause panel, leaves from the start or end panel, and otherwise
        // pauses the game.
        if (_pauseNode.Visible) {
            _startNode.SetActive(false);
            _pauseNode.DelayedHideNode();
            SetPause(false);
        }
        else if (_startNode.activeSelf || _endNode.Visible)
            DelayedMoveBack();
        else {
            _pauseNode.Show(false);
            SetPause(true);
            if (!DataStorage.Player.OffAdv)
                AdsManager.ShowInter();
        }
    }
    #endregion
}
