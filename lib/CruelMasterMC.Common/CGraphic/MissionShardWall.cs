using System.Collections.Generic;
using GTA;
using GTA.Native;

namespace CruelMasterMC.Common.CGraphic
{
    /// <summary>The celebration wall after a mission ("Vehicle Sold", "HEIST PASSED"): the mission's name and
    /// result, a table of chunks (label, value) closed by a total row, and the RP gained. DisplayShardWall shows
    /// it (the MP_CELEBRATION, _BG and _FG movies), blocks for its duration and cleans up.</summary>
    public class MissionShardWall
    {
        private const string WallId = "SUMMARY";
        private const int TableStep = 1;

        private readonly string title;
        private readonly string missionName;
        private readonly int repGained;
        private readonly int bgAlpha;
        private readonly int moneyMesh;
        private readonly int rank;
        private readonly int duration;
        private readonly bool passed;
        private readonly string totalLabel;
        private readonly string totalValue;
        private readonly List<KeyValuePair<string, string>> chunks;

        private int mainID, bgID, fgID;

        /// <param name="title">the result line (e.g. "~w~Vehicle Sold~w~")</param>
        /// <param name="missionName">the mission's name line</param>
        /// <param name="repGained">RP shown as gained</param>
        /// <param name="bgAlpha">opacity of the wall's background (0-100)</param>
        /// <param name="moneyMesh">which money background the wall shows (0 none)</param>
        /// <param name="rowCount">how many table rows the caller will add</param>
        /// <param name="rank">the rank shown on the RP bar</param>
        /// <param name="duration">how long the wall stays (ms)</param>
        /// <param name="passed">passed (white, pass sound) or failed (red, fail sound)</param>
        /// <param name="totalLabel">the total row's label (e.g. "Your Final Take")</param>
        /// <param name="totalValue">the total row's value</param>
        public MissionShardWall(string title, string missionName, int repGained, int bgAlpha, int moneyMesh, int rowCount,
            int rank, int duration, bool passed, string totalLabel, string totalValue)
        {
            this.title = title;
            this.missionName = missionName;
            this.repGained = repGained;
            this.bgAlpha = bgAlpha;
            this.moneyMesh = moneyMesh;
            this.rank = rank;
            this.duration = duration;
            this.passed = passed;
            this.totalLabel = totalLabel;
            this.totalValue = totalValue;
            chunks = new List<KeyValuePair<string, string>>(System.Math.Max(rowCount, 0));
        }

        /// <summary>Adds a table row (label, value), shown in the order added.</summary>
        public void AddShardChunk(string label, string value)
            => chunks.Add(new KeyValuePair<string, string>(label, value));

        /// <summary>Builds and shows the wall, waits while it is on screen, then cleans up.</summary>
        public void DisplayShardWall()
        {
            mainID = Scaleforms.RequestScaleformMovie("MP_CELEBRATION");
            bgID = Scaleforms.RequestScaleformMovie("MP_CELEBRATION_BG");
            fgID = Scaleforms.RequestScaleformMovie("MP_CELEBRATION_FG");

            foreach (int id in new[] { bgID, fgID, mainID })
            {
                Scaleforms.CallFunction(id, "CREATE_STAT_WALL", WallId, "HUD_COLOUR_BLACK", -1);
                Scaleforms.CallFunction(id, "ADD_BACKGROUND_TO_WALL", WallId, bgAlpha, moneyMesh);
                Scaleforms.CallFunction(id, "ADD_MISSION_RESULT_TO_WALL", WallId, missionName, title, "", true, true, true,
                    passed ? 0 : 1, passed ? "HUD_COLOUR_WHITE" : "HUD_COLOUR_RED");
                Scaleforms.CallFunction(id, "CREATE_STAT_TABLE", WallId, TableStep);
                foreach (var c in chunks)
                {
                    Scaleforms.CallFunction(id, "ADD_STAT_TO_TABLE", WallId, TableStep, c.Key, c.Value, true, true, false, false, "HUD_COLOUR_WHITE");
                }
                Scaleforms.CallFunction(id, "ADD_STAT_TO_TABLE", WallId, TableStep, totalLabel, totalValue, true, true, true, false, "HUD_COLOUR_WHITE");
                Scaleforms.CallFunction(id, "ADD_STAT_TABLE_TO_WALL", WallId, TableStep);
                Scaleforms.CallFunction(id, "ADD_REP_POINTS_AND_RANK_BAR_TO_WALL", WallId, repGained, 0, 0, repGained, rank, rank + 1,
                    rank.ToString(), (rank + 1).ToString());
                Scaleforms.CallFunction(id, "SHOW_STAT_WALL", WallId);
            }

            if (passed)
            {
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "MP_WAVE_COMPLETE", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
            }
            else
            {
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ScreenFlash", "MissionFailedSounds", true);
            }

            int end = Game.GameTime + duration;
            while (Game.GameTime < end && mainID != 0)
            {
                Function.Call(Hash.HIDE_HUD_AND_RADAR_THIS_FRAME);
                Function.Call(Hash.DRAW_SCALEFORM_MOVIE_FULLSCREEN_MASKED, bgID, fgID, 255, 255, 255, 255);
                Scaleforms.DrawScaleformMovieFullscreen(mainID, 255, 255, 255, 255);
                Script.Wait(0);
            }

            Cleanup();
        }

        /// <summary>Removes the wall and frees the movies (safe to call more than once).</summary>
        public void Cleanup()
        {
            foreach (int id in new[] { mainID, bgID, fgID })
            {
                if (id != 0)
                {
                    Scaleforms.CallFunction(id, "CLEANUP", WallId);
                    Scaleforms.SetScaleformMovieAsNoLongerNeeded(id);
                }
            }
            mainID = bgID = fgID = 0;
        }
    }
}
