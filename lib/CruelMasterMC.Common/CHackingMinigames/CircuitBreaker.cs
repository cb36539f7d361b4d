using GTA;
using GTA.Native;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CPad;

namespace CruelMasterMC.Common.CHackingMinigames
{
    /// <summary>The circuit breaker minigame. A line runs on its own through a circuit board, one cell every
    /// 200 ms; the player steers it with FrontendUp/Down/Left/Right to the board's exit. A pressed direction is
    /// kept and taken at the first cell where that way is open (the reverse way is ignored). Running into a
    /// wall costs one of 3 lives and restarts the board; three boards within 60 s pass, no lives left or the
    /// time up fails. Either way the game ends (BSC_GameRunning false) after its result has been shown.
    /// Call Update every frame while BSC_GameRunning.</summary>
    public class CircuitBreaker
    {
        /// <summary>True while the minigame runs, from the constructor until the result has been shown.</summary>
        public bool BSC_GameRunning;

        private const int StepTime = 200;
        private const int TimeLimit = 60000;
        private const int StartLives = 3;
        private const int PauseTime = 1000;
        private const int ResultTime = 2000;

        /// <summary>The boards: '#' wall, '.' track, 'S' start (the line starts there heading right), 'G' exit.</summary>
        private static readonly string[][] Levels =
        {
            new[]
            {
                "############",
                "S.....######",
                "#####.######",
                "#####.######",
                "#####......G",
                "############",
            },
            new[]
            {
                "############",
                "S..#########",
                "##.#########",
                "##.....#####",
                "######.#####",
                "######.....G",
                "############",
            },
            new[]
            {
                "############",
                "#######....G",
                "#######.####",
                "S...###.####",
                "###.###.####",
                "###.....####",
                "############",
            },
        };

        private enum State { Moving, Paused, Result }

        private State state;
        private int level;
        private int lives;
        private int deadline;
        private int nextStep;
        private int pauseEnd;
        private bool passed;
        private bool[,] trail;
        private int headX, headY, dirX, dirY;
        private int wantX, wantY;
        private bool hasWant;
        private string banner = "";

        /// <param name="startGame">true starts the first board at once (BSC_GameRunning is true on return)</param>
        public CircuitBreaker(bool startGame)
        {
            BSC_GameRunning = startGame;
            if (!startGame)
            {
                return;
            }
            lives = StartLives;
            level = 0;
            deadline = Game.GameTime + TimeLimit;
            StartBoard();
        }

        /// <summary>One frame: reads the controls, moves the line when its step is due and draws the board.</summary>
        public void Update()
        {
            if (!BSC_GameRunning)
            {
                return;
            }

            Function.Call(Hash.HIDE_HUD_AND_RADAR_THIS_FRAME);
            Pads.DisableControlAction(0, 27, true);
            Pads.DisableControlAction(0, 19, true);

            switch (state)
            {
                case State.Moving:
                    ReadSteering();
                    if (Game.GameTime >= deadline)
                    {
                        End(false, "out of time");
                        break;
                    }
                    while (state == State.Moving && Game.GameTime >= nextStep)
                    {
                        nextStep += StepTime;
                        Step();
                    }
                    break;

                case State.Paused:
                    if (Game.GameTime >= deadline)
                    {
                        End(false, "out of time");
                    }
                    else if (Game.GameTime >= pauseEnd)
                    {
                        StartBoard();
                    }
                    break;

                case State.Result:
                    if (Game.GameTime >= pauseEnd)
                    {
                        BSC_GameRunning = false;
                    }
                    break;
            }

            Draw();
        }

        /// <summary>Stops the minigame and releases what it holds (safe to call more than once).</summary>
        public void CleanupCircuitMinigame()
        {
            BSC_GameRunning = false;
            trail = null;
        }

        private string[] Board => Levels[level];

        private char Cell(int x, int y)
        {
            string[] b = Board;
            if (y < 0 || y >= b.Length || x < 0 || x >= b[y].Length)
            {
                return '#';
            }
            return b[y][x];
        }

        private bool Open(int x, int y) => Cell(x, y) != '#' && !trail[x, y];

        /// <summary>Starts the current board: the line at its start, heading right.</summary>
        private void StartBoard()
        {
            ResetBoard();
            nextStep = Game.GameTime + StepTime;
            state = State.Moving;
        }

        private void ResetBoard()
        {
            string[] b = Board;
            trail = new bool[b[0].Length, b.Length];
            for (int y = 0; y < b.Length; y++)
            {
                int x = b[y].IndexOf('S');
                if (x >= 0)
                {
                    headX = x;
                    headY = y;
                }
            }
            trail[headX, headY] = true;
            dirX = 1;
            dirY = 0;
            hasWant = false;
        }

        private void ReadSteering()
        {
            int x = 0, y = 0;
            if (Pads.JustPressed(Control.FrontendUp)) { y = -1; }
            else if (Pads.JustPressed(Control.FrontendDown)) { y = 1; }
            else if (Pads.JustPressed(Control.FrontendLeft)) { x = -1; }
            else if (Pads.JustPressed(Control.FrontendRight)) { x = 1; }
            else { return; }

            if (x == -dirX && y == -dirY)
            {
                return;
            }
            wantX = x;
            wantY = y;
            hasWant = true;
        }

        private void Step()
        {
            if (hasWant && Open(headX + wantX, headY + wantY))
            {
                dirX = wantX;
                dirY = wantY;
                hasWant = false;
            }

            int nx = headX + dirX, ny = headY + dirY;
            if (!Open(nx, ny))
            {
                Crash(nx, ny);
                return;
            }

            headX = nx;
            headY = ny;
            trail[nx, ny] = true;

            if (Cell(nx, ny) == 'G')
            {
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Goal", "DLC_HEIST_HACKING_SNAKE_SOUNDS", true);
                if (level + 1 >= Levels.Length)
                {
                    End(true, "all " + Levels.Length + " boards connected");
                    return;
                }
                banner = "board " + (level + 1) + "/" + Levels.Length + " connected";
                level++;
                ResetBoard();
                Pause();
            }
        }

        private void Crash(int x, int y)
        {
            lives--;
            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Crash", "DLC_HEIST_HACKING_SNAKE_SOUNDS", true);
            banner = "board " + (level + 1) + "/" + Levels.Length + ": the line touched a wall at (" + x + "," + y + ")";
            if (lives <= 0)
            {
                End(false, "out of lives");
                return;
            }
            Pause();
        }

        private void Pause()
        {
            state = State.Paused;
            pauseEnd = Game.GameTime + PauseTime;
        }

        private void End(bool pass, string why)
        {
            passed = pass;
            state = State.Result;
            pauseEnd = Game.GameTime + ResultTime;
            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, pass ? "Hack_Success" : "Hack_Failed", "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
            banner = (pass ? "PASSED" : "FAILED") + ": " + why;
        }

        private static string DirName(int x, int y) => y < 0 ? "Up" : y > 0 ? "Down" : x < 0 ? "Left" : "Right";

        /// <summary>Draws the board: walls, the line, its head, the exit, the lives and the time bar, and the status
        /// line: the board, the line's head and heading and the lives (or what stopped the line, or the result).</summary>
        private void Draw()
        {
            string[] b = Board;
            int rows = b.Length, cols = b[0].Length;
            const float cw = 0.05f, ch = 0.08f;
            float x0 = 0.5f - cols * cw / 2f + cw / 2f;
            float y0 = 0.5f - rows * ch / 2f + ch / 2f;

            Graphics.DrawRect(0.5f, 0.5f, 1f, 1f, 5, 20, 10, 235);
            for (int y = 0; y < rows; y++)
            {
                for (int x = 0; x < cols; x++)
                {
                    float px = x0 + x * cw, py = y0 + y * ch;
                    char c = b[y][x];
                    if (c == '#')
                    {
                        Graphics.DrawRect(px, py, cw, ch, 20, 90, 40, 255);
                    }
                    else if (c == 'G')
                    {
                        Graphics.DrawRect(px, py, cw * 0.8f, ch * 0.8f, 60, 255, 60, 255);
                    }
                    if (trail != null && trail[x, y])
                    {
                        bool head = x == headX && y == headY;
                        Graphics.DrawRect(px, py, cw * 0.5f, ch * 0.5f, head ? 255 : 40, head ? 255 : 200, 255, 255);
                    }
                }
            }

            if (state == State.Result)
            {
                Graphics.DrawRect(0.5f, 0.5f, 0.4f, 0.1f, passed ? 30 : 200, passed ? 200 : 30, 30, 230);
            }

            for (int i = 0; i < StartLives; i++)
            {
                Graphics.DrawRect(0.2f + i * 0.03f, 0.12f, 0.02f, 0.03f, i < lives ? 60 : 40, i < lives ? 255 : 40, i < lives ? 60 : 40, 255);
            }
            float left = System.Math.Max(0f, (deadline - Game.GameTime) / (float)TimeLimit);
            Graphics.DrawRect(0.5f, 0.88f, 0.6f, 0.015f, 40, 40, 40, 255);
            Graphics.DrawRect(0.2f + 0.3f * left, 0.88f, 0.6f * left, 0.015f, 255, 200, 40, 255);

            string status = state == State.Moving
                ? "board " + (level + 1) + "/" + Levels.Length + " | head (" + headX + "," + headY + ") heading " + DirName(dirX, dirY)
                : banner;
            HudHandler.drawText("Circuit Breaker | " + status + " | " + lives + " lives", 0.2f, 0.04f, 0.45f, 255, 255, 255);
        }
    }
}
