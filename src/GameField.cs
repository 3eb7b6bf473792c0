/*
 * Runs the board, a grid of _width by _height cells indexed row * _width + column. Row 0 is drawn
 * at the top, where enemies enter, and the last row at the bottom, where players enter. Player and
 * enemy GameCells come from two pools cloned from hidden sample children, and a cell counts as on
 * the board while it is Visible. A Visible cell with count zero is a flag left on a unit's path.
 * SpawnPlayer and SpawnEnemy add units at their edges and first resolve any clash there. OnTick
 * moves both sides one row, resolves fights with staggered delays, and raises OnStrike and OnKill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

internal class GameField : ExtMonoBeh
{
    [SerializeField]
    private int _width = 6;
    [SerializeField]
    private int _height = 6;
    [SerializeField]
    private int _cellSize = 94;
    private readonly List<GameCell> _players = new List<GameCell>();
    private readonly List<GameCell> _enemies = new List<GameCell>();
    private GameCell _samplePlayer;
    private GameCell _sampleEnemy;
    private float _left;
    private float _bottom;
    /// <summary>
    /// Cell indices already engaged in a fight this tick. A neighbour found here stops a cell from
    /// fighting or moving a second time.
    /// </summary>
    private readonly List<int> _fight = new List<int>();

    /// <summary>
    /// Arguments are true for a player unit or false for an enemy, the column, the unit's
    /// transform, and the delay before it plays.
    /// </summary>
    public UnityAction<bool, int, Transform, float> OnStrike;
    /// <summary>
    /// Arguments are the dead enemy's pack size, its transform and a delay.
    /// </summary>
    public UnityAction<int, Transform, float> OnKill;

    private void Awake()
    {
        _samplePlayer = this.GetChild<GameCell>("player");
        _samplePlayer.Visible = false;

        _sampleEnemy = this.GetChild<GameCell>("enemy");
        _sampleEnemy.Visible = false;

        // Centre of column 0 and of the bottom row, which centres the grid on the field. With
        // width 6 and cell size 94, _left = -5 * 0.5 * 94 = -235.
        _left = (1 - _width) * 0.5f * _cellSize;
        _bottom = (1 - _height) * 0.5f * _cellSize;
    }

    public void Restart()
    {
        // Hides every pooled cell, and hiding also clears each cell's pack.
        for (int i = 0; i < _players.Count; i++)
        {
            _players[i].Visible = false;
        }

        for (int i = 0; i < _enemies.Count; i++)
        {
            _enemies[i].Visible = false;
        }
    }

    /// <summary>
    /// Reuses the first hidden cell in the pool and resets its Stars. If none is hidden, it clones
    /// the sample, which is made visible for the copy and hidden again, then sets up the clone's
    /// idle blink and adds it to the pool.
    /// </summary>
    private static GameCell GetWarior(GameCell sample, List<GameCell> pool)
    {
        for (int i = 0; i < pool.Count; i++)
        {
            if (!pool[i].Visible)
            {
                pool[i].Visible = true;
                pool[i].Stars = 0;
                return pool[i];
            }
        }

        sample.Visible = true;
        GameCell cl = sample.Clone<GameCell>();
        sample.Visible = false;
        cl.InitIdle();

        pool.Add(cl);
        return cl;
    }

    private GameCell GetPlayerByCellPos(int cell)
    {
        // Only visible cells match, and a negative index never matches, so units that left the
        // board with CellPos -1 are ignored.
        return _players.FirstOrDefault(x => x.Visible && x.CellPos == cell && cell >= 0);
    }

    private GameCell GetEnemyByCellPos(int cell)
    {
        return _enemies.FirstOrDefault(x => x.Visible && x.CellPos == cell && cell >= 0);
    }

    /// <summary>
    /// Snaps the cell to its grid centre and drops queued motion. With width 6 and height 6,
    /// CellPos 14 gives column 2 and row 2, so y = _bottom + 3 * _cellSize.
    /// </summary>
    private void UpdateCellPos(GameCell cell)
    {
        int x = cell.CellPos % _width;
        int y = cell.CellPos / _width;

        cell.Pos = new Vector3(_left + x * _cellSize, _bottom + (_height - y - 1) * _cellSize, 0);

        cell.StopMove();
    }


    /// <summary>
    /// Adds units at the bottom of column col, fighting any enemy standing there first. Sending 5
    /// against an enemy of 7 leaves the enemy at 2 and spawns nothing. Sending 5 against 3 kills
    /// the enemy and spawns 2.
    /// </summary>
    public void SpawnPlayer(int col, int count)
    {
        int cell = (_height - 1) * _width + col;
        var enemyCell = GetEnemyByCellPos(cell);
        var playerCell = GetPlayerByCellPos(cell);

        if (enemyCell != null)
        {
            if (enemyCell.Count > count)
            {
                enemyCell.ChangeCount(enemyCell.Count - count);
                enemyCell.PlayRandomHitFx();
                // A hit sound starts only if neither hit sound is already playing, and each is
                // chosen with 50/50 odds.
                if (!ScreenManager.CurManager.IsPlaySound("hit") && !ScreenManager.CurManager.IsPlaySound("hit_2"))
                {
                    ScreenManager.CurManager.PlaySound(UnityEngine.Random.Range(0, 100) < 50 ? "hit" : "hit_2");
                }
                return;
            }
            else if (enemyCell.Count > 0)
            {
                // OnKill fires only for an enemy that still had units. An enemy flag with count
                // zero dies without it.
                OnKill(enemyCell.Pack, enemyCell.transform, 0);
            }

            count -= enemyCell.Count;
            enemyCell.ChangeCount(0);
            enemyCell.DoHit(-1, 0, 0);
            // Hides enemy flags up the column from the second-to-last row until a live enemy is
            // reached.
            CleanColUp(col, _height - 2);
            if (count == 0)
            {
                return;
            }
        }


        // An existing player cell, flag or live, is topped up through Spawn rather than replaced.
        if (playerCell == null)
        {
            playerCell = GetWarior(_samplePlayer, _players);
            playerCell.CellPos = cell;
            
            playerCell.Pos = new Vector3(_left + col * _cellSize, _bottom, 0);
        }

        playerCell.Spawn(count);
    }

    /// <summary>
    /// Drops units into a random column of the top row. The int Random.Range gives 0 to _width - 1.
    /// A player unit there is fought first, and an enemy already there is merged.
    /// </summary>
    public void SpawnEnemy(int count)
    {
        int x = UnityEngine.Random.Range(0, _width);
        int y = 0;

        int cell = x + y * _width;
        var enemyCell = GetEnemyByCellPos(cell);
        var playerCell = GetPlayerByCellPos(cell);
        if (playerCell != null)
        {
            if (playerCell.Count > count)
            {
                // DoHit runs before ChangeCount so it still sees the old count and plays the
                // impact effect.
                playerCell.DoHit(playerCell.Count - count, 0, 0);
                playerCell.ChangeCount(playerCell.Count - count);
                return;
            }
            else
            {
                count -= playerCell.Count;
                playerCell.DoHit(-1, 0, 0);
                playerCell.ChangeCount(0);
                // Hides the player flag trail down the column from row 1 until a live player is
                // reached.
                CleanColDown(x, 1);
                if (count == 0)
                {
                    return;
                }
            }
        }


        if (enemyCell == null)
        {
            enemyCell = GetWarior(_sampleEnemy, _enemies);
            enemyCell.CellPos = cell;
            enemyCell.Pos = new Vector3(_left + x * _cellSize, _bottom + (_height - 1) * _cellSize - y * _cellSize, 0);
        }
        else
        {
            // Merging adds the cell's current count before Spawn. An enemy flag with count zero is
            // also snapped back to its top-row position.
            count += enemyCell.Count;
            if (enemyCell.Count == 0)
            {
                enemyCell.Pos = new Vector3(_left + x * _cellSize, _bottom + (_height - 1) * _cellSize - y * _cellSize, 0);
            }
        }

        enemyCell.Spawn(count);
    }

    /// <summary>
    /// Counts visible enemy cells, flags included.
    /// </summary>
    public int EnemyCells()
    {
        int r = 0;

        for (int i = 0; i < _enemies.Count; i++)
        {
            if (_enemies[i].Visible)
            {
                r++;
            }
        }

        return r;
    }

    /// <summary>
    /// Counts the player flags and also shows the +1 label on each one.
    /// </summary>
    public int GetPlayerFlagsCount()
    {
        int r = 0;
        for (int i = 0; i < _players.Count; i++)
        {
            if (_players[i].Visible && _players[i].Count == 0)
            {
                _players[i].ShowPlusOne();
                r++;
            }
        }

        return r;
    }

    /// <summary>
    /// Sums the counts of visible player cells, so flags add nothing.
    /// </summary>
    public int GetPlayerSpawnedArmy()
    {
        int r = 0;
        for (int i = 0; i < _players.Count; i++)
        {
            if (_players[i].Visible)
            {
                r += _players[i].Count;
            }
        }

        return r;
    }

    public int GetEnemySpawnedArmy()
    {
        int r = 0;
        for (int i = 0; i < _enemies.Count; i++)
        {
            if (_enemies[i].Visible)
            {
                r += _enemies[i].Count;
            }
        }

        return r;
    }

    /// <summary>
    /// Repeats the checks of OnTick's two passes without changing any cell, and counts the fights
    /// and edge strikes they would produce. OnTick uses this number to space out sounds and hits.
    /// </summary>
    private int FightsCount()
    {
        int r = 0;
        _fight.Clear();
        int count = _width * _height;
        // Enemies are scanned from the bottom row up, so the front unit of a column claims its
        // fight before the units behind it.
        for (int i = count - 1; i >= 0; i--)
        {
            var enemyCell = GetEnemyByCellPos(i);
            if (enemyCell == null)
            {
                continue;
            }

            if (enemyCell.Visible && enemyCell.Count > 0)
            {
                if (_fight.Contains(i + _width))
                {
                    continue;
                }

                var playerCell = GetPlayerByCellPos(enemyCell.CellPos + _width);
                if (playerCell != null && playerCell.Count == 0)
                {
                    continue;
                }

                var nextEnemyCell = GetEnemyByCellPos(enemyCell.CellPos + _width);
                if (nextEnemyCell != null && nextEnemyCell.Count > 0)
                {
                    continue;
                }
                var fight = playerCell == null || enemyCell.Count > playerCell.Count;

                if (playerCell != null)
                {
                    _fight.Add(i);
                    _fight.Add(i + _width);
                    r++;
                }
                
                // An enemy free to move out of the bottom row will strike, which counts as one
                // event.
                if (fight && enemyCell.CellPos >= _width*_height - _width)
                {
                    _fight.Add(i);
                    r++;
                }
            }
        }

        // A live player in row 0 that is not blocked by a fight above will strike.
        for (int i = 0; i < count; i++)
        {
            var playerCell = GetPlayerByCellPos(i);
            if (playerCell == null)
            {
                continue;
            }

            if (playerCell.Visible && playerCell.Count > 0)
            {
                if (_fight.Contains(i - _width))
                {
                    continue;
                }

                if (playerCell.CellPos < _width)
                {
                    r++;
                }
            }
        }

        return r;
    }

    public void OnTick()
    {
        int fightsCount = FightsCount();
        _fight.Clear();

        float delay = 0;
        // Events are spaced 1 / fightsCount seconds apart, but never less than 0.2. Three events
        // give 0.33 s and ten give 0.2 s.
        float speed = 1 / (float)fightsCount;
        if (speed < 0.2f)
        {
            speed = 0.2f;
        }

        int count = _width * _height;
        for (int i = count - 1; i >= 0; i--)
        {
            var enemyCell = GetEnemyByCellPos(i);
            if (enemyCell == null)
            {
                continue;
            }

            if (enemyCell.Visible && enemyCell.Count > 0)
            {
                UpdateCellPos(enemyCell);

                if (_fight.Contains(i + _width))
                {
                    continue;
                }

                var playerCell = GetPlayerByCellPos(enemyCell.CellPos + _width);
                // A player flag ahead is removed so the enemy walks over it.
                if (playerCell != null && playerCell.Count == 0)
                {
                    playerCell.Visible = false;
                    playerCell = null;
                }

                var nextEnemyCell = GetEnemyByCellPos(enemyCell.CellPos + _width);
                if (nextEnemyCell != null && nextEnemyCell.Count > 0)
                {
                    continue;
                }

                // An enemy flag ahead is hidden because this enemy is about to take that cell.
                if (nextEnemyCell != null)
                {
                    nextEnemyCell.Visible = false;
                }

                // True when the enemy will advance, either because the way is clear or because it
                // outnumbers the player ahead.
                var fight = playerCell == null || enemyCell.Count > playerCell.Count;

                if (playerCell != null)
                {
                    _fight.Add(i);
                    _fight.Add(i + _width);
                    ScreenManager.CurManager.PlaySound(UnityEngine.Random.Range(0, 100) < 50 ? "hit" : "hit_2", false, delay);

                    // Each survivor keeps the difference, and an equal or weaker side gets -1 and
                    // dies. Enemy 5 against player 3 leaves the enemy at 2, moving down a cell
                    // after its hit, while the player dies.
                    enemyCell.DoHit(enemyCell.Count > playerCell.Count ? enemyCell.Count - playerCell.Count : -1, -_cellSize, delay);
                    playerCell.DoHit(playerCell.Count > enemyCell.Count ? playerCell.Count - enemyCell.Count : -1, _cellSize, delay);
                    delay += speed;


                    int x = playerCell.CellPos % _width;
                    int y = playerCell.CellPos / _width;

                    // A player win or draw kills the enemy pack and hides the enemy flags above.
                    // Only a strict win advances the player, leaving a player flag in its old cell
                    // and adding a star. A draw or loss hides the player flag trail below.
                    if (playerCell.Count >= enemyCell.Count)
                    {
                        OnKill(enemyCell.Pack, enemyCell.transform, delay);
                        CleanColUp(x, y - 2);
                        if (playerCell.Count > enemyCell.Count)
                        {
                            nextEnemyCell = GetWarior(_samplePlayer, _players);
                            nextEnemyCell.Setup(0);
                            nextEnemyCell.CellPos = playerCell.CellPos;
                            nextEnemyCell.Pos = playerCell.Pos;

                            playerCell.CellPos -= _width;
                            playerCell.Stars++;
                        }
                        else
                        {
                            CleanColDown(x, y + 1);
                        }
                    }
                    else
                    {
                        CleanColDown(x, y + 1);
                    }

                    playerCell.IsMoved = true;
                }
                else
                {
                    // With no player ahead, the enemy simply moves down one cell.
                    enemyCell.MoveTo(-_cellSize);
                }


                if (fight)
                {
                    enemyCell.CellPos += _width;
                    // Moving past the last row is a strike on the base. The queued step is
                    // cancelled, the hit plays after the delay, and the after-hit move carries the
                    // unit out, where Update hides it because CellPos is -1.
                    if (enemyCell.CellPos >= _width*_height)
                    {
                        _fight.Add(i);
                        enemyCell.MoveTo(_cellSize);
                        ScreenManager.CurManager.PlaySound(UnityEngine.Random.Range(0, 100) < 50 ? "hit" : "hit_2", false, delay);
                        enemyCell.DoHit(enemyCell.Count, -_cellSize, delay);
                        
                        enemyCell.CellPos = -1;
                        CleanColUp(i % _width, _height - 1);
                        delay += speed;

                        OnStrike(false, i % _width, enemyCell.transform, delay);
                    }
                    else
                    {
                        // Otherwise a new enemy flag with count zero is placed in the cell just
                        // vacated.
                        playerCell = GetWarior(_sampleEnemy, _enemies);
                        playerCell.Setup(0);
                        playerCell.CellPos = enemyCell.CellPos - _width;
                        playerCell.Pos = enemyCell.Pos;
                    }
                }
            }
        }

        for (int i = 0; i < count; i++)
        {
            var playerCell = GetPlayerByCellPos(i);
            if (playerCell == null)
            {
                continue;
            }

            if (playerCell.Visible && playerCell.Count > 0)
            {
                // Units that already moved during the enemy pass are skipped once, and the flag is
                // reset here.
                if (playerCell.IsMoved)
                {
                    playerCell.IsMoved = false;
                    continue;
                }

                UpdateCellPos(playerCell);

                // The cell above was part of a fight resolved this tick.
                if (_fight.Contains(i - _width))
                {
                    continue;
                }

                var nextEnemyCell = GetEnemyByCellPos(playerCell.CellPos - _width);
                // An enemy flag above is cleared, while a live enemy above blocks the move.
                if (nextEnemyCell != null && nextEnemyCell.Count == 0)
                {
                    nextEnemyCell.Visible = false;
                    nextEnemyCell = null;
                }

                if (nextEnemyCell != null)
                {
                    continue;
                }

                var nextPlayerCell = GetPlayerByCellPos(playerCell.CellPos - _width);
                if (nextPlayerCell != null)
                {
                    if (nextPlayerCell.Count > 0)
                    {
                        continue;
                    }
                    else
                    {
                        nextPlayerCell.Visible = false;
                    }
                }


                // Leaves a player flag in the old cell and moves the unit up one row.
                nextPlayerCell = GetWarior(_samplePlayer, _players);
                nextPlayerCell.Setup(0);

                nextPlayerCell.CellPos = playerCell.CellPos;
                var x = nextPlayerCell.CellPos % _width;
                var y = nextPlayerCell.CellPos / _width;

                nextPlayerCell.Pos = new Vector3(_left + x * _cellSize, _bottom + (_height - y - 1) * _cellSize, 0);

                playerCell.MoveTo(_cellSize);
                playerCell.CellPos -= _width;
                // Moving above row 0 is a strike. The step is cancelled, the hit plays after the
                // delay, and the after-hit move carries the unit off the board, where Update hides
                // it.
                if (playerCell.CellPos < 0)
                {
                    playerCell.MoveTo(-_cellSize);
                    ScreenManager.CurManager.PlaySound(UnityEngine.Random.Range(0, 100) < 50 ? "hit" : "hit_2", false, delay);
                    playerCell.DoHit(playerCell.Count, _cellSize, delay);

                    playerCell.CellPos = -1;
                    delay += speed;

                    // Hides the player flag trail down column x from the top row until a live
                    // player is reached.
                    CleanColDown(x, 0);

                    OnStrike(true, i % _width, playerCell.transform, delay);
                }
            }
        }
    }

    /// <summary>
    /// Hides empty flag cells upward from row y until a live unit is reached.
    /// </summary>
    private void CleanColUp(int x, int y)
    {
        for (; y >= 0; y--)
        {
            var cl = GetEnemyByCellPos(y * _width + x);
            // A live enemy ends the sweep, so the flags behind it stay as its trail.
            if (cl != null && cl.Count > 0)
            {
                break;
            }

            if (cl != null)
            {
                cl.Hide();
            }
        }
    }

    /// <summary>
    /// Mirrors CleanColUp for player flags, hiding them downward from row y until a live player is
    /// reached.
    /// </summary>
    private void CleanColDown(int x, int y)
    {
        for (; y < _height; y++)
        {
            var cl = GetPlayerByCellPos(y * _width + x);
            if (cl != null && cl.Count > 0)
            {
                break;
            }

            if (cl != null)
            {
                cl.Hide();
            }
        }
    }

}
