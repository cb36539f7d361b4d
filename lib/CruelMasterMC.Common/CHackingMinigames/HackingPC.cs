using GTA;
using GTA.Native;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CPad;

namespace CruelMasterMC.Common.CHackingMinigames
{
    /// <summary>The hacking laptop (the HACKING_PC movie): a desktop with BruteForce.exe, which cracks a password
    /// one letter column at a time. Each column shows a letter; FrontendUp/FrontendDown turn it to the next or
    /// previous letter (A-Z, wrapping) and FrontendAccept locks it. Locking the password's letter moves on to the
    /// next column; locking a wrong letter costs one of 3 lives. All letters within 60 s pass the hack
    /// (HackComplete turns true after the success screen); no lives left or the time up fail it, and after the
    /// failure screen the app starts again with a new password. Call Update every frame until HackComplete.</summary>
    public class HackingPC
    {
        /// <summary>Desktop backgrounds: the value is the index the movie's SET_BACKGROUND takes.</summary>
        public enum DesktopBGs
        {
            SaintsMC = 8,
        }

        /// <summary>How the password is chosen: RandomOut picks one at random out of the list.</summary>
        public enum HackTypes
        {
            RandomOut,
        }

        /// <summary>True once the hack has been passed.</summary>
        public bool HackComplete;

        private const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const int StartLives = 3;
        private const int TimeLimit = 60000;
        private const int ResultTime = 2000;
        private const int BruteForceApp = 83;

        private enum State { Desktop, Running, Passed, Failed }

        private readonly bool fullscreen;
        private readonly string[] passwords;
        private int scaleID;
        private State state;
        private string word = "";
        private int column;
        private int letter;
        private int lives;
        private int deadline;
        private int resultEnd;
        private int shownSecond = -1;
        private string result = "";

        /// <param name="background">the desktop background</param>
        /// <param name="type">how the password is chosen from the list</param>
        /// <param name="fullscreen">true: drawn over the whole screen; false: drawn as a window in the middle</param>
        /// <param name="skipDesktop">true: BruteForce.exe opens at once; false: the desktop shows first and
        /// FrontendAccept opens the app</param>
        /// <param name="passwords">the passwords (letters A-Z)</param>
        public HackingPC(DesktopBGs background, HackTypes type, bool fullscreen, bool skipDesktop, string[] passwords)
        {
            this.fullscreen = fullscreen;
            this.passwords = passwords != null && passwords.Length > 0 ? passwords : new[] { "PASSWORD" };

            scaleID = Scaleforms.RequestScaleformMovie("HACKING_PC");
            Scaleforms.CallFunction(scaleID, "SET_BACKGROUND", (int)background);
            Scaleforms.CallFunction(scaleID, "ADD_PROGRAM", 1, 4, "My Computer");
            Scaleforms.CallFunction(scaleID, "ADD_PROGRAM", 2, BruteForceApp, "BruteForce.exe");
            Scaleforms.CallFunction(scaleID, "SET_CURSOR_VISIBILITY", false);

            if (skipDesktop)
            {
                StartApp();
            }
            else
            {
                state = State.Desktop;
            }
        }

        /// <summary>One frame: reads the controls, runs the countdown and draws the laptop screen.</summary>
        public void Update()
        {
            if (scaleID == 0 || HackComplete)
            {
                return;
            }

            Pads.DisableControlAction(0, 27, true);
            Pads.DisableControlAction(0, 19, true);

            switch (state)
            {
                case State.Desktop:
                    if (Pads.JustPressed(Control.FrontendAccept))
                    {
                        Sound("HACKING_CLICK");
                        StartApp();
                    }
                    break;

                case State.Running:
                    RunColumn();
                    break;

                case State.Passed:
                    if (Game.GameTime >= resultEnd)
                    {
                        HackComplete = true;
                    }
                    break;

                case State.Failed:
                    if (Game.GameTime >= resultEnd)
                    {
                        Scaleforms.CallFunction(scaleID, "CLOSE_APP");
                        StartApp();
                    }
                    break;
            }

            Draw();
        }

        /// <summary>Closes the laptop screen and frees the movie (safe to call more than once).</summary>
        public void Dispose()
        {
            if (scaleID != 0)
            {
                Scaleforms.CallFunction(scaleID, "CLOSE_APP");
                Scaleforms.SetScaleformMovieAsNoLongerNeeded(scaleID);
                scaleID = 0;
            }
        }

        private void StartApp()
        {
            int pick = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, passwords.Length);
            if (pick < 0 || pick >= passwords.Length)
            {
                pick = 0;
            }
            word = (passwords[pick] ?? "").ToUpperInvariant();
            lives = StartLives;
            column = 0;
            deadline = Game.GameTime + TimeLimit;
            shownSecond = -1;
            state = State.Running;

            Scaleforms.CallFunction(scaleID, "RUN_PROGRAM", BruteForceApp);
            Scaleforms.CallFunction(scaleID, "SET_ROULETTE_WORD", word);
            Scaleforms.CallFunction(scaleID, "SET_LIVES", lives, StartLives);
            NextColumn();
        }

        /// <summary>Moves to the first column not yet locked (characters outside A-Z lock by themselves) and
        /// shows a random letter other than the one wanted.</summary>
        private void NextColumn()
        {
            while (column < word.Length && Letters.IndexOf(word[column]) < 0)
            {
                column++;
            }
            if (column >= word.Length)
            {
                Pass();
                return;
            }
            int target = Letters.IndexOf(word[column]);
            letter = (target + Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 1, Letters.Length)) % Letters.Length;
            if (letter == target)
            {
                letter = (target + 1) % Letters.Length;
            }
        }

        private void RunColumn()
        {
            int left = deadline - Game.GameTime;
            if (left <= 0)
            {
                Fail("time is up");
                return;
            }
            int second = left / 1000;
            if (second != shownSecond)
            {
                shownSecond = second;
                Scaleforms.CallFunction(scaleID, "SET_COUNTDOWN", second / 60, second % 60, left % 1000);
            }

            if (Pads.JustPressed(Control.FrontendUp))
            {
                letter = (letter + 1) % Letters.Length;
                Scaleforms.CallFunction(scaleID, "SET_INPUT_EVENT", 8);
            }
            else if (Pads.JustPressed(Control.FrontendDown))
            {
                letter = (letter + Letters.Length - 1) % Letters.Length;
                Scaleforms.CallFunction(scaleID, "SET_INPUT_EVENT", 9);
            }
            else if (Pads.JustPressed(Control.FrontendAccept))
            {
                Scaleforms.CallFunction(scaleID, "SET_INPUT_EVENT", 16);
                if (Letters[letter] == word[column])
                {
                    Sound("HACKING_CLICK_GOOD");
                    column++;
                    NextColumn();
                }
                else
                {
                    lives--;
                    Scaleforms.CallFunction(scaleID, "SET_LIVES", lives, StartLives);
                    Sound("HACKING_CLICK_BAD");
                    if (lives <= 0)
                    {
                        Fail("no lives left");
                    }
                    else
                    {
                        Scaleforms.CallFunction(scaleID, "RESET_ROULETTE");
                    }
                }
            }
        }

        private void Pass()
        {
            state = State.Passed;
            resultEnd = Game.GameTime + ResultTime;
            Scaleforms.CallFunction(scaleID, "SET_ROULETTE_OUTCOME", true, "ACCESS GRANTED");
            Sound("HACKING_SUCCESS");
            result = "PASSED: access granted (" + word + ")";
        }

        private void Fail(string why)
        {
            state = State.Failed;
            resultEnd = Game.GameTime + ResultTime;
            Scaleforms.CallFunction(scaleID, "SET_ROULETTE_OUTCOME", false, "HACK FAILED");
            Sound("HACKING_FAILURE");
            result = "FAILED: " + why;
        }

        private static void Sound(string name)
            => Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, name, "HUD_FRONTEND_DEFAULT_SOUNDSET", true);

        /// <summary>Draws the laptop screen and its status line: the desktop; the app's column, the letter it shows
        /// (and the one wanted, highlighted), the lives and the time left; or the result while it is shown.</summary>
        private void Draw()
        {
            Function.Call(Hash.HIDE_HUD_AND_RADAR_THIS_FRAME);
            if (fullscreen)
            {
                Scaleforms.DrawScaleformMovieFullscreen(scaleID, 255, 255, 255, 255);
            }
            else
            {
                Scaleforms.DrawScaleformMove(scaleID, new GTA.Math.Vector2(0.5f, 0.5f), new GTA.Math.Vector2(0.7f, 0.7f), 255, 255, 255, 255);
            }

            string status;
            if (state == State.Desktop)
            {
                status = "Desktop | My Computer | BruteForce.exe";
            }
            else if (state == State.Running)
            {
                int second = System.Math.Max(0, deadline - Game.GameTime) / 1000;
                status = "BruteForce.exe | column " + (column + 1) + "/" + word.Length + " shows '" + Letters[letter] + "' (wanted '" + word[column]
                    + "') | " + lives + " lives | " + second / 60 + ":" + (second % 60).ToString("00");
            }
            else
            {
                status = "BruteForce.exe | " + result;
            }
            HudHandler.drawText(status, 0.2f, 0.05f, 0.45f, 255, 255, 255);
        }
    }
}
